// Android stand-in: StandIn.Device, the controls a host program or a test uses to run the app on the stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Google.Android.Material.Snackbar;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Host")]

namespace StandIn
{
    /// <summary>
    /// The device the app runs on: its UI thread, its activity stack, what it shows besides the activities
    /// (dialogs, snackbars, toasts), and the services and other apps it offers. Start it once per process.
    /// </summary>
    public static class Device
    {
        static UiLoop loop;
        static readonly List<Activity> stack = new List<Activity>();
        static readonly List<object> shown = new List<object>();
        internal static PreferenceFile DefaultPreferences;

        /// <summary>The app's assembly, given at start.</summary>
        public static Assembly App { get; private set; }

        /// <summary>The folder holding all the app's files: preferences, files dirs, DCIM.</summary>
        public static string DataDir { get; private set; }

        /// <summary>Every toast shown, oldest first; the host may clear it.</summary>
        public static List<string> Toasts { get; } = new List<string>();

        // What the app asked of other apps (dialler, maps, messages, camera), oldest first.
        internal static readonly List<string> Outside = new List<string>();

        /// <summary>Bound services offered to the app, by the action of the intent that binds them.</summary>
        public static Dictionary<string, IBinder> Services { get; } = new Dictionary<string, IBinder>();

        /// <summary>The permissions the user refuses to the app; it holds every other.</summary>
        public static HashSet<string> Denied { get; } = new HashSet<string>();

        /// <summary>
        /// Other apps of the device, by intent action: an implicit intent no activity of the app takes goes to the
        /// handler, which answers (now or later) through the callback with the result for the caller.
        /// </summary>
        public static Dictionary<string, Action<Intent, Action<Result, Intent>>> OtherApps { get; } = new Dictionary<string, Action<Intent, Action<Result, Intent>>>();

        /// <summary>
        /// Starts the device: the app's resources (next to its assembly), the data folder, the default shared
        /// preferences, the UI thread and Application.Context.
        /// </summary>
        public static void Start(Assembly app, string dataDir)
        {
            if (loop != null)
            {
                throw new InvalidOperationException("The device is already started.");
            }
            App = app;
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(DataDir);
            Res.Load(app);
            Android.Content.PM.PackageManager.Instance = new Android.Content.PM.PackageManager(Path.Combine(Res.AppDir, "Properties", "AndroidManifest.xml"));
            DefaultPreferences = new PreferenceFile(Path.Combine(DataDir, "shared_prefs", Android.Content.PM.PackageManager.Instance.Package + "_preferences.xml"));
            loop = new UiLoop();
            Looper.MainLooper = new Looper(loop);
            Application.Context = new Application();
        }

        /// <summary>Starts the app's launcher activity ([Activity(MainLauncher = true)]).</summary>
        public static void LaunchMain()
        {
            var main = App.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("The app has no launcher activity.");
            Launch(new Intent(Application.Context, main), null, -1, null);
        }

        /// <summary>Opens a URI as another app would (an ACTION_VIEW intent), e.g. a deep link into the app.</summary>
        public static void OpenUri(string uri) => Launch(new Intent(Intent.ActionView) { Data = Android.Net.Uri.Parse(uri) }, null, -1, null);

        /// <summary>Runs the action on the UI thread and waits for it; its exception is thrown here.</summary>
        public static void Run(Action action) => loop.Invoke(action);

        /// <summary>Runs the function on the UI thread and returns its result.</summary>
        public static T Run<T>(Func<T> func)
        {
            var result = default(T);
            loop.Invoke(() => result = func());
            return result;
        }

        /// <summary>
        /// Waits until the app is idle: the UI queue empty, no asynchronous operation of the UI thread outstanding
        /// (async void handlers, web-service calls) and no pool thread busy. Returns false on timeout. An exception
        /// the app left uncaught on the UI thread meanwhile is thrown here.
        /// </summary>
        public static bool WaitIdle(int timeoutMs = 30000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            var calm = 0;
            while (DateTime.UtcNow < end && calm < 3)
            {
                calm = loop.Idle && !PoolBusy() ? calm + 1 : 0;
                Thread.Sleep(10);
            }
            ThrowErrors();
            return calm >= 3;
        }

        /// <summary>Waits until the condition, checked on the UI thread, holds; false on timeout.</summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 30000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!Run(condition))
            {
                if (DateTime.UtcNow >= end)
                {
                    ThrowErrors();
                    return false;
                }
                Thread.Sleep(20);
            }
            ThrowErrors();
            return true;
        }

        /// <summary>The activity on top of the stack (the one the user sees), or null.</summary>
        public static Activity CurrentActivity
        {
            get
            {
                lock (stack)
                {
                    return stack.LastOrDefault();
                }
            }
        }

