// Android stand-in: Android.Views (the view tree and its state, inflation, windows, menus, key events).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum GravityFlags
    {
        CenterHorizontal = 1,
        CenterVertical = 16,
        Center = CenterHorizontal | CenterVertical,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128,
    }

    public enum ShowAsAction
    {
        Never = 0,
        IfRoom = 1,
        Always = 2,
        WithText = 4,
    }

    public interface IViewParent : Android.Runtime.IJavaObject
    {
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            var a = attrs as StandIn.AttributeSet;
            if (a == null)
            {
                return;
            }
            Id = a.Id("id");
            Visibility = a["visibility"] == "gone" ? ViewStates.Gone : a["visibility"] == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            Enabled = a["enabled"] != "false";
            LayoutGravity = a["layout_gravity"];
            if (a["tag"] != null)
            {
                Tag = a.Text("tag");
            }
        }

        internal string LayoutGravity;
        internal object Behavior;

        public event EventHandler Click;

        public event EventHandler<LongClickEventArgs> LongClick;

        public Context Context { get; }

        public Resources Resources => Context.Resources;

        public int Id { get; set; }

        public Java.Lang.Object Tag { get; set; }

        public ViewStates Visibility { get; set; }

        public bool Enabled { get; set; } = true;

        public bool HapticFeedbackEnabled { get; set; }

        public IViewParent Parent { get; internal set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public int Width { get; internal set; }

        public int Bottom { get; internal set; }

        public Drawable Background { get; internal set; }

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        /// <summary>
        /// The minimum width is dropped; Android stores it for measuring.
        /// </summary>
        public void SetMinimumWidth(int w)
        {
        }

        /// <summary>
        /// Padding is dropped, so nothing reads it back, unlike Android, which keeps it for layout
        /// and the getPadding calls.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        public void PostInvalidate()
        {
        }

        public void RefreshDrawableState()
        {
        }

        public virtual bool PerformClick()
        {
            if (Click == null)
            {
                return false;
            }
            Click(this, EventArgs.Empty);
            return true;
        }

        public bool PerformLongClick()
        {
            if (LongClick == null)
            {
                return false;
            }
            var e = new LongClickEventArgs(true);
            LongClick(this, e);
            return e.Handled;
        }

        public View FindViewById(int id) => Find(id);

        public T FindViewById<T>(int id) where T : View => (T)Find(id);

        /// <summary>
        /// Id 0 counts as no id here; in Android a view's default id and the one findViewById
        /// rejects is -1.
        /// </summary>
        internal virtual View Find(int id) => Id == id && id != 0 ? this : null;

        protected virtual IParcelable OnSaveInstanceState() => null;

        protected virtual void OnRestoreInstanceState(IParcelable state)
        {
        }

        public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

        public override string ToString() => GetType().Name + (Id != 0 ? " " + (StandIn.Res.Name(Id) ?? Id.ToString()) : "");

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public interface IOnLongClickListener : Android.Runtime.IJavaObject, Java.Interop.IJavaPeerable
        {
            bool OnLongClick(View v);
        }

        public interface IOnDragListener : Android.Runtime.IJavaObject, Java.Interop.IJavaPeerable
        {
            bool OnDrag(View v, DragEvent e);
        }
    }

    public abstract class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();

        protected ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public virtual void AddView(View child)
        {
            if (child.Parent != null)
            {
                // Android throws IllegalStateException here, which Xamarin surfaces as
                // Java.Lang.IllegalStateException, not InvalidOperationException.
                throw new InvalidOperationException("The specified child already has a parent.");
            }
            children.Add(child);
            child.Parent = this;
            OnViewAdded(child);
        }

        public void RemoveView(View child)
        {
            if (children.Remove(child))
            {
                child.Parent = null;
            }
        }

        public virtual void RemoveAllViews()
        {
            foreach (var c in children)
            {
                c.Parent = null;
            }
            children.Clear();
        }

        public virtual void OnViewAdded(View child)
        {
        }

        internal override View Find(int id) => base.Find(id) ?? children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public int TopMargin { get; set; }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;

        LayoutInflater(Context context)
        {
            this.context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public static LayoutInflater FromContext(Context context) => From(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => StandIn.Inflater.Inflate(context, resource, root, attachToRoot);
    }

    // The window of an activity or dialog: a decor view holding the content frame (android:id/content).
    public class Window : Java.Lang.Object
    {
        internal readonly Android.Widget.FrameLayout Content;
        internal WindowManagerFlags Flags;

        internal Window(Context context)
        {
            // Widths are fixed at 720 rather than measured from the screen as in Android.
            DecorView = new Android.Widget.FrameLayout(context) { Width = 720 };
            Content = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content, Width = 720 };
            ((ViewGroup)DecorView).AddView(Content);
        }

        public View DecorView { get; }

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
    }

    public interface IMenu : Android.Runtime.IJavaObject, Java.Interop.IJavaPeerable
    {
        IMenuItem Add(int groupId, int itemId, int order, int titleRes);

        IMenuItem GetItem(int index);

        int Size();
    }

    public interface ISubMenu : IMenu
    {
    }

    public interface IContextMenu : IMenu
    {
    }

    public interface IContextMenuContextMenuInfo : Android.Runtime.IJavaObject
    {
    }

    public interface IMenuItem : Android.Runtime.IJavaObject, Java.Interop.IJavaPeerable
    {
        int ItemId { get; }

        bool IsChecked { get; }

        ISubMenu SubMenu { get; }

        IMenuItem SetCheckable(bool c);

        IMenuItem SetChecked(bool c);

        IMenuItem SetEnabled(bool enabled);

        Android.Graphics.Drawables.Drawable Icon { get; }

        IMenuItem SetIcon(int iconRes);

        IMenuItem SetIcon(Android.Graphics.Drawables.Drawable icon);

        IMenuItem SetTitle(int titleRes);

        void SetShowAsAction(ShowAsAction actionEnum);
    }

    public abstract class Menu : Java.Lang.Object
    {
        public const int None = 0;
    }

    public class MenuInflater : Java.Lang.Object
    {
    }

    public abstract class InputEvent : Java.Lang.Object
    {
    }

    public class KeyEvent : InputEvent, IParcelable
    {
        readonly int action, code;

        internal KeyEvent(int action, int code)
        {
            this.action = action;
            this.code = code;
        }

        public static IParcelableCreator Creator { get; } = new KeyEventCreator();

        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags)
        {
            // Only action and key code are written; Android's KeyEvent also parcels times, repeat
            // count, meta state, device, scan code and flags.
            dest.WriteInt(action);
            dest.WriteInt(code);
        }

        sealed class KeyEventCreator : Java.Lang.Object, IParcelableCreator
        {
            public Java.Lang.Object CreateFromParcel(Parcel source) => new KeyEvent(source.ReadInt(), source.ReadInt());
        }
    }

    public class DragEvent : Java.Lang.Object
    {
    }
}
