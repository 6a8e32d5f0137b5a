// Android stand-in: AndroidX.AppCompat.App and AndroidX.AppCompat.Widget (AppCompat activity, action bar, toolbar, dialogs, widgets).
using System;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(Toolbar toolbar)
        {
            SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
            // As on Android, the bar starts with the activity's title, its label.
            if (toolbar != null && string.IsNullOrEmpty(toolbar.Title))
            {
                toolbar.Title = System.Reflection.CustomAttributeExtensions.GetCustomAttribute<Android.App.ActivityAttribute>(GetType())?.Label;
            }
        }
    }

    // The action bar of an AppCompat activity writes what it shows into its toolbar.
    public class ActionBar : Java.Lang.Object
    {
        readonly Toolbar toolbar;

        internal ActionBar(Toolbar toolbar)
        {
            this.toolbar = toolbar;
        }

        public string Title
        {
            get => toolbar.Title;
            set => toolbar.Title = value;
        }

        public void SetTitle(int resId) => Title = toolbar.Context.GetString(resId);

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => toolbar.HomeAsUp = showHomeAsUp;

        public void SetBackgroundDrawable(Drawable d) => toolbar.Background = d;
    }

    public abstract class AppCompatDelegate : Java.Lang.Object
    {
        public const int ModeNightNo = 1;
        public const int ModeNightYes = 2;

        public static int DefaultNightMode { get; set; } = -1;
    }

    public class ActionBarDrawerToggle : Java.Lang.Object, AndroidX.DrawerLayout.Widget.DrawerLayout.IDrawerListener
    {
        readonly AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout;

        /// <summary>
        /// The two content-description resource ids are ignored in this stub, while AndroidX uses
        /// them to announce the drawer opening and closing for accessibility.
        /// </summary>
        public ActionBarDrawerToggle(Android.App.Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            this.drawerLayout = drawerLayout;
        }

        public bool DrawerIndicatorEnabled { get; set; } = true;

        public virtual void OnDrawerOpened(View drawerView)
        {
        }

        public virtual void OnDrawerClosed(View drawerView)
        {
        }

        /// <summary>
        /// Empty in this stub, while AndroidX moves the drawer indicator between its menu and arrow
        /// shapes as the drawer slides.
        /// </summary>
        public virtual void OnDrawerSlide(View drawerView, float slideOffset)
        {
        }

        public virtual void OnDrawerStateChanged(int newState)
        {
        }

        // The home button opens the start drawer, or closes it when open, while the indicator shows.
        public bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item == null || item.ItemId != Android.Resource.Id.Home || !DrawerIndicatorEnabled)
            {
                return false;
            }
            drawerLayout.ToggleStartDrawer();
            return true;
        }

        /// <summary>
        /// Does nothing in this stub, while AndroidX sets the indicator to match whether the drawer
        /// is currently open.
        /// </summary>
        public void SyncState()
        {
        }
    }

    public class AppCompatDialog : Dialog
    {
        public AppCompatDialog(Context context) : base(context)
        {
        }
    }

    public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
    }

    public class AlertDialog : AppCompatDialog
    {
        internal readonly StandIn.Alert Alert;

        internal AlertDialog(Context context, StandIn.Alert alert) : base(context)
        {
            Alert = alert;
            alert.Attach(this);
        }

        public ListView ListView => Alert.List;

        public Button GetButton(int whichButton) => Alert.Button(whichButton);

        public override void Show()
        {
            Alert.Build();
            base.Show();
        }

        public class Builder : StandIn.AlertBuilder<Builder, AlertDialog>
        {
            public Builder(Context context) : base(context)
            {
            }

            /// <summary>
            /// The attribute is ignored and no icon is set, unlike AndroidX, which takes the
            /// dialog's icon from that theme attribute.
            /// </summary>
            public Builder SetIconAttribute(int attrId) => this;

            public override AlertDialog Create() => new AlertDialog(context, alert);
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context c) : base(c)
        {
        }

        public Toolbar(Context c, IAttributeSet attrs) : base(c, attrs)
        {
            Title = (attrs as StandIn.AttributeSet)?.Text("title");
        }

        public string Title { get; set; }

        internal bool HomeAsUp { get; set; }

        public override string ToString() => base.ToString() + (HomeAsUp ? " [<-]" : "") + " \"" + Title + "\"";
    }

    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context c) : base(c)
        {
        }

        public AppCompatTextView(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }

    public class AppCompatEditText : EditText
    {
        public AppCompatEditText(Context c) : base(c)
        {
        }

        public AppCompatEditText(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }

    public class AppCompatAutoCompleteTextView : AutoCompleteTextView
    {
        public AppCompatAutoCompleteTextView(Context c) : base(c)
        {
        }

        public AppCompatAutoCompleteTextView(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }

    public class AppCompatImageButton : ImageButton
    {
        public AppCompatImageButton(Context c) : base(c)
        {
        }

        public AppCompatImageButton(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }

    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context c) : base(c)
        {
        }

        public SwitchCompat(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }
}
