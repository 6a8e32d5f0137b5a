// Android stand-in: AndroidX.Core (compat helpers) and the AndroidX CardView, CoordinatorLayout, DrawerLayout, SwipeRefreshLayout and ViewPager widgets.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

        public static int GetColor(Context context, int id) => StandIn.Res.Color(id);
    }
}

namespace AndroidX.Core.Content.Resources
{
    public sealed class ResourcesCompat : Java.Lang.Object
    {
        /// <summary>
        /// The theme argument is ignored, whereas AndroidX applies it when it loads the drawable.
        /// </summary>
        public static Drawable GetDrawable(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetDrawable(id);
    }
}

namespace AndroidX.Core.App
{
    // The user grants every permission but those the device denies; the answer comes back on the UI thread.
    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) =>
            StandIn.Device.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(activity.CheckSelfPermission).ToArray()));

        /// <summary>
        /// This is always false here, whereas Android answers true after the user has denied the
        /// permission once.
        /// </summary>
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => false;

        public interface IOnRequestPermissionsResultCallback : Android.Runtime.IJavaObject, Java.Interop.IJavaPeerable
        {
            void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults);
        }
    }
}

namespace AndroidX.CardView.Widget
{
    public class CardView : FrameLayout
    {
        public CardView(Context c) : base(c)
        {
        }

        public CardView(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context c) : base(c)
        {
        }

        public CoordinatorLayout(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    // The drawers are the children laid out at the start or end edge; each is open or closed.
    public class DrawerLayout : ViewGroup
    {
        public const int LockModeUnlocked = 0;
        public const int LockModeLockedClosed = 1;
        public const int LockModeUndefined = 3;
        readonly List<IDrawerListener> listeners = new List<IDrawerListener>();
        readonly List<View> open = new List<View>();
        int lockMode;

        public DrawerLayout(Context c) : base(c)
        {
        }

        public DrawerLayout(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }

        /// <summary>
        /// The mode is only stored, for both edges at once, and an open drawer stays open, whereas
        /// AndroidX closes a drawer as soon as it is locked closed.
        /// </summary>
        public void SetDrawerLockMode(int lockMode) => this.lockMode = lockMode;

        public void AddDrawerListener(IDrawerListener listener) => listeners.Add(listener);

        public bool IsDrawerOpen(View drawer) => open.Contains(drawer);

        public void CloseDrawer(View drawerView)
        {
            if (!IsDrawer(drawerView))
            {
                throw new ArgumentException("View " + drawerView + " is not a sliding drawer");
            }
            if (open.Remove(drawerView))
            {
                // Only OnDrawerClosed and OnDrawerOpened are ever called; OnDrawerSlide and
                // OnDrawerStateChanged never fire here, unlike AndroidX.
                listeners.ToList().ForEach(l => l.OnDrawerClosed(drawerView));
            }
        }

        public void CloseDrawers() => open.ToList().ForEach(CloseDrawer);

        internal void ToggleStartDrawer()
        {
            var start = Enumerable.Range(0, ChildCount).Select(GetChildAt).FirstOrDefault(v => v.LayoutGravity == "start" || v.LayoutGravity == "left");
            if (start == null)
            {
                return;
            }
            if (open.Contains(start))
            {
                CloseDrawer(start);
            }
            else if (lockMode != LockModeLockedClosed)
            {
                open.Add(start);
                listeners.ToList().ForEach(l => l.OnDrawerOpened(start));
            }
        }

        bool IsDrawer(View v) => v?.Parent == this && v.LayoutGravity != null && new[] { "start", "end", "left", "right" }.Contains(v.LayoutGravity);

        public interface IDrawerListener : Android.Runtime.IJavaObject
        {
            void OnDrawerClosed(View drawerView);

            void OnDrawerOpened(View drawerView);

            void OnDrawerSlide(View drawerView, float slideOffset);

            void OnDrawerStateChanged(int newState);
        }
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context c) : base(c)
        {
        }

        public SwipeRefreshLayout(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }

        public event EventHandler Refresh;

        public bool Refreshing { get; set; }

        /// <summary>
        /// The colours here and the distance below are ignored, since this stub draws no spinner.
        /// </summary>
        public void SetColorSchemeColors(params int[] colors)
        {
        }

        public void SetColorSchemeResources(params int[] colorResIds)
        {
        }

        public void SetDistanceToTriggerSync(int distance)
        {
        }

        // A pull by the user: the spinner shows and the listener runs.
        internal void Pull()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

        internal virtual void ShowPages(ViewPager pager, int current)
        {
        }

        internal virtual void DropPages()
        {
        }

        internal virtual View PageView(int position) => null;
    }

    // The pager keeps the current page and its neighbours instantiated, as with an offscreen page limit of 1.
    public class ViewPager : ViewGroup
    {
        PagerAdapter adapter;
        int current;

        public ViewPager(Context c) : base(c)
        {
        }

        public ViewPager(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter?.DropPages();
                adapter = value;
                current = 0;
                StandIn.Device.Post(() => adapter?.ShowPages(this, current));
            }
        }

        public int CurrentItem
        {
            get => current;
            set
            {
                var item = Math.Max(0, Math.Min(value, (adapter?.Count ?? 1) - 1));
                if (item == current)
                {
                    return;
                }
                current = item;
                adapter?.ShowPages(this, current);
                PageSelected?.Invoke(this, new PageSelectedEventArgs(current));
            }
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }
}
