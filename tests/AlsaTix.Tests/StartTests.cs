/*
 * Tests that start, log in and navigate the app through a Session taken from the AppFixture shared
 * by the "App" collection. They read the running Root activity and its fragments through Device.
 * The tests cover the splash, the login screen and a kept login, the truck choice, the drawer
 * screens, the exit dialog and the toolbar's colour without network. Tests that change Settings or
 * the network put them back in finally blocks, because the fixture and its session carry over to
 * later tests in the collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlsaTix.Activities;
using AlsaTix.Fragments;
using AlsaTix.Fragments.Preferences;
using AlsaTix.Library;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Host;
using StandIn;
using Xunit;
using Calendar = AlsaTix.Fragments.Appointments.Calendar;
using Settings = AlsaTix.Library.Settings;

namespace AlsaTix.Tests
{
    /// <summary>Start-up, login and navigation, through Root as the host starts it.</summary>
    [Collection("App")]
    public class StartTests
    {
        /// <summary>
        /// Comes from the shared fixture, so screens, settings and network state it drives can
        /// outlast a single test.
        /// </summary>
        readonly Session session;

        public StartTests(AppFixture fixture)
        {
            session = fixture.Session;
        }

        /// <summary>
        /// Casts the device's current activity, so any read through it assumes Root is in front.
        /// </summary>
        static Root Root => (Root)Device.CurrentActivity;

        /// <summary>
        /// Null when Root reports no current fragment.
        /// </summary>
        static Type Current => Device.Run(() => Root.mCurrentFragment?.GetType());

        /// <summary>
        /// A fragment of type T, or a subclass of it, counts only once its view exists, so one that
        /// is attached but not yet drawn reads as not shown.
        /// </summary>
        static bool Shows<T>() => Device.Run(() => Root.SupportFragmentManager.Fragments.Any(f => f is T && f.View != null));

        /// <summary>
        /// Common starting point for tests that need the logged-in screens; it fails at once if
        /// login does not land on Calendar.
        /// </summary>
        void ToCalendar()
        {
            AppFixture.LogIn(session);
            Assert.IsType<Calendar>(Device.Run(() => Root.mCurrentFragment));
        }

        [Fact]
        public void TheLauncherShowsTheSplashWithTheVersionOnTheShell()
        {
            // Clearing the kept login makes this launch a fresh start, because a kept login opens
            // the Dashboard instead.
            Settings.IsLoged = false;
            session.Launch();

            Assert.StartsWith("== Root (screen kept on) ==", session.Screen());
            Assert.True(Shows<Splash>());
            Assert.Equal("1.0 - 1", session.Find<TextView>("version").Text);
            // The splash hides the toolbar and leaves it without a plain colour background, unlike
            // the red no-network bar.
            Assert.Equal(ViewStates.Invisible, Root.mToolbar.Visibility);
            Assert.IsNotType<ColorDrawable>(Root.mToolbar.Background);
        }

        [Fact]
        public void TheSplashGoesToLoginAfterThreeSeconds()
        {
            var start = DateTime.UtcNow;
            AppFixture.ToLogin(session);

            // The clock starts before ToLogin, so at least three seconds must pass before login
            // appears, which is the splash's delay.
            Assert.True(DateTime.UtcNow - start >= TimeSpan.FromSeconds(3));
            // Zero-based indexes: this is the third submenu item of the third drawer entry, and
            // its title is the Greek for "Logout".
            Assert.Equal("Αποσύνδεση", Device.Run(() => Root.mLeftDrawer.Menu.GetItem(2).SubMenu.GetItem(2).ToString()));
        }

        [Fact]
        public void TheSplashLeftForAnotherAppAndBackGoesOnOnceToLogin()
        {
            Settings.IsLoged = false;
            session.Launch();

            // Opening a callback URL puts another app in front while the splash is counting, and
            // back returns to the app.
            session.Execute("open mycallbackscheme://result?status=fail&message=Declined");
            session.Execute("wait 1");
            session.Execute("back");
            Assert.True(Device.WaitFor(Shows<login>, 10000));
            // Past the three seconds of a run started by the return.
            session.Execute("wait 2");

            // After the extra wait login is still there, so a second splash run did not start over
            // on top of it.
            Assert.True(Shows<login>());
        }

        [Fact]
        public void LoginOpensTheCalendarWithTheToolbarAndDrawerBack()
        {
            ToCalendar();

            Assert.True(Shows<Calendar>());
            Assert.Equal(ViewStates.Visible, Root.mToolbar.Visibility);
            // Up opens the drawer, and the screen dump lists its items in Greek, Dashboard then
            // Route.
            session.Execute("up");
            Assert.Contains("drawer: Πίνακας ελέγχου | Δρομολόγιο", session.Screen());
        }

        [Fact]
        public void TheCalendarShowsOneWeekDayHeaderAfterAnotherAppWasInFront()
        {
            ToCalendar();

            // Another app comes in front and then leaves, so the calendar is built again on
            // return.
            session.Execute("open mycallbackscheme://result?status=fail&message=Declined");
            session.Execute("back");

            // Seven children means one header of weekday names, not two stacked after the return.
            Assert.Equal(7, Device.Run(() => session.Find<GridLayout>("DayNames").ChildCount));
        }

        [Fact]
        public void TheLoginIsKeptSoTheNextStartOpensTheDashboard()
        {
            AppFixture.LogIn(session);

            // The login from the line above is kept across the relaunch.
            session.Launch();

            Assert.True(Device.WaitFor(Shows<Dashboard>, 10000));
            Assert.False(Shows<login>());
        }

        [Fact]
        public void WithTheTruckChoiceOnTheNextStartAsksForTheTruckAndThenOpensTheCalendar()
        {
            AppFixture.LogIn(session);
            session.Drawer("left_drawer_settings");
            session.Tap("button_document_setting_route");
            // Turns on the truck choice from the settings. The finally block clears it and
            // restores the network so later tests start plain.
            session.Tap("ChooseTruck");
            try
            {
                session.Launch();
                Assert.True(Device.WaitFor(Shows<Table>, 10000));
                session.Refresh("recyclerView");

                // Picks the row at index 1 of the refreshed truck list.
                session.Tap("recyclerView", 1);

                // Single throws unless exactly one stored truck has an OID whose string equals
                // Settings.Truck, so the tap must have saved the picked truck.
                var truck = Helper.dbHelper.db.Table<AlsaTix.Data.Tables.Truck>().ToList().Single(t => t.OID.ToString() == Settings.Truck);
                Assert.NotEqual(Guid.Empty, truck.OID);
                Assert.True(Shows<Calendar>());
                Assert.Contains("drawer: Πίνακας ελέγχου", session.Execute("up"));
                session.Drawer("left_drawer_apps");
                Assert.Equal(typeof(Apps), Current);
                session.Net(false);
                // The bar is only set up after the pick, so going offline later still has to reach
                // it.
                Assert.Equal(Color.Red.ToArgb(), ((ColorDrawable)Root.mToolbar.Background).Color.ToArgb());
            }
            finally
            {
                session.Net(true);
                Settings.ChooseTruck = false;
            }
        }

        /// <summary>The bar is set up only when a truck is picked, and then takes the network's colour.</summary>
        [Fact]
        public void ANetworkChangeWhileTheTrucksAreListedShowsOnTheBarOfTheTruckPicked()
        {
            AppFixture.LogIn(session);
            Settings.ChooseTruck = true;
            try
            {
                session.Launch();
                Assert.True(Device.WaitFor(Shows<Table>, 10000));
                session.Refresh("recyclerView");

                // The network drops while the list is showing, before any truck is picked.
                session.Net(false);
                session.Tap("recyclerView", 1);

                Assert.True(Shows<Calendar>());
                Assert.Equal(Color.Red.ToArgb(), ((ColorDrawable)Root.mToolbar.Background).Color.ToArgb());
            }
            finally
            {
                session.Net(true);
                Settings.ChooseTruck = false;
            }
        }

        [Fact]
        public void TheVersionHistoryShowsTheVersionFile()
        {
            ToCalendar();
            session.Drawer("left_drawer_version");

            // The expected text comes from Assets/version.txt beside the assembly that holds Root.
            var file = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(Root).Assembly.Location), "Assets", "version.txt");
            Assert.Equal(File.ReadAllText(file), session.Find<TextView>("versionText").Text);
        }

        [Fact]
        public void EveryDrawerItemOpensItsScreenAndUpGoesToTheParent()
        {
            ToCalendar();
            // Maps each drawer item id to the fragment type it must open.
            var screens = new Dictionary<string, Type>
            {
                ["left_drawer_home"] = typeof(Dashboard), ["left_drawer_apps"] = typeof(Apps), ["left_drawer_rolls"] = typeof(Carpets),
                ["left_drawer_Viva"] = typeof(Fragments.Viva), ["left_drawer_version"] = typeof(VersionHistory), ["left_drawer_settings"] = typeof(Fragments.Preferences.Settings),
            };
            foreach (var item in screens)
            {
                session.Drawer(item.Key);
                Assert.Equal(item.Value, Current);
                // The key is the failure message, so a failing run names the drawer item.
                Assert.True(Device.Run(() => Root.SupportFragmentManager.Fragments.Any(f => f.GetType() == item.Value && f.View != null)), item.Key);
            }

            session.Tap("button_document_setting_key_general");
            Assert.Equal(typeof(GeneralOptions), Current);
            session.Execute("up");
            Assert.Equal(typeof(Fragments.Preferences.Settings), Current);
            session.Tap("button_document_setting_key_database");
            session.Tap("GetAll");
            Assert.Equal(typeof(dbTables), Current);
            // From dbTables, up goes to dbTools first and only then to Settings, so up walks back
            // one level at a time.
            session.Execute("up");
            Assert.Equal(typeof(dbTools), Current);
            session.Execute("up");
            Assert.Equal(typeof(Fragments.Preferences.Settings), Current);
        }

        [Fact]
        public void BackAsksAndOnlyOkExits()
        {
            AppFixture.ToLogin(session);

            session.Execute("back");
            // The Greek text asks "Do you want to terminate the application".
            Assert.Contains("Θέλετε να τερματίσετε την εφαρμογή", session.Screen());
            // Cancel closes the dialog, and Root stays in front.
            session.Dialog("Ακυρο");
            Assert.IsType<Root>(Device.CurrentActivity);

            session.Execute("back");
            session.Dialog("Εντάξει");
            // OK exits, leaving no current activity.
            Assert.Null(Device.CurrentActivity);
        }

        [Fact]
        public void TheBarTurnsRedWithoutNetwork()
        {
            ToCalendar();
            try
            {
                session.Net(false);
                Assert.Equal(Color.Red.ToArgb(), ((ColorDrawable)Root.mToolbar.Background).Color.ToArgb());
            }
            finally
            {
                session.Net(true);
            }
            // With the network back, the toolbar loses its plain red colour again.
            Assert.IsNotType<ColorDrawable>(Root.mToolbar.Background);
        }
    }
}
