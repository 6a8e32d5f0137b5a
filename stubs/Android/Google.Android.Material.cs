// Android stand-in: Google.Android.Material (bottom sheets, dialogs, buttons, navigation drawer, snackbars, text fields).
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Java.Lang;

namespace Google.Android.Material.BottomSheet
{
    public class BottomSheetBehavior : Java.Lang.Object
    {
        public const int StateCollapsed = 4;
        public const int StateHidden = 5;
        readonly View view;
        BottomSheetCallback callback;
        int state = StateCollapsed;

        BottomSheetBehavior(View view)
        {
            this.view = view;
        }

        /// <summary>
        /// Any view gets a behavior on the first call, unlike Material, which throws when the
        /// view's layout params hold no BottomSheetBehavior.
        /// </summary>
        public static BottomSheetBehavior From(View view) => (BottomSheetBehavior)(view.Behavior = view.Behavior as BottomSheetBehavior ?? new BottomSheetBehavior(view));

        public bool Hideable { get; set; }

        public int PeekHeight { get; set; }

        public int State
        {
            get => state;
            set
            {
                if (state == value)
                {
                    return;
                }
                // Hideable is not checked, so StateHidden is taken even when the sheet may not
                // hide, whereas Material ignores that request; the callback's OnSlide is never
                // called.
                state = value;
                callback?.OnStateChanged(view, value);
            }
        }

        public void SetBottomSheetCallback(BottomSheetCallback callback) => this.callback = callback;

        public abstract class BottomSheetCallback : Java.Lang.Object
        {
            public abstract void OnSlide(View bottomSheet, float newState);

            public abstract void OnStateChanged(View p0, int p1);
        }
    }

    public class BottomSheetDialog : AppCompatDialog
    {
        public BottomSheetDialog(Context context) : base(context)
        {
        }
    }

    public class BottomSheetDialogFragment : AppCompatDialogFragment
    {
    }
}

namespace Google.Android.Material.Dialog
{
    public class MaterialAlertDialogBuilder : AndroidX.AppCompat.App.AlertDialog.Builder
    {
        /// <summary>
        /// The theme override is ignored, unlike Material, which applies it to the dialog.
        /// </summary>
        public MaterialAlertDialogBuilder(Context context, int overrideThemeResId) : base(context)
        {
        }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context c) : base(c)
        {
        }

        public FloatingActionButton(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }
}

namespace Google.Android.Material.Internal
{
    public class CheckableImageButton : AppCompatImageButton
    {
        public CheckableImageButton(Context c) : base(c)
        {
        }

        public bool Pressable { get; set; }
    }
}

namespace Google.Android.Material.Navigation
{
    // The drawer's menu comes from the menu resource named by app:menu.
    public class NavigationView : FrameLayout
    {
        public NavigationView(Context c) : base(c)
        {
        }

        public NavigationView(Context c, IAttributeSet attrs) : base(c, attrs)
        {
            var menu = (attrs as StandIn.AttributeSet)?["menu"];
            if (menu != null)
            {
                ((StandIn.Menu)Menu).Inflate(StandIn.Res.Id(menu));
            }
        }

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public IMenu Menu { get; } = new StandIn.Menu();

        public void SetCheckedItem(int id) => ((StandIn.Menu)Menu).Check(id);

        internal void Select(IMenuItem item) => NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(true, item));

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem)
            {
                Handled = handled;
                MenuItem = menuItem;
            }

            public bool Handled { get; set; }

            public IMenuItem MenuItem { get; }
        }
    }
}

namespace Google.Android.Material.Snackbar
{
    public abstract class BaseTransientBottomBar : Java.Lang.Object
    {
        public const int LengthShort = -1;
        public const int LengthIndefinite = -2;
        public const int LengthLong = 0;

        System.Threading.Timer timer;
        internal int Duration;

        public View View { get; protected set; }

        // A timed bar goes away by itself: 1.5 s short, 2.75 s long.
        public void Show()
        {
            StandIn.Device.Shown(this, true);
            if (Duration != LengthIndefinite)
            {
                // Any duration other than short or indefinite, including a custom positive number
                // of milliseconds, lasts 2.75 s here, whereas Material waits the given
                // milliseconds.
                timer = new System.Threading.Timer(_ => StandIn.Device.Post(Dismiss), null, Duration == LengthShort ? 1500 : 2750, System.Threading.Timeout.Infinite);
            }
        }

        public void Dismiss() => StandIn.Device.Shown(this, false);
    }

    // A snackbar's view holds its text (snackbar_text) and, once set, its action button.
    public class Snackbar : BaseTransientBottomBar
    {
        readonly Context context;

        Snackbar(View anchor, string text)
        {
            context = anchor.Context;
            var layout = new SnackbarLayout(context);
            layout.AddView(new global::Android.Widget.TextView(context) { Id = StandIn.Res.Id("@id/snackbar_text"), Text = text });
            View = layout;
        }

        public static Snackbar Make(View view, string text, int duration) => new Snackbar(view ?? throw new ArgumentException("No suitable parent found from the given view."), text) { Duration = duration };

        public static Snackbar Make(View view, ICharSequence text, int duration) => Make(view, text?.ToString(), duration);

        public static Snackbar Make(View view, int resId, int duration) => Make(view, view?.Context.GetString(resId), duration);

        public Snackbar SetAction(int resId, Action<View> clickHandler)
        {
            // Each call adds another button, whereas Material has one action button whose text and
            // handler a later call replaces.
            var button = new Button(context) { Text = context.GetString(resId) };
            button.Click += (s, e) =>
            {
                clickHandler(button);
                Dismiss();
            };
            ((ViewGroup)View).AddView(button);
            return this;
        }

        public override string ToString() => ((global::Android.Widget.TextView)((ViewGroup)View).GetChildAt(0)).Text;

        public class SnackbarLayout : LinearLayout
        {
            public SnackbarLayout(Context c) : base(c)
            {
            }
        }
    }
}

namespace Google.Android.Material.TextField
{
    public class TextInputEditText : AppCompatEditText
    {
        public TextInputEditText(Context c) : base(c)
        {
        }

        public TextInputEditText(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }

    // With app:endIconMode the layout holds its end icon button (text_input_end_icon).
    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context c) : base(c)
        {
        }

        public TextInputLayout(Context c, IAttributeSet attrs) : base(c, attrs)
        {
            if ((attrs as StandIn.AttributeSet)?["endIconMode"] != null)
            {
                AddView(new Google.Android.Material.Internal.CheckableImageButton(c) { Id = StandIn.Res.Id("@id/text_input_end_icon") });
            }
        }
    }
}

namespace Google.Android.Material.TextView
{
    public class MaterialTextView : AppCompatTextView
    {
        public MaterialTextView(Context c) : base(c)
        {
        }

        public MaterialTextView(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }
    }
}
