// Android stand-in: Android.Widget (text, buttons, images, layouts, lists and their adapters, toasts).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public interface ICheckable : Android.Runtime.IJavaObject
    {
    }

    public class TextView : View
    {
        string text = "";

        public TextView(Context c) : base(c)
        {
        }

        public TextView(Context c, IAttributeSet attrs) : base(c, attrs)
        {
            var a = attrs as StandIn.AttributeSet;
            text = a?.Text("text") ?? "";
            Hint = a?.Text("hint");
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        // Setting the text, from the app or typed by the host, notifies the watchers as Android does.
        public string Text
        {
            get => text;
            set
            {
                var old = text;
                text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, old.Length, text.Length));
                // Watchers get a fresh copy of the text, so changing that Editable does not change
                // the view, unlike Android, which hands over the view's own text.
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new SpannableStringBuilder(text)));
            }
        }

        public string Hint { get; set; }

        public InputTypes InputType { get; set; }

        public GravityFlags Gravity { get; set; }

        public IMovementMethod MovementMethod { get; set; }

        public int CurrentTextColor { get; private set; } = Color.Black.ToArgb();

        public TypefaceStyle TypefaceStyle { get; private set; }

        public void SetTextColor(Color color) => CurrentTextColor = color.ToArgb();

        /// <summary>
        /// The typeface argument is dropped and only the style kept, where Android applies the
        /// typeface to the drawn text.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) => TypefaceStyle = style;

        public void SetLines(int lines)
        {
        }

        public void SetSingleLine(bool singleLine)
        {
        }

        /// <summary>
        /// The appearance is ignored, so CurrentTextColor and the style stay as they were; Android
        /// applies the colour, size and style from the resource.
        /// </summary>
        public void SetTextAppearance(int resId)
        {
        }

        public void SetWidth(int pixels)
        {
        }

        public override string ToString() => base.ToString() + " \"" + text + "\"";
    }

    public class EditText : TextView
    {
        public EditText(Context c) : base(c)
        {
        }

        public EditText(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }

    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context c) : base(c)
        {
        }

        public AutoCompleteTextView(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }

        public IListAdapter Adapter { get; set; }
    }

    public class Button : TextView
    {
        public Button(Context c) : base(c)
        {
        }

        public Button(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }

    public abstract class CompoundButton : Button, ICheckable
    {
        bool isChecked;

        protected CompoundButton(Context c) : base(c)
        {
        }

        protected CompoundButton(Context c, IAttributeSet attrs) : base(c, attrs)
        {
            isChecked = (attrs as StandIn.AttributeSet)?["checked"] == "true";
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                // The radio group unchecks the other buttons before CheckedChange handlers run;
                // Android calls the button's own listener first and the group's after.
                isChecked = value;
                (Parent as RadioGroup)?.OnChildChecked(this);
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        internal virtual void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public override string ToString() => base.ToString() + (isChecked ? " [x]" : " [ ]");

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context c) : base(c)
        {
        }

        public CheckBox(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context c) : base(c)
        {
        }

        public ToggleButton(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context c) : base(c)
        {
        }

        public RadioButton(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }

        internal override void Toggle()
        {
            if (!Checked)
            {
                Checked = true;
            }
        }
    }

    public class ImageView : View
    {
        public ImageView(Context c) : base(c)
        {
        }

        public ImageView(Context c, IAttributeSet attrs) : base(c, attrs)
        {
            var src = (attrs as StandIn.AttributeSet)?["src"];
            if (src != null && StandIn.Res.Id(src) != 0)
            {
                Drawable = new ResourceDrawable(StandIn.Res.Id(src));
            }
        }

        public Drawable Drawable { get; private set; }

        public void SetImageDrawable(Drawable d) => Drawable = d;

        public void SetImageResource(int resId) => Drawable = resId == 0 ? null : new ResourceDrawable(resId);

        /// <summary>
        /// The URI is not read; the drawable only carries its text, so its intrinsic size stays -1
        /// where Android would load the picture.
        /// </summary>
        public void SetImageURI(Android.Net.Uri uri) => Drawable = uri == null ? null : new PictureDrawable(uri.ToString());

        public override string ToString() => base.ToString() + (Drawable != null ? " <" + Drawable + ">" : "");
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context c) : base(c)
        {
        }

        public ImageButton(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context c) : base(c)
        {
        }

        public FrameLayout(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context c) : base(c)
        {
        }

        public ScrollView(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context c) : base(c)
        {
        }

        public RelativeLayout(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }

    public class GridLayout : ViewGroup
    {
        public GridLayout(Context c) : base(c)
        {
        }

        public GridLayout(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context c) : base(c)
        {
        }

        public LinearLayout(Context c, IAttributeSet attrs) : base(c, attrs)
        {
            Orientation = (attrs as StandIn.AttributeSet)?["orientation"] == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
        }

        public Orientation Orientation { get; set; }

        /// <summary>
        /// Gravity is ignored; Android uses it to place the children.
        /// </summary>
        public void SetGravity(GravityFlags gravity)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int w, int h) : base(w, h)
            {
            }
        }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context c) : base(c)
        {
        }

        public RadioGroup(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }

        internal void OnChildChecked(CompoundButton button)
        {
            if (!button.Checked)
            {
                return;
            }
            for (var i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) is RadioButton other && other != button)
                {
                    other.Checked = false;
                }
            }
        }
    }

    public class PopupMenu : Java.Lang.Object
    {
    }

    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// The duration is ignored, unlike Android, where it sets how long the toast stays up.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => StandIn.Device.Record(StandIn.Device.Toasts, text);
    }

    public interface IAdapter : Android.Runtime.IJavaObject
    {
        int Count { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public interface ISpinnerAdapter : IAdapter
    {
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        internal event Action Changed;

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged() => Changed?.Invoke();

        /// <summary>
        /// Raises the same notice as a change, while Android tells observers separately that the
        /// data is no longer valid.
        /// </summary>
        public void NotifyDataSetInvalidated() => Changed?.Invoke();
    }

    public class ArrayAdapter : BaseAdapter
    {
        readonly Context context;
        readonly IList<object> objects;

        internal ArrayAdapter(Context context, IList<object> objects)
        {
            this.context = context;
            this.objects = objects;
        }

        public override int Count => objects.Count;

        public override Java.Lang.Object GetItem(int position) => objects[position] as Java.Lang.Object ?? objects[position]?.ToString();

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var row = convertView as TextView ?? new TextView(context);
            row.Text = objects[position]?.ToString();
            return row;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        /// <summary>
        /// The resource id is ignored; rows are plain TextViews rather than views inflated from
        /// that layout.
        /// </summary>
        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, objects.Cast<object>().ToList())
        {
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context c) : base(c)
        {
        }

        protected AdapterView(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null)
            {
                return false;
            }
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : IAdapter
    {
        protected AdapterView(Context c) : base(c)
        {
        }

        protected AdapterView(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }

    // A list shows one row per adapter item, made by the adapter's GetView and made again on every change notice.
    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        internal const int ChoiceSingle = 1, ChoiceMultiple = 2;
        internal int ChoiceMode;
        readonly SparseBooleanArray checkedPositions = new SparseBooleanArray();
        IListAdapter adapter;
        bool fillPending;

        protected AbsListView(Context c) : base(c)
        {
        }

        protected AbsListView(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }

        public IListAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter is BaseAdapter old)
                {
                    old.Changed -= RequestFill;
                }
                adapter = value;
                if (adapter is BaseAdapter b)
                {
                    b.Changed += RequestFill;
                }
                RequestFill();
            }
        }

        public int CheckedItemPosition => ChoiceMode == ChoiceSingle && checkedPositions.Size() > 0 ? checkedPositions.KeyAt(0) : -1;

        public SparseBooleanArray CheckedItemPositions => ChoiceMode == 0 ? null : checkedPositions;

        internal void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceSingle)
            {
                checkedPositions.Clear();
            }
            checkedPositions.Put(position, value);
        }

        // Rows are laid out on a later turn of the UI queue, as after requestLayout().
        void RequestFill()
        {
            if (fillPending)
            {
                return;
            }
            fillPending = true;
            StandIn.Device.Post(() =>
            {
                fillPending = false;
                Fill();
            });
        }

        void Fill()
        {
            var old = Enumerable.Range(0, ChildCount).Select(GetChildAt).ToList();
            RemoveAllViews();
            // Every item gets a row, not only the rows on screen as in Android, and the
            // convertView handed to GetView is the old child at the same index.
            for (var i = 0; i < (adapter?.Count ?? 0); i++)
            {
                AddView(adapter.GetView(i, i < old.Count ? old[i] : null, this));
            }
        }

        public override bool PerformItemClick(View view, int position, long id)
        {
            if (ChoiceMode == ChoiceSingle)
            {
                SetItemChecked(position, true);
            }
            else if (ChoiceMode == ChoiceMultiple)
            {
                SetItemChecked(position, !checkedPositions.Get(position));
            }
            return base.PerformItemClick(view, position, id) || ChoiceMode != 0;
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context c) : base(c)
        {
        }

        public ListView(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }

    public class GridView : AbsListView
    {
        public GridView(Context c) : base(c)
        {
        }

        public GridView(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }
}