        /// <summary>The activity stack, bottom first.</summary>
        public static IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (stack)
                {
                    return stack.ToList();
                }
            }
        }

        /// <summary>The dialogs showing, newest last.</summary>
        public static IReadOnlyList<Dialog> Dialogs
        {
            get
            {
                lock (shown)
                {
                    return shown.OfType<Dialog>().ToList();
                }
            }
        }

        /// <summary>The snackbar showing, if any (a new one replaces the one before).</summary>
        public static Snackbar Snackbar
        {
            get
            {
                lock (shown)
                {
                    return shown.OfType<Snackbar>().LastOrDefault();
                }
            }
        }

        /// <summary>The options menu of the current activity, as its app and fragments made it.</summary>
        public static IMenu OptionsMenu => CurrentActivity?.OptionsMenu;

        /// <summary>
        /// Selects an item of the current activity's options menu, or the toolbar's home button with
        /// Android.Resource.Id.Home: the activity first, then its fragments. Returns whether one handled it.
        /// </summary>
        public static bool SelectMenuItem(int itemId) => Run(() =>
        {
            var activity = CurrentActivity;
            var item = activity.OptionsMenu.Find(itemId) ?? (itemId == Android.Resource.Id.Home ? new MenuItem(itemId, 0, "") : null)
                ?? throw new ArgumentException("No menu item " + (Res.Name(itemId) ?? itemId.ToString()));
            return activity.SelectOptionsItem(item);
        });

        /// <summary>Selects an item of a navigation drawer's menu, as the user taps it.</summary>
        public static void SelectNavigationItem(Google.Android.Material.Navigation.NavigationView view, int itemId) => Run(() =>
            view.Select(((Menu)view.Menu).Find(itemId) ?? throw new ArgumentException("No menu item " + (Res.Name(itemId) ?? itemId.ToString()))));

        /// <summary>Pulls a swipe-to-refresh layout down: it shows refreshing and raises its Refresh event.</summary>
        public static void PullToRefresh(AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout layout) => Run(layout.Pull);

        /// <summary>The back key: cancels the newest dialog, else goes to the current activity's OnBackPressed.</summary>
        public static void Back() => Run(() =>
        {
            var dialog = Dialogs.LastOrDefault();
            if (dialog != null)
            {
                dialog.Dismiss();
            }
            else
            {
                CurrentActivity?.OnBackPressed();
            }
        });

        internal static void Post(Action action) => loop.Enqueue(action);

        // Runs at once on the UI thread, else posts to it.
        internal static void RunOrPost(Action action)
        {
            if (loop.IsUiThread)
            {
                action();
            }
            else
            {
                loop.Enqueue(action);
            }
        }

        internal static IBinder FindService(Intent intent) => Services.TryGetValue(intent.Action ?? "", out var binder) ? binder : null;

        internal static void Record(List<string> list, string text)
        {
            lock (list)
            {
                list.Add(text);
            }
        }

        internal static void Shown(object window, bool showing)
        {
            lock (shown)
            {
                shown.Remove(window);
                if (showing)
                {
                    if (window is Snackbar)
                    {
                        shown.RemoveAll(w => w is Snackbar);
                    }
                    shown.Add(window);
                }
            }
        }

        static bool PoolBusy()
        {
            ThreadPool.GetMaxThreads(out var max, out _);
            ThreadPool.GetAvailableThreads(out var available, out _);
            return max - available > (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
        }

        static void ThrowErrors()
        {
            Exception[] errors;
            lock (loop.Errors)
            {
                errors = loop.Errors.ToArray();
                loop.Errors.Clear();
            }
            if (errors.Length > 0)
            {
                throw new AggregateException("Uncaught exception on the UI thread", errors);
            }
        }

        // Starts the activity an intent names (explicitly, or by the app's intent filters); the result, when asked
        // for (requestCode >= 0), goes to the sink when it finishes.
        internal static void Launch(Intent intent, Activity from, int requestCode, Action<Result, Intent> sink)
        {
            var type = intent.Component ?? App.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttributes<IntentFilterAttribute>().Any(f =>
                f.Actions.Contains(intent.Action) && (f.DataScheme == null || f.DataScheme == intent.Data?.Scheme) && (f.DataHost == null || f.DataHost == intent.Data?.Host)));
            var answer = requestCode >= 0 ? sink : null;
            if (type == null)
            {
                if (!OtherApps.TryGetValue(intent.Action ?? "", out var app))
                {
                    throw new ActivityNotFoundException("No Activity found to handle " + intent);
                }
                app(intent, (r, d) => RunOrPost(() => answer?.Invoke(r, d)));
                return;
            }
            Post(() =>
            {
                var top = CurrentActivity;
                var mode = type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode ?? Android.Content.PM.LaunchMode.Multiple;
                if (top != null && top.GetType() == type && mode != Android.Content.PM.LaunchMode.Multiple)
                {
                    top.PerformPause();
                    top.PerformNewIntent(intent);
                    top.PerformResume();
                    return;
                }
                var activity = (Activity)Activator.CreateInstance(type);
                activity.Intent = intent;
                activity.ResultSink = answer;
                top?.PerformPause();
                lock (stack)
                {
                    stack.Add(activity);
                }
                activity.PerformCreate();
                if (activity.Finishing)
                {
                    return;
                }
                activity.PerformStart();
                activity.PerformResume();
                top?.PerformStop();
            });
        }

        internal static void Finish(Activity activity)
        {
            activity.Finishing = true;
            Post(() => Remove(activity));
        }

        // Android's order: the finishing activity pauses, the one beneath starts, gets the result and resumes,
        // then the finishing one stops and is destroyed.
        static void Remove(Activity activity)
        {
            Activity next;
            lock (stack)
            {
                if (!stack.Contains(activity))
                {
                    return;
                }
                var wasTop = stack.Last() == activity;
                stack.Remove(activity);
                next = wasTop ? stack.LastOrDefault() : null;
            }
            if (activity.Stage == Stage.Resumed)
            {
                activity.PerformPause();
            }
            if (next != null && next.Stage == Stage.Created)
            {
                next.PerformStart();
            }
            activity.ResultSink?.Invoke(activity.ResultCode, activity.ResultData);
            if (next != null && next.Stage == Stage.Started)
            {
                next.PerformResume();
            }
            if (activity.Stage == Stage.Started)
            {
                activity.PerformStop();
            }
            activity.PerformDestroy();
        }
    }
}
