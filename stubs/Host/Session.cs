// Host: a session on the device (the app, the device stand-ins, the user's commands and the screen as text).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Android.Gms.Maps;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Preference;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Navigation;
using Host.Devices;
using StandIn;
using Xamarin.Essentials;

namespace Host
{
    /// <summary>
    /// The device with the app on it, as a user holds it: the commands of the host (each waits until the app is
    /// idle) and the screen as text. One per process, since the device is.
    /// </summary>
    public sealed class Session
    {
        int toastsShown, outsideShown, paperShown;
        string lastScreen;

        /// <summary>
        /// Starts the device on the data folder, points the app at the server replacement on 127.0.0.1:port (before
        /// the app runs) and sets up the device stand-ins of a Sunmi terminal.
        /// </summary>
        public Session(string dataDir, int serverPort)
        {
            // A Greek terminal: dates, numbers and money in the device's locale (el-GR).
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("el-GR");
            Device.Start(typeof(AlsaTix.Library.Helper).Assembly, dataDir);
            AlsaTix.Library.Settings.UseLocalConnection = true;
            AlsaTix.Library.Settings.LocalServer = "127.0.0.1";
            AlsaTix.Library.Settings.ServerPort = serverPort.ToString(CultureInfo.InvariantCulture);
            AlsaTix.Library.Helper.ResetApi();
            DeviceInfo.Manufacturer = "SUNMI";
            DeviceInfo.Model = "V2s_STGL";
            Printer = SunmiPrinter.Install();
            Device.Services[SunmiScanner.Action] = Scanner;
            Device.OtherApps[Android.Speech.RecognizerIntent.ActionRecognizeSpeech] = Speech.Answer;
            Device.OtherApps[Android.Content.Intent.ActionView] = Viva.Answer;
            Places.Load();
        }

        public SunmiPrinter Printer { get; }

        public SunmiScanner Scanner { get; } = new SunmiScanner();

        public SpeechRecognizer Speech { get; } = new SpeechRecognizer();

        public VivaApp Viva { get; } = new VivaApp();

        /// <summary>Starts the app from its launcher icon, closing what of it still runs; returns the screen.</summary>
        public string Launch()
        {
            Device.Run(() => Device.Activities.ToList().ForEach(a => a.Finish()));
            Device.WaitIdle();
            Device.LaunchMain();
            return Settle();
        }

