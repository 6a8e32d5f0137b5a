// Android stand-in: Android.App (activities and their lifecycle, application, dialogs).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool Exported { get; set; }

        public string Icon { get; set; }

        public string Label { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public bool MainLauncher { get; set; }

        public string Name { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public bool AutoVerify { get; set; }

        public string[] Categories { get; set; }

        public string DataHost { get; set; }

        public string DataScheme { get; set; }
    }

    public class Application : ContextWrapper
    {
        public static Context Context { get; internal set; }
    }

    public abstract class ActionBar : Java.Lang.Object
    {
    }

    public class ContextThemeWrapper : ContextWrapper
    {
    }

    internal enum Stage
    {
        None,
        Created,
        Started,
        Resumed,
        Destroyed,
    }

    public class Activity : ContextThemeWrapper
    {
        FragmentManager fragmentManager;
        internal Stage Stage;
        internal bool Finishing;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal Action<Result, Intent> ResultSink;
        internal readonly StandIn.Menu OptionsMenu = new StandIn.Menu();
        bool menuPending;

        public Activity()
        {
            Base = Application.Context;
            Window = new Window(this);
        }

        public Intent Intent { get; set; }

        public Window Window { get; }

        public FragmentManager FragmentManager => fragmentManager = fragmentManager ?? new FragmentManager();

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        public void SetContentView(int layoutResID)
        {
            Window.Content.RemoveAllViews();
            LayoutInflater.From(this).Inflate(layoutResID, Window.Content, true);
        }

        public void RunOnUiThread(Action action) => StandIn.Device.RunOrPost(action);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void StartActivityForResult(Intent intent, int requestCode) =>
            StandIn.Device.Launch(intent, this, requestCode, (r, d) => OnActivityResult(requestCode, r, d));

        public void Finish() => StandIn.Device.Finish(this);

        /// <summary>
        /// These lifecycle methods have empty bodies and nothing checks that an override calls the
        /// base method, unlike Android, which throws SuperNotCalledException when an override of
        /// OnCreate, OnStart, OnResume, OnPause, OnStop or OnDestroy leaves out the base call.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnBackPressed() => Finish();

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        // The lifecycle steps the device runs, in Android's order; fragments follow their host.
        internal void PerformCreate()
        {
            Stage = Stage.Created;
            // OnCreate always gets a null bundle here, even where Android would pass the saved
            // instance state of a recreated activity.
            OnCreate(null);
        }

        internal void PerformStart()
        {
            OnStart();
            Stage = Stage.Started;
            DispatchFragments(Stage.Started);
        }

        internal void PerformResume()
        {
            OnResume();
            Stage = Stage.Resumed;
            DispatchFragments(Stage.Resumed);
            InvalidateOptionsMenu();
        }

        internal void PerformPause()
        {
            DispatchFragments(Stage.Started);
            OnPause();
            Stage = Stage.Started;
        }

        internal void PerformStop()
        {
            DispatchFragments(Stage.Created);
            OnStop();
            Stage = Stage.Created;
        }

        internal void PerformDestroy()
        {
            DispatchFragments(Stage.Destroyed);
            OnDestroy();
            Stage = Stage.Destroyed;
            // Its windows go with it (Android logs them as leaked).
            foreach (var dialog in StandIn.Device.Dialogs.Where(d => d.Context == this))
            {
                dialog.Hide();
            }
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        internal virtual void DispatchFragments(Stage stage)
        {
        }

        // The options menu is built again on the next turn of the queue, as after invalidateOptionsMenu().
        internal void InvalidateOptionsMenu()
        {
            if (menuPending)
            {
                return;
            }
            menuPending = true;
            StandIn.Device.Post(() =>
            {
                menuPending = false;
                if (Stage == Stage.Destroyed)
                {
                    return;
                }
                OptionsMenu.Clear();
                OnCreateOptionsMenu(OptionsMenu);
                CreateFragmentMenus(OptionsMenu);
            });
        }

        internal virtual void CreateFragmentMenus(IMenu menu)
        {
        }

        internal bool SelectOptionsItem(IMenuItem item) => OnOptionsItemSelected(item) || SelectFragmentOptionsItem(item);

        internal virtual bool SelectFragmentOptionsItem(IMenuItem item) => false;
    }

    public class Fragment : Java.Lang.Object
    {
    }

    public class FragmentManager : Java.Lang.Object
    {
    }

    public class DialogFragment : Fragment
    {
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => null;

        /// <summary>
        /// The manager and tag are ignored and OnCreateDialog runs at once with a null bundle,
        /// unlike Android, which adds the fragment through a transaction and creates the dialog
        /// later in the fragment's lifecycle.
        /// </summary>
        public void Show(FragmentManager manager, string tag) => OnCreateDialog(null)?.Show();

        public bool ShowsDialog { get; set; } = true;

        /// <summary>
        /// Does nothing in this stub, unlike Android, which dismisses the fragment and its dialog.
        /// </summary>
        public void Dismiss()
        {
        }
    }

    // A dialog shows in its own window; shown dialogs are listed in StandIn.Device.Dialogs.
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public Dialog(Context context)
        {
            Context = context;
            Window = new Window(context);
        }

        public Context Context { get; }

        public Window Window { get; }

        public bool IsShowing { get; private set; }

        internal string Title { get; private set; }

        public void SetTitle(string title) => Title = title;

        public void SetContentView(int id)
        {
            Window.Content.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(id, Window.Content, true);
        }

        public void SetContentView(View view)
        {
            Window.Content.RemoveAllViews();
            Window.Content.AddView(view);
        }

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

        public virtual void Show()
        {
            if (!IsShowing)
            {
                IsShowing = true;
                StandIn.Device.Shown(this, true);
            }
        }

        public void Hide()
        {
            IsShowing = false;
            StandIn.Device.Shown(this, false);
        }

        public event EventHandler DismissEvent;

        public void Dismiss()
        {
            Hide();
            // DismissEvent is raised on every call, even for a dialog that is not showing, whereas
            // Android notifies the dismiss listener only when a showing dialog is dismissed.
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString() => Title;
    }

    public class AlertDialog : Dialog
    {
        internal readonly StandIn.Alert Alert;

        internal AlertDialog(Context context, StandIn.Alert alert) : base(context)
        {
            Alert = alert;
            alert.Attach(this);
        }

        public ListView ListView => Alert.List;

        public void SetMessage(string message) => Alert.SetMessage(message);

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

            public Builder SetTitle(int titleId) => SetTitle(context.GetString(titleId));

            public override AlertDialog Create() => new AlertDialog(context, alert);
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        int hour, minute;

        /// <summary>
        /// is24HourView is ignored and no time picker is shown, unlike Android: the dialog only
        /// shows the given time as HH:mm text, and OK always reports the hour and minute passed
        /// here.
        /// </summary>
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context, new StandIn.Alert())
        {
            hour = hourOfDay;
            this.minute = minute;
            Alert.SetButton(DialogButtonType.Positive, "OK", (s, e) => callBack?.Invoke(this, new TimeSetEventArgs(hour, this.minute)));
            Alert.SetButton(DialogButtonType.Negative, "Cancel", null);
        }

        public override void Show()
        {
            Alert.Message = hour.ToString("00") + ":" + minute.ToString("00");
            base.Show();
        }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute)
            {
                HourOfDay = hourOfDay;
                Minute = minute;
            }

            public int HourOfDay { get; }

            public int Minute { get; }
        }
    }
}
