/*
 * Drives the dashboard, the route's tabs, syncing and the route menu's printed reports through the
 * shared test session on one truck. The constructor stores that truck in the settings, downloads
 * some reference data once per run and clears stored appointments, so each test starts with an
 * empty route. Most tests then call ToRoute, which logs in if needed, opens the route and pulls
 * the truck's appointments from the server. Tests change appointments through Change or direct
 * inserts, then read rows, the snackbar, the screen text or printed paper. Dispose restores the
 * network and the settings the tests change.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using AlsaTix.Activities;
using AlsaTix.Fragments;
using AlsaTix.Library;
using AlsaTix.Library.Printing;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Host;
using StandIn;
using Xunit;
using OnComplete = AlsaTix.Library.Data.Helper.OnComplete;
using Tables = AlsaTix.Data.Tables;

namespace AlsaTix.Tests
{
    /// <summary>
    /// The dashboard, the route and its appointments and the Route menu's reports, through Root as
    /// the host starts it, on truck 1 of the server replacement's seed.
    /// </summary>
    [Collection("App")]
    public class RouteJobsTests : IDisposable
    {
        static readonly Guid Truck = Guid.Parse("13000000-0000-4000-8000-000000000001");
        /// <summary>
        /// Two of the truck's appointments that a sync of today brings in; tests edit them and then
        /// look for their customers in the rows.
        /// </summary>
        static readonly Guid First = Guid.Parse("22000000-0000-4000-8000-000000000001"), Second = Guid.Parse("22000000-0000-4000-8000-000000000002");
        /// <summary>
        /// Static because xUnit makes a new instance for every test, so the reference download runs
        /// only once per run.
        /// </summary>
        static bool downloaded;
        readonly Session session;
        /// <summary>
        /// The fixture's server port, kept so the offline test can switch back to the working
        /// server.
        /// </summary>
        readonly int port;
        readonly string truck = Settings.Truck;
        readonly bool cleanBefore = Settings.CleanBefore;
        readonly int dbCleaning = Settings.dbCleaning;

        public RouteJobsTests(AppFixture fixture)
        {
            session = fixture.Session;
            port = fixture.Port;
            Settings.Truck = Truck.ToString();
            if (!downloaded)
            {
                // Downloads the reference data of the listed completion events; categories are
                // needed by Items and trucks by the extra-appointment test.
                AppFixture.Download(OnComplete.Deliveries_FloorsCompleted, OnComplete.Deliveries_RegionsCompleted, OnComplete.Deliveries_ServicesCompleted,
                    OnComplete.Deliveries_CategoriesCompleted, OnComplete.Deliveries_TrucksCompleted);
                downloaded = true;
            }
            // Clears stored appointments every time, so a route only has what this test syncs or
            // inserts.
            Helper.dbHelper.CleanApps();
        }

        public void Dispose()
        {
            // Turns the network back on in case the test switched it off.
            session.Net(true);
            Settings.Truck = truck;
            Settings.AllowedApps = 0;
            Settings.ShowPrinted = false;
            Settings.CleanBefore = cleanBefore;
            Settings.dbCleaning = dbCleaning;
        }

        static SQLite.SQLiteConnection Db => Helper.dbHelper.db;

        static Root Root => (Root)Device.CurrentActivity;

        /// <summary>
        /// Null while Root has no current fragment.
        /// </summary>
        static Type Current => Device.Run(() => Root.mCurrentFragment?.GetType());

        static string Snack => Device.Run(() => Device.Snackbar?.ToString());

        /// <summary>
        /// The route's first tab of the app started from its icon and logged in (kept from an earlier test when it is
        /// past the login with nothing over it); synchronised unless asked not to.
        /// </summary>
        void ToRoute(bool sync = true)
        {
            // Logs in again unless Root already shows a fragment past the splash and login with no
            // dialog open.
            if (!Device.Run(() => Device.CurrentActivity is Root r && r.mCurrentFragment != null && !(r.mCurrentFragment is Splash || r.mCurrentFragment is login) && Device.Dialogs.Count == 0))
            {
                AppFixture.LogIn(session);
            }
            session.Drawer("left_drawer_apps");
            if (sync)
            {
                session.Refresh("my_recycler_view");
            }
        }

        /// <summary>
        /// One text per child the route list has laid out, read from the given view of each row.
        /// </summary>
        string[] Rows(string view = "txtFullName") => Enumerable.Range(0, Device.Run(() => session.Find<RecyclerView>("my_recycler_view").ChildCount))
            .Select(i => Device.Run(() => session.Find<TextView>(view, i).Text)).ToArray();

        static Tables.Appointment App(Guid oid) => Db.Find<Tables.Appointment>(oid);

        /// <summary>
        /// Reads the stored appointment, applies the change and writes it back.
        /// </summary>
        static void Change(Guid oid, Action<Tables.Appointment> change)
        {
            var app = App(oid);
            change(app);
            Db.Update(app);
        }

        /// <summary>The paper printed after the menu item is picked.</summary>
        string[] Print(string item)
        {
            // The printer service binds on the UI thread after Sunmi is first used, as on the device.
            AppFixture.Call(() => Sunmi.getInstance());
            int before = session.Printer.Paper.Count;
            session.Menu(item);
            // Waits for idle and returns only the lines printed since the count.
            Assert.True(Device.WaitIdle());
            return session.Printer.Paper.Skip(before).Select(l => l.TrimEnd()).ToArray();
        }

        /// <summary>Two items on the first stop: one to return with repairs, one kept.</summary>
        static void Items()
        {
            // The category with the lowest Sort, passing over the row keyed Guid.Empty.
            var category = Db.Table<Tables.Categorie>().Where(c => c.OID != Guid.Empty).OrderBy(c => c.Sort).First();
            Db.InsertAll(new[]
            {
                new Tables.Incoming { Appointment = First, Carpet = 202600100123, Category = category.OID, Keeping = 0, Repairs = "ΡΑΦΗ" },
                new Tables.Incoming { Appointment = First, Carpet = 202600100124, Category = category.OID, Keeping = 1 },
            });
        }

        [Fact]
        public void TheDashboardCountsTodaysRoutePinsEachCustomerAndTotalOpensTheRoute()
        {
            ToRoute();
            // Marking First printed before the dashboard opens is what moves one count to
            // completed and one to receipts in the expected counters.
            Change(First, a => a.Printed = true);
            session.Drawer("left_drawer_home");

            var counters = new[] { "totalCalls", "completeCalls", "pendingCalls", "Receipts", "Deliveries" }.Select(c => session.Find<TextView>(c).Text);
            Assert.Equal(new[] { "3", "1", "2", "1", "2" }, counters);
            // The map is read from its single summary line: one marker per customer and a line
            // through the three stops.
            var map = session.Screen().Split('\n').Single(l => l.StartsWith("map view_map:"));
            Assert.Equal(3, Regex.Matches(map, "marker ").Count);
            Assert.Contains("marker ΠΑΠΑΔΟΠΟΥΛΟΣ lat/lng: (37,9891,23,7405)", map);
            Assert.Contains("line of 3 points", map);

            session.Tap("totalCalls");
            Assert.Equal(typeof(Apps), Current);
        }

        [Fact]
        public void WithTheLocationRefusedTheDashboardStillPinsEachCustomer()
        {
            ToRoute();
            // Denies both location permissions for this test only; the finally block clears the
            // set so later tests get location again.
            Device.Denied.UnionWith(new[] { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation });
            try
            {
                session.Drawer("left_drawer_home");

                var screen = session.Screen();
                Assert.DoesNotContain("-- dialog --", screen);
                Assert.Equal(3, Regex.Matches(screen.Split('\n').Single(l => l.StartsWith("map view_map:")), "marker ").Count);
            }
            finally
            {
                Device.Denied.Clear();
            }
        }

        [Fact]
        public void TheRouteShowsEachDaysStopsOfTheTruckInThreeTabs()
        {
            ToRoute();

            Assert.Equal(new[] { "ΠΑΠΑΔΟΠΟΥΛΟΣ ΓΕΩΡΓΙΟΣ", "ΙΩΑΝΝΟΥ ΜΑΡΙΑ", "ΒΑΣΙΛΕΙΟΥ ΚΑΤΕΡΙΝΑ" }, Rows());
            Assert.Equal(new[] { "ΛΕΩΦ. ΑΛΕΞΑΝΔΡΑΣ 45, ΑΜΠΕΛΟΚΗΠΟΙ", "ΑΜΠΕΛΟΚΗΠΟΙ", "09:00", "09:30", "0", "15000000-0000-4000-8000-000000000001" },
                new[] { "txtAddress", "txtRegion", "txtStartHour", "txtFinishHour", "txtNumber", "txtSerie" }.Select(v => session.Find<TextView>(v, 0).Text));
            // The first stop's delivery button is disabled and the second stop's is enabled.
            Assert.False(session.Find("btnDelivery", 0).Enabled);
            Assert.True(session.Find("btnDelivery", 1).Enabled);

            session.Swipe("pager", 1);
            Assert.Contains("page 1 of 3 \"Αύριο\"", session.Screen());
            // Each tab syncs on its own, so the second tab needs its own refresh before its rows
            // appear.
            session.Refresh("my_recycler_view");
            Assert.Equal(new[] { "ΓΕΩΡΓΙΟΥ ΝΙΚΟΛΑΟΣ", "ΔΗΜΗΤΡΙΟΥ ΑΝΔΡΕΑΣ", "ΠΑΠΑΔΟΠΟΥΛΟΣ ΓΕΩΡΓΙΟΣ" }, Rows());
            Assert.Equal(new[] { "ΚΟΛΟΚΟΤΡΩΝΗ 8, ΚΗΦΙΣΙΑ", "ΑΓΙΑΣ ΖΩΝΗΣ 40, ΚΥΨΕΛΗ", "ΒΑΣ. ΣΟΦΙΑΣ 98, ΑΜΠΕΛΟΚΗΠΟΙ" }, Rows("txtAddress"));
            session.Swipe("pager", 2);
            Assert.Contains("page 2 of 3 \"Μεθαύριο\"", session.Screen());
            Assert.Empty(Rows());
        }

        [Fact]
        public void AllowedAppsShowsAllOrOnlyReceiptsOrOnlyDeliveriesOfThisTruck()
        {
            ToRoute();
            // A copy of Second on another truck, which must not appear under any filter.
            var other = App(Second);
            other.OID = Guid.NewGuid();
            other.Truck = Guid.Parse("13000000-0000-4000-8000-000000000002");
            Db.Insert(other);

            // Each AllowedApps value reopens the route so the filter is applied; 0 should show
            // all, 1 only receipts and 2 only deliveries.
            var shown = new[] { 0, 1, 2 }.Select(allowed =>
            {
                Settings.AllowedApps = allowed;
                session.Drawer("left_drawer_apps");
                return Rows();
            }).ToList();

            Assert.Equal(new[] { "ΠΑΠΑΔΟΠΟΥΛΟΣ ΓΕΩΡΓΙΟΣ", "ΙΩΑΝΝΟΥ ΜΑΡΙΑ", "ΒΑΣΙΛΕΙΟΥ ΚΑΤΕΡΙΝΑ" }, shown[0]);
            Assert.Equal(new[] { "ΠΑΠΑΔΟΠΟΥΛΟΣ ΓΕΩΡΓΙΟΣ" }, shown[1]);
            Assert.Equal(new[] { "ΙΩΑΝΝΟΥ ΜΑΡΙΑ", "ΒΑΣΙΛΕΙΟΥ ΚΑΤΕΡΙΝΑ" }, shown[2]);
        }

        [Fact]
        public void PullToRefreshStoresTheTrucksRouteWithItsCustomersAndSaysWhatWasAdded()
        {
            ToRoute(sync: false);
            Assert.Empty(Rows());
            // Deleting the truck's rolls and moving LastDay back makes this pull fetch the rolls
            // again and move LastDay forward.
            Db.Table<Tables.Roll>().Delete(r => r.Truck == Truck);
            Settings.LastDay = new DateTime(2001, 1, 1);

            session.Refresh("my_recycler_view");

            Assert.Equal("Φόρτωση ραντεβού\nΠροστέθηκαν 3 εγγραφές", Snack);
            Assert.NotEmpty(Db.Table<Tables.Roll>().Where(r => r.Truck == Truck).ToList());
            Assert.NotEqual(new DateTime(2001, 1, 1), Settings.LastDay);
            var apps = Db.Table<Tables.Appointment>().Where(a => a.DoDate == DateTime.Today).ToList();
            Assert.Equal(3, apps.Count);
            Assert.All(apps, a => Assert.Equal((Truck, 0), (a.Truck, a.Status)));
            Assert.Equal("ΙΩΑΝΝΟΥ", Db.Find<Tables.Customer>(apps.Single(a => a.OID == Second).Customer).LastName);
            Assert.Equal(3, Rows().Length);

            // A second pull finds nothing new and must not add duplicate appointments.
            session.Refresh("my_recycler_view");
            Assert.Equal("Φόρτωση ραντεβού\nΔεν βρέθηκαν νέες εγγραφές", Snack);
            Assert.Equal(3, Db.Table<Tables.Appointment>().Count(a => a.DoDate == DateTime.Today));
        }

        [Fact]
        public void ASyncKeepsAPrintedAppointmentAndTheLocalStatusOfTheOthers()
        {
            ToRoute();
            // Local edits before a sync: the printed appointment must keep its description, while
            // the other takes the server's description but keeps its local Delayed status.
            Change(First, a => { a.Printed = true; a.Description = "ΤΟΠΙΚΗ"; });
            Change(Second, a => { a.Status = (int)AppStatus.Delayed; a.Description = "ΤΟΠΙΚΗ"; });

            session.Refresh("my_recycler_view");

            Assert.Equal("ΤΟΠΙΚΗ", App(First).Description);
            Assert.Equal(("ΠΑΡΑΔΟΣΗ", (int)AppStatus.Delayed), (App(Second).Description, App(Second).Status));
        }

        [Fact]
        public void AnAppointmentTheServerCanceledIsStoredCanceledAndCancelsTheOneStoredBefore()
        {
            var canceled = Guid.Parse("22000000-0000-4000-8000-000000000016");
            // Switches to another truck, whose day-after-tomorrow tab holds an appointment the
            // server has canceled; Dispose puts the truck back.
            Settings.Truck = "13000000-0000-4000-8000-000000000002";
            ToRoute(sync: false);
            session.Swipe("pager", 2);

            session.Refresh("my_recycler_view");
            Assert.Equal((int)AppStatus.Canceled, App(canceled).Status);
            Assert.Equal(new[] { "ΜΙΧΑΗΛΙΔΗΣ ΠΕΤΡΟΣ", "ΞΕΝΟΔΟΧΕΙΟ ΑΚΤΗ Α.Ε. " }, Rows());

            // Making it active locally does not survive the next sync, which cancels it again.
            Change(canceled, a => a.Status = (int)AppStatus.Active);
            session.Refresh("my_recycler_view");
            Assert.Equal((int)AppStatus.Canceled, App(canceled).Status);
        }

        [Fact]
        public void ANewAppointmentTakesTheNumberOfItsPrintLogAndIsLocked()
        {
            var printed = DateTime.Today.AddHours(8);
            // A print log for First dated 08:00 today is inserted before the sync. The sync copies
            // its number and time onto the appointment and locks it, so the log can be removed in
            // the finally block without changing the assertions.
            var log = new Tables.PrintLog { OID = Guid.NewGuid(), AID = First, DID = Guid.Parse("26000000-0000-4000-8000-000000000001"), Num = 77, Time = printed };
            Db.Insert(log);
            try
            {
                ToRoute();
            }
            finally
            {
                Db.Delete(log);
            }

            Assert.Equal((77, printed, true), (App(First).Number, App(First).PrintDate, App(First).Locked));
            Assert.False(App(Second).Locked);
            Assert.Equal(new[] { "77", "0", "0" }, Rows("txtNumber"));
        }

        [Fact]
        public void APullAsksToCleanPreviousDaysAndNoKeepsThem()
        {
            // An appointment from yesterday, with daily cleaning before each pull turned on, so
            // the pull asks whether to clean.
            var old = new Tables.Appointment { OID = Guid.NewGuid(), DoDate = DateTime.Today.AddDays(-1), Truck = Truck };
            Db.Insert(old);
            Settings.CleanBefore = true;
            Settings.dbCleaning = (int)Library.dbCleaning.Dayly;
            ToRoute(sync: false);

            // The pull is triggered directly so the test can wait up to 10000 ms for the question
            // dialog.
            Device.PullToRefresh(session.Find<AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout>("refresher"));
            Assert.True(Device.WaitFor(() => Device.Dialogs.Count > 0, 10000));
            Assert.Contains("Θέλετε να διαγραφούν τα δεδομένα των προηγούμενων ημερών ?", session.Screen());
            session.Dialog("No");

            Assert.NotNull(App(old.OID));
            Assert.Equal(3, Rows().Length);
        }

        [Fact]
        public void WithoutConnectionOrServerThePullSaysSoAndStoresNothing()
        {
            ToRoute(sync: false);
            // With the network off the pull only shows a snackbar.
            session.Net(false);
            session.Refresh("my_recycler_view");
            Assert.Equal("Δεν υπάρχει σύνδεση", Snack);

            session.Net(true);
            // A free port with no server behind it makes the pull fail with a dialog. The finally
            // block restores the real port and closes that dialog.
            AppFixture.UseServer(AppFixture.FreePort());
            try
            {
                session.Refresh("my_recycler_view");
                Assert.Contains("TextView \"Ελεγχος υποδομής\"", session.Screen());
            }
            finally
            {
                AppFixture.UseServer(port);
                session.Dialog("Εντάξει");
            }
            // Neither failed pull may store an appointment for today.
            Assert.Equal(0, Db.Table<Tables.Appointment>().Count(a => a.DoDate == DateTime.Today));
        }

        [Fact]
        public void ShowPrintedShowsAndHidesCompletedAndCanceledAppointmentsAndTheDelayedComeLast()
        {
            ToRoute();
            // Completed and canceled appointments are hidden by default and the delayed one moves
            // to the end, which gives the two names in open.
            Change(First, a => a.Status = (int)AppStatus.Delayed);
            Change(Second, a => a.Status = (int)AppStatus.Completed);
            var canceled = App(Second);
            canceled.OID = Guid.NewGuid();
            canceled.Status = (int)AppStatus.Canceled;
            Db.Insert(canceled);
            session.Drawer("left_drawer_apps");
            var open = new[] { "ΒΑΣΙΛΕΙΟΥ ΚΑΤΕΡΙΝΑ", "ΠΑΠΑΔΟΠΟΥΛΟΣ ΓΕΩΡΓΙΟΣ" };
            Assert.Equal(open, Rows());

            session.Menu("Εμφάνιση εκτυπωμένων");
            Assert.True(Settings.ShowPrinted);
            // With printed appointments shown, all four rows appear: the three synced ones and the
            // canceled copy.
            Assert.Equal(4, Rows().Length);
            session.Menu("Εμφάνιση εκτυπωμένων");
            Assert.False(Settings.ShowPrinted);
            Assert.Equal(open, Rows());
        }

        [Fact]
        public void TheBadgesSheetChangesTheStatusInTheLocalDatabase()
        {
            ToRoute();
            // The status icon of row 1 opens a sheet with the appointment's current status
            // selected.
            session.Tap("SortImage", 1);
            Assert.Contains("RadioButton \"Ενεργό\" [x]", session.Screen());

            session.Tap("Καθυστέρηση");

            Assert.Equal((int)AppStatus.Delayed, App(Second).Status);
            Assert.Empty(Device.Dialogs);
        }

        [Fact]
        public void DraggingARowMovesTheStop()
        {
            ToRoute();
            session.Drag("my_recycler_view", 0, 2);
            Assert.Equal(new[] { "ΙΩΑΝΝΟΥ ΜΑΡΙΑ", "ΒΑΣΙΛΕΙΟΥ ΚΑΤΕΡΙΝΑ", "ΠΑΠΑΔΟΠΟΥΛΟΣ ΓΕΩΡΓΙΟΣ" }, Rows());
        }

        [Fact]
        public void NavigateOpensTheMapsAppAtTheStopOrSaysThereIsNoAddress()
        {
            ToRoute();
            // Tapping row 1's navigate button opens the maps app with the stop's coordinates.
            Assert.Contains("outside: map 37,9998,23,7376", session.Execute("tap btnNavigate45 1"));

            var customer = Db.Find<Tables.Customer>(App(First).Customer);
            // Coordinates of "0" count as no address: there is no outside call and a snackbar is
            // shown.
            customer.Lat = customer.Lon = "0";
            Db.Update(customer);
            session.Drawer("left_drawer_apps");
            Assert.DoesNotContain("outside:", session.Execute("tap btnNavigate45 0"));
            Assert.Equal("Πλοήγηση\nΔεν βρέθηκε έγκυρη διεύθυνση", Snack);

            // Empty or missing coordinates are no address either.
            customer.Lat = "";
            customer.Lon = null;
            Db.Update(customer);
            session.Drawer("left_drawer_apps");
            var screen = session.Execute("tap btnNavigate45 0");
            Assert.DoesNotContain("CRASH", screen);
            Assert.DoesNotContain("outside:", screen);
        }

        [Fact]
        public void TheFloatingButtonAddsAnExtraAppointmentForThePickedCustomerOnThatDay()
        {
            ToRoute();
            // On the tomorrow tab, which this test never synced, the only row afterwards is the
            // extra appointment.
            session.Swipe("pager", 1);
            session.Tap("appsFab");
            Assert.IsType<Customers>(Device.CurrentActivity);
            var name = session.Find<TextView>("FullName", 0).Text;

            session.Tap("reyclerViewCustomers", 0);

            Assert.IsType<Root>(Device.CurrentActivity);
            // Only one appointment has Additional set, the one just added. It takes tomorrow's
            // date and the truck's series and receipt type, and gets its own receipt id.
            var extra = Db.Table<Tables.Appointment>().Single(a => a.Additional);
            var truck = Db.Find<Tables.Truck>(Truck);
            Assert.Equal((DateTime.Today.AddDays(1), Truck, truck.Serie, truck.ReceiptType), (extra.DoDate, extra.Truck, extra.Serie, extra.Type));
            Assert.NotEqual(Guid.Empty, extra.Receipt);
            Assert.Equal(new[] { name }, Rows());
        }

        [Fact]
        public void ARowsPhoneListCallsTheChosenNumber()
        {
            ToRoute();
            // Opens the first row's phone list, with the home number first and the mobile second.
            session.Tap("btnShowMore", 0);
            Assert.Equal(new[] { "Τηλέφωνο οικίας", "Κινητό τηλέφωνο" }, new[] { 0, 1 }.Select(i => session.Find<TextView>("txtCaption", i).Text));

            Assert.Contains("outside: dial 6944000001", session.Execute("tap lv_items 1"));
        }

        [Fact]
        public void TheDailyRouteReportPrintsEveryStopOfTodayWithItsMarks()
        {
            ToRoute();
            Items();
            // Marks on First that the report prints at the end of its line; the copy of Second
            // dated tomorrow must not be printed.
            Change(First, a => { a.Keeping = true; a.Additional = true; });
            var tomorrow = App(Second);
            tomorrow.OID = Guid.NewGuid();
            tomorrow.DoDate = DateTime.Today.AddDays(1);
            Db.Insert(tomorrow);
            var page = Print("Εκτύπωση");
            Assert.Contains("ΗΜΕΡΗΣΙΑ ΚΑΤΑΣΤΑΣΗ", page);
            Assert.Contains("ΙΚΥ-1234", page);
            // The expected lines: First's, with two items and its marks; two lines for the other
            // stops; and one line of totals.
            Assert.Single(page, l => l.StartsWith("00000   2 ") && l.EndsWith(" ΠΛ * * +"));
            Assert.Equal(2, page.Count(l => l.StartsWith("00000   0 ") && l.EndsWith(" ΠΛ")));
            Assert.Single(page, l => l.StartsWith("    3   2 "));
            // The signature line sits six lines from the bottom of the page.
            Assert.Equal("ΥΠΟΓΡΑΦΗ", page[page.Length - 6]);
        }

        [Fact]
        public void TheItemsReportPrintsEachStopsCustomerAndItems()
        {
            ToRoute();
            Items();
            var page = Print("Εκτύπωση ειδών");
            Assert.Contains("ΚΑΤΑΣΤΑΣΗ ΕΙΔΩΝ", page);
            Assert.Contains("ΠΑΠΑΔΟΠΟΥΛΟΣ ΓΕΩΡΓΙΟΣ", page);
            // Each item line starts with the last five digits of its code; the repaired item is
            // marked and the kept item carries a different mark.
            Assert.Single(page, l => l.StartsWith("00123 ") && l.EndsWith(" Ε  *"));
            Assert.Single(page, l => l.StartsWith("00124 ") && l.Contains(" Φ"));
        }

        [Fact]
        public void TheReturnsReportPrintsTheItemsNotKept()
        {
            ToRoute();
            Items();
            var page = Print("Εκτύπωση επειγόντων");
            Assert.Contains("ΚΑΤΑΣΤΑΣΗ ΕΠΙΣΤΡΟΦΩΝ", page);
            // Only the item with Keeping 0 is printed; the kept one is left out.
            Assert.Single(page, l => l.StartsWith("00123 "));
            Assert.DoesNotContain(page, l => l.StartsWith("00124 "));
        }

        [Fact]
        public void TheRepairsReportPrintsTheItemsWithRepairs()
        {
            ToRoute();
            Items();
            var page = Print("Εκτύπωση επιδιορθώσεων");
            Assert.Contains("ΚΑΤΑΣΤΑΣΗ ΕΠΙΣΚΕΥΩΝ", page);
            // Only the item with a repair is printed, marked at the end of its line.
            Assert.Single(page, l => l.StartsWith("00123 ") && l.EndsWith("*"));
            Assert.DoesNotContain(page, l => l.StartsWith("00124 "));
        }

        [Fact]
        public void TheDeliveryNotesPrintTodaysStopsWithADeliveryOrSayThereAreNone()
        {
            // Without a sync there are no stops, so the menu only shows a snackbar.
            ToRoute(sync: false);
            session.Menu("Εκτύπωση δελτίων αποστολής");
            Assert.Equal("Εκτύπωση δελτίων\nΔεν βρέθηκαν παραστατικά για εκτύπωση", Snack);
            // A stored truck that is no identifier names no truck either.
            Settings.Truck = "";
            // An empty truck setting gives the same message.
            session.Menu("Εκτύπωση δελτίων αποστολής");
            Assert.Equal("Εκτύπωση δελτίων\nΔεν βρέθηκαν παραστατικά για εκτύπωση", Snack);
            Settings.Truck = Truck.ToString();

            // After the sync the notes include Second's stop and not First's, going by the
            // appointment ids on the paper.
            session.Refresh("my_recycler_view");
            var paper = string.Concat(Print("Εκτύπωση δελτίων αποστολής"));
            Assert.Contains(Second.ToString(), paper);
            Assert.DoesNotContain(First.ToString(), paper);
        }
    }
}