        /// <summary>Runs one command line of the host and returns what to show: the screen, or the error.</summary>
        public string Execute(string line)
        {
            var w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
            {
                return "";
            }
            // The host's own reading of the line: a missing word or a number that is not one is a mistake in the
            // command, found before the command runs; whatever the app throws is its crash.
            var mistake = new UsageException("see the commands in README.md");
            string Word(int at) => at < w.Length ? w[at] : throw mistake;
            string Rest(int from) => string.Join(" ", w.Skip(from));
            int Count(int at) => int.TryParse(Word(at), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : throw mistake;
            int? Row(int at) => w.Length > at ? Count(at) : (int?)null;
            double Number(int at) => double.TryParse(Word(at), NumberStyles.Float, CultureInfo.InvariantCulture, out var x) ? x : throw mistake;
            try
            {
                switch (w[0])
                {
                    case "tap": Tap(Word(1), Row(2)); break;
                    case "longtap": LongTap(Word(1), Row(2)); break;
                    case "type": Type(Word(1), Rest(2)); break;
                    case "check": Tap(Word(1), null); break;
                    case "menu": Menu(Rest(1)); break;
                    case "drawer": Drawer(Rest(1)); break;
                    case "back": Device.Back(); break;
                    case "up": Device.SelectMenuItem(Android.Resource.Id.Home); break;
                    case "dialog": Dialog(Rest(1)); break;
                    case "refresh": Refresh(Word(1)); break;
                    case "drag": Drag(Word(1), Count(2), Count(3)); break;
                    case "swipe": Swipe(Word(1), Count(2)); break;
                    case "scan": Scanner.Read(Word(1)); break;
                    case "gps": Gps(Number(1), Number(2)); break;
                    case "net": Net(Word(1) != "none"); break;
                    case "open": Device.OpenUri(Word(1)); break;
                    case "say": Speech.Text = Rest(1); break;
                    case "viva": Viva.Outcome = Word(1); break;
                    case "bt": Android.Bluetooth.BluetoothAdapter.DefaultAdapter.BondedDevices.Add(new Android.Bluetooth.BluetoothDevice(Word(2), Word(1))); break;
                    case "wait": Thread.Sleep((int)(1000 * (w.Length > 1 ? Number(1) : 1))); break;
                    case "screen": break;
                    default: return "unknown command: " + w[0] + "\n";
                }
            }
            catch (UsageException e)
            {
                return "error: " + e.Message + "\n";
            }
            catch (AggregateException e)
            {
                return Crash(e.InnerExceptions.ToArray()) + Settle();
            }
            catch (Exception e)
            {
                return Crash(e) + Settle();
            }
            return Settle();
        }

        /// <summary>The screen as text, if it changed (or news came) since it was last shown while the app is idle; else null.</summary>
        public string Poll()
        {
            try
            {
                if (!Device.WaitIdle(200))
                {
                    return null;
                }
            }
            catch (AggregateException e)
            {
                return Crash(e.InnerExceptions.ToArray()) + Settle();
            }
            return Screen() != lastScreen || News().Length > 0 ? Settle() : null;
        }

        static string Crash(params Exception[] errors) => string.Concat(errors.Select(x => "CRASH: " + x + "\n"));

        // Waits until the app is idle and shows the screen with what is new; a crash of the app is shown first.
        string Settle()
        {
            var crash = "";
            try
            {
                Device.WaitIdle();
            }
            catch (AggregateException e)
            {
                crash = Crash(e.InnerExceptions.ToArray());
            }
            lastScreen = Screen();
            var news = News();
            toastsShown = Device.Toasts.Count;
            outsideShown = Device.Outside.Count;
            paperShown = Printer.Paper.Count;
            return crash + lastScreen + news;
        }

        string News()
        {
            var sb = new StringBuilder();
            lock (Device.Toasts)
            {
                Device.Toasts.Skip(toastsShown).ToList().ForEach(t => sb.AppendLine("toast: " + Flat(t)));
            }
            lock (Device.Outside)
            {
                Device.Outside.Skip(outsideShown).ToList().ForEach(t => sb.AppendLine("outside: " + Flat(t)));
            }
            Printer.Paper.Skip(paperShown).ToList().ForEach(l => sb.AppendLine("paper: " + Flat(l)));
            return sb.ToString();
        }

        /// <summary>The screen as text: the activity, its views top to bottom, the menu, dialogs and the snackbar.</summary>
        public string Screen() => Device.Run(() =>
        {
            var sb = new StringBuilder();
            var activity = Device.CurrentActivity;
            if (activity == null)
            {
                return "== (the app is closed) ==\n";
            }
            var on = (activity.Window.Flags & WindowManagerFlags.KeepScreenOn) != 0;
            sb.AppendLine("== " + activity.GetType().Name + (on ? " (screen kept on)" : "") + " ==");
            Show(activity.Window.DecorView, sb, "");
            var menu = Items(activity.OptionsMenu).Where(i => i.Visible).Select(i => i.Title).ToList();
            if (menu.Count > 0)
            {
                sb.AppendLine("menu: " + string.Join(" | ", menu));
            }
            foreach (var d in Device.Dialogs)
            {
                sb.AppendLine("-- dialog --");
                Show(d.Window.DecorView, sb, "  ");
            }
            // A snackbar shows over its own activity only, as another activity on top covers it.
            if (Device.Snackbar != null && Device.Snackbar.View.Context == Device.CurrentActivity)
            {
                sb.AppendLine("-- snackbar --");
                Show(Device.Snackbar.View, sb, "  ");
            }
            return sb.ToString();
        });

        /// <summary>
        /// The view on screen with this resource id name (a preference by its key, a button also by its text or label), newest
        /// dialog first; with a row, the row of the list so named, or the view so named in that row of a list.
        /// </summary>
        public View Find(string name, int? row = null) => Device.Run(() =>
        {
            foreach (var root in Roots())
            {
                var all = Visible(root).ToList();
                var found = row == null ? all.FirstOrDefault(v => Named(v, name))
                    : all.Where(v => Named(v, name) && IsList(v)).Select(v => ((ViewGroup)v).GetChildAt(row.Value)).FirstOrDefault(v => v != null)
                    ?? all.Where(IsList).Select(l => ((ViewGroup)l).GetChildAt(row.Value)).Where(r => r != null).SelectMany(Visible).FirstOrDefault(v => Named(v, name));
                if (found != null)
                {
                    return found;
                }
            }
            throw new UsageException("No view " + name + (row != null ? " in row " + row : "") + " on screen");
        });

        public T Find<T>(string name, int? row = null) where T : View => (T)Find(name, row);

        /// <summary>Taps a view: the touch goes up to the first view that takes clicks (a list row is an item click).</summary>
        public void Tap(string name, int? row = null)
        {
            var v = Find(name, row);
            Device.Run(() =>
            {
                for (var x = v; x != null; x = x.Parent as View)
                {
                    if (x.Parent is AbsListView list)
                    {
                        var i = Enumerable.Range(0, list.ChildCount).First(n => list.GetChildAt(n) == x);
                        list.PerformItemClick(x, i, list.Adapter.GetItemId(i));
                        return;
                    }
                    if (x.PerformClick() || x is CompoundButton)
                    {
                        return;
                    }
                }
            });
            Device.WaitIdle();
        }

        public void LongTap(string name, int? row = null)
        {
            var v = Find(name, row);
            Device.Run(() =>
            {
                for (var x = v; x != null && !x.PerformLongClick(); x = x.Parent as View)
                {
                }
            });
            Device.WaitIdle();
        }

        /// <summary>Types into a text field; a number into a seek bar preference; a text through an edit text preference's dialog.</summary>
        public void Type(string name, string text)
        {
            var v = Find(name);
            var preference = (v as PreferenceView)?.Preference;
            if (preference is EditTextPreference)
            {
                Tap(name);
                Type("edit", text);
                Dialog("OK");
                return;
            }
            Device.Run(() =>
            {
                if (preference is SeekBarPreference seek)
                {
                    seek.Set(int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : throw new UsageException(name + " takes a number"));
                }
                else
                {
                    ((TextView)v).Text = text;
                }
            });
            Device.WaitIdle();
        }

        /// <summary>Selects an item of the options menu by its title or id name.</summary>
        public void Menu(string item)
        {
            var id = Device.Run(() => Items(Device.CurrentActivity.OptionsMenu).FirstOrDefault(i => Is(i, item))?.ItemId)
                ?? throw new UsageException("No menu item " + item);
            Device.SelectMenuItem(id);
            Device.WaitIdle();
        }

        /// <summary>Selects an item of the navigation drawer by its title or id name.</summary>
        public void Drawer(string item)
        {
            var nav = Device.Run(() => All(Device.CurrentActivity.Window.DecorView).OfType<NavigationView>().FirstOrDefault())
                ?? throw new UsageException("No drawer on screen");
            var id = Device.Run(() => Items((StandIn.Menu)nav.Menu).FirstOrDefault(i => Is(i, item))?.ItemId) ?? throw new UsageException("No drawer item " + item);
            Device.SelectNavigationItem(nav, id);
            Device.WaitIdle();
        }

        /// <summary>Presses a button of the newest dialog by its text, or picks a row of its list by number or text.</summary>
        public void Dialog(string choice)
        {
            Device.Run(() =>
            {
                var dialog = Device.Dialogs.LastOrDefault() ?? throw new UsageException("No dialog on screen");
                var views = Visible(dialog.Window.DecorView).ToList();
                var button = views.OfType<Button>().FirstOrDefault(b => string.Equals(b.Text, choice, StringComparison.OrdinalIgnoreCase));
                if (button != null)
                {
                    button.PerformClick();
                    return;
                }
                var list = views.OfType<AbsListView>().FirstOrDefault() ?? throw new UsageException("No button " + choice + " in the dialog");
                var rows = Enumerable.Range(0, list.ChildCount).ToList();
                var row = int.TryParse(choice, out var n) && n >= 0 && n < rows.Count ? n
                    : rows.Where(i => Texts(list.GetChildAt(i)).Contains(choice)).Select(i => (int?)i).FirstOrDefault() ?? throw new UsageException("No row " + choice + " in the dialog");
                list.PerformItemClick(list.GetChildAt(row), row, row);
            });
            Device.WaitIdle();
        }

        /// <summary>Pulls to refresh the list so named (or the swipe-refresh layout holding it).</summary>
        public void Refresh(string name)
        {
            var v = Find(name);
            while (!(v is SwipeRefreshLayout))
            {
                v = v.Parent as View ?? throw new UsageException(name + " cannot be pulled to refresh");
            }
            Device.PullToRefresh((SwipeRefreshLayout)v);
            Device.WaitIdle();
        }

        /// <summary>Drags a row of the list to another place, through the list's ItemTouchHelper.</summary>
        public void Drag(string name, int from, int to)
        {
            var list = Find<RecyclerView>(name);
            Device.Run(() => (list.TouchHelper ?? throw new UsageException(name + " has no drag and drop")).Drag(from, to));
            Device.WaitIdle();
        }

        /// <summary>Swipes the pager so named to that page, as the user's finger moves it from page to page.</summary>
        public void Swipe(string name, int page)
        {
            var pager = Find<ViewPager>(name);
            Device.Run(() =>
            {
                while (pager.CurrentItem != page && page >= 0 && page < pager.Adapter.Count)
                {
                    pager.CurrentItem += Math.Sign(page - pager.CurrentItem);
                }
            });
            Device.WaitIdle();
        }

        /// <summary>The device's position fix; a map showing the user's location follows it.</summary>
        public void Gps(double latitude, double longitude)
        {
            Geolocation.Current = new Location(latitude, longitude);
            Device.Run(() =>
            {
                foreach (var map in Visible(Device.CurrentActivity.Window.DecorView).OfType<MapView>().Select(m => m.Map).Where(m => m.MyLocationEnabled))
                {
                    map.ChangeLocation(new Android.Locations.Location { Latitude = latitude, Longitude = longitude });
                }
            });
        }

        /// <summary>The network: internet, or none.</summary>
        public void Net(bool internet) => Device.Run(() => Connectivity.Change(internet ? NetworkAccess.Internet : NetworkAccess.None));

        sealed class UsageException : ArgumentException
        {
            internal UsageException(string message) : base(message)
            {
            }
        }

        static IEnumerable<View> Roots()
        {
            foreach (var d in Device.Dialogs.Reverse())
            {
                yield return d.Window.DecorView;
            }
            if (Device.Snackbar != null && Device.Snackbar.View.Context == Device.CurrentActivity)
            {
                yield return Device.Snackbar.View;
            }
            if (Device.CurrentActivity != null)
            {
                yield return Device.CurrentActivity.Window.DecorView;
            }
        }

        static bool IsList(View v) => v is RecyclerView || v is AbsListView;

        static bool Named(View v, string name) => Res.Name(v.Id) == name || v is PreferenceView p && p.Preference.Key == name
            || v is Button b && string.Equals(b.Text, name, StringComparison.OrdinalIgnoreCase)
            || v is Clans.Fab.FloatingActionButton f && string.Equals(f.LabelText, name, StringComparison.OrdinalIgnoreCase);

        static bool IsDrawer(View v) => v.Parent is DrawerLayout && new[] { "start", "end", "left", "right" }.Contains(v.LayoutGravity);

        static IEnumerable<View> All(View v) => new[] { v }.Concat(v is ViewGroup g ? Enumerable.Range(0, g.ChildCount).SelectMany(i => All(g.GetChildAt(i))) : new View[0]);

        // The views the user sees: shown ones, no closed drawer, only the pager's current page.
        static IEnumerable<View> Visible(View v)
        {
            if (v.Visibility != ViewStates.Visible || IsDrawer(v) && !((DrawerLayout)v.Parent).IsDrawerOpen(v))
            {
                return new View[0];
            }
            var children = v is ViewPager p ? new[] { p.Adapter?.PageView(p.CurrentItem) }.Where(c => c != null)
                : v is ViewGroup g ? Enumerable.Range(0, g.ChildCount).Select(g.GetChildAt) : new View[0];
            return new[] { v }.Concat(children.SelectMany(Visible));
        }

        // One line per view the user can read or use; a list shows a line per row.
        static void Show(View v, StringBuilder sb, string indent)
        {
            if (v.Visibility != ViewStates.Visible || IsDrawer(v) && !((DrawerLayout)v.Parent).IsDrawerOpen(v))
            {
                return;
            }
            switch (v)
            {
                case NavigationView nav:
                    sb.AppendLine(indent + "drawer: " + string.Join(" | ", Items((StandIn.Menu)nav.Menu).Where(i => i.Sub == null).Select(i => i.ToString())));
                    return;
                case MapView map:
                    sb.AppendLine(indent + "map " + Res.Name(map.Id) + ": " + string.Join("; ", map.Map.Markers.Select(m => m.ToString()).Concat(map.Map.Polylines.Select(l => l.ToString()))));
                    return;
                case ViewGroup list when IsList(list):
                    sb.AppendLine(indent + Describe(list) + ": " + list.ChildCount + " rows");
                    for (var i = 0; i < list.ChildCount; i++)
                    {
                        var chosen = list is AbsListView l && l.CheckedItemPositions?.Get(i) == true ? " (chosen)" : "";
                        sb.AppendLine(indent + "  [" + i + "] " + string.Join("; ", Visible(list.GetChildAt(i)).Where(Readable).Select(Describe)) + chosen);
                    }
                    return;
                case ViewPager pager:
                    sb.AppendLine(indent + Describe(pager) + ": page " + pager.CurrentItem + " of " + pager.Adapter?.Count + " \"" + pager.Adapter?.GetPageTitleFormatted(pager.CurrentItem) + "\"");
                    break;
                case Toolbar bar:
                    sb.AppendLine(indent + Describe(bar) + (bar.Background != null ? " bar " + bar.Background : ""));
                    break;
                default:
                    if (Readable(v))
                    {
                        sb.AppendLine(indent + Describe(v));
                    }
                    break;
            }
            var texts = new List<string>();
            foreach (var c in v is ViewPager p ? new[] { p.Adapter?.PageView(p.CurrentItem) }.Where(c => c != null)
                : v is ViewGroup g ? Enumerable.Range(0, g.ChildCount).Select(g.GetChildAt) : new View[0])
            {
                if (c.GetType() == typeof(TextView) && c.Id == 0 && c.Visibility == ViewStates.Visible)
                {
                    texts.Add("\"" + Flat(((TextView)c).Text) + "\"");
                    continue;
                }
                Texts(texts, sb, indent);
                Show(c, sb, indent);
            }
            Texts(texts, sb, indent);
        }

        // Plain texts side by side (a grid of days, a header) on one line.
        static void Texts(List<string> texts, StringBuilder sb, string indent)
        {
            if (texts.Any(t => t != "\"\""))
            {
                sb.AppendLine(indent + "TextView " + string.Join(" ", texts));
            }
            texts.Clear();
        }

        static bool Readable(View v) => !(v is ViewGroup) && (v.Id != 0 || v is TextView t && t.Text.Length > 0 || v is PreferenceView || v is Clans.Fab.FloatingActionButton);

        static string Describe(View v) => Flat(v.ToString()) + (v is EditText e && e.Text.Length == 0 && e.Hint != null ? " hint \"" + Flat(e.Hint) + "\"" : "")
            + (v.Enabled ? "" : " (disabled)");

        static string Flat(string text) => text?.Replace("\r", "").Replace("\n", "\\n");

        static IEnumerable<string> Texts(View v) => Visible(v).OfType<TextView>().Select(t => t.Text);

        static IEnumerable<StandIn.MenuItem> Items(StandIn.Menu menu) => Enumerable.Range(0, menu.Size()).Select(i => (StandIn.MenuItem)menu.GetItem(i))
            .SelectMany(i => new[] { i }.Concat(i.Sub != null ? Items(i.Sub) : new StandIn.MenuItem[0]));

        static bool Is(StandIn.MenuItem item, string name) => string.Equals(item.Title, name, StringComparison.OrdinalIgnoreCase) || Res.Name(item.ItemId) == name
            || item.ItemId.ToString(CultureInfo.InvariantCulture) == name;
    }
}
