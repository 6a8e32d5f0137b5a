using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AlsaTix.Activities;
using AlsaTix.Fragments;
using AlsaTix.Library;
using Android.Widget;
using Host;
using StandIn;
using Xunit;
using Settings = AlsaTix.Library.Settings;
using Tables = AlsaTix.Data.Tables;
using static AlsaTix.Tests.AppFixture;

namespace AlsaTix.Tests
{
    /// <summary>
    /// Database tools, synchronisation, backup and photo upload, through Root as the host runs it.
    /// The database's creation and seeding are in DataTests.
    /// </summary>
    [Collection("App")]
    public class DbToolsJobsTests
    {
        const string Truck1 = "13000000-0000-4000-8000-000000000001";
        readonly AppFixture app;
        readonly Session session;
        /// <summary>
        /// The local server's folder; backups are looked for under its backups folder and uploaded
        /// photos under its photos folder.
        /// </summary>
        readonly string server = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "server");

        public DbToolsJobsTests(AppFixture app)
        {
            this.app = app;
            session = app.Session;
        }

        /// <summary>The 21 reference tables the grid shows, in its order.</summary>
        static readonly string[] Reference = { "Company", "Branch", "Warehouse", "Advertisement", "Categorie", "Quality", "Color", "Size", "Service", "CarpetRemark",
            "Pricelist", "Price", "PaymentMethod", "Collaborator", "Region", "TaxOffice", "Profession", "Floor", "Truck", "DocumentType", "Serie" };

        static SQLite.SQLiteConnection Db => Helper.dbHelper.db;

        /// <summary>
        /// Reads the newest toast while holding the lock on Device.Toasts, and gives null when no
        /// toast was shown.
        /// </summary>
        static string LastToast()
        {
            lock (Device.Toasts)
            {
                return Device.Toasts.LastOrDefault();
            }
        }

        /// <summary>Opens a drawer item, logging in first unless the app already shows its screens.</summary>
        void Drawer(string item)
        {
            // Runs on the device through Device.Run; any of the four conditions (another activity,
            // no drawer toggle, no current fragment, an open dialog) sends the test through LogIn
            // before the drawer is used.
            if (Device.Run(() => !(Device.CurrentActivity is Root r) || r.mDrawerToggle == null || r.mCurrentFragment == null || Device.Dialogs.Count > 0))
            {
                AppFixture.LogIn(session);
            }
            session.Drawer(item);
        }

        void ToDbTools()
        {
            Drawer("left_drawer_settings");
            session.Tap("button_document_setting_key_database");
        }

        /// <summary>Pulls the table grid and returns the inserted and updated counts of the report.</summary>
        (int, int) PullAll()
        {
            session.Refresh("grid");
            // In the verbatim pattern a double backslash then n matches a literal backslash-n, the
            // way the screen dump writes a line break; Last takes the newest report when earlier
            // ones are still on screen, and group 1 and group 2 are the inserted and updated
            // counts.
            var m = Regex.Matches(session.Screen(), @"Καταχωρήθηκαν (\d+) και\\n ενημερώθηκαν (\d+) εγγραφές").Cast<Match>().Last();
            // Closes the report with its OK button; a dialog left open would make Drawer log in
            // again.
            session.Dialog("Εντάξει");
            return (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
        }

        [Fact]
        public void PullingAllTablesDownloadsThemAndASecondPullUpdatesRatherThanDuplicates()
        {
            ToDbTools();
            // GetAll is tapped first; PullAll then pulls the grid and reads the report that
            // follows.
            session.Tap("GetAll");

            var (inserted, updated) = PullAll();
            var counts = Reference.ToDictionary(t => t, Count);
            var (insertedAgain, updatedAgain) = PullAll();

            // The first pull must touch more rows than the 21 tables; the second must insert
            // nothing and update exactly what the first inserted or updated, and leave every
            // table's count as it was.
            Assert.True(inserted + updated > 21);
            Assert.Equal((0, inserted + updated), (insertedAgain, updatedAgain));
            Assert.Equal(counts, Reference.ToDictionary(t => t, Count));
            // Position 20 of the grid is Serie, the last of the 21 entries in Reference, and its
            // code field shows the local row count.
            Assert.Equal(Count("Serie").ToString(), session.Find<TextView>("dbTableCode", 20).Text);
        }

        /// <summary>
        /// A pull whose calls all fail ends all the same: the spinner stops and the report counts
        /// the failed tables.
        /// </summary>
        [Fact]
        public void APullTheServerDoesNotAnswerStopsAndReportsTheErrors()
        {
            try
            {
                // Nothing listens on the free port, so every table's call fails; finally restores
                // the fixture's port.
                AppFixture.UseServer(AppFixture.FreePort());
                ToDbTools();
                session.Tap("GetAll");
                session.Refresh("grid");

                // One error for each of the 21 tables, and the refresher must have stopped
                // spinning even though every call failed.
                Assert.Contains("Βρέθηκαν 21 σφάλματα", session.Screen());
                Assert.False(Device.Run(() => session.Find<AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout>("refresher").Refreshing));
                session.Dialog("Εντάξει");
            }
            finally
            {
                AppFixture.UseServer(app.Port);
            }
        }

        /// <summary>
        /// A pull cut short by another screen coming in front (a payment link), then a pull on the
        /// way back, reports each row once.
        /// </summary>
        [Fact]
        public void APullAfterOneCutShortCountsEachRowOnce()
        {
            ToDbTools();
            session.Tap("GetAll");
            var (inserted, updated) = PullAll();

            var refresher = session.Find<AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout>("refresher");
            Device.Run(() =>
            {
                // The pull starts, and in the same UI step an ABORTED payment result link opens
                // another screen in front of it.
                Device.PullToRefresh(refresher);
                Device.OpenUri("mycallbackscheme://result?status=ABORTED&message=Aborted&clientTransactionId=" + Guid.NewGuid());
            });
            // WaitIdle must report that the device settled before back returns to the tools
            // screen.
            Assert.True(Device.WaitIdle());
            session.Execute("back");

            // The pull after the cut-short one must still report no inserts and the same total as
            // the first full pull, so no row is counted twice.
            Assert.Equal((0, inserted + updated), PullAll());
        }

        [Fact]
        public void ATableShowsItsLocalRowsByOrderAndItsPullFetchesItAgain()
        {
            ToDbTools();
            session.Tap("GetAll");
            // Position 6 of Reference is Color, so the tapped row opens the colours table, whose
            // title the screen shows in quotes.
            session.Tap("grid", 6);
            Assert.Contains("\"Χρώματα\"", session.Screen());

            // Removes every local colour except the Guid.Empty row; the refresh must fetch them
            // again from the server.
            Db.Table<Tables.Color>().Delete(c => c.OID != Guid.Empty);
            session.Refresh("recyclerView");

            // The expected order is the local rows sorted by Sort, the Guid.Empty row included,
            // compared item by item with the Description shown at the same position.
            var colors = Db.Table<Tables.Color>().OrderBy(c => c.Sort).ToList();
            Assert.True(colors.Count > 1);
            Assert.Equal(colors.Count, Device.Run(() => session.Find<AndroidX.RecyclerView.Widget.RecyclerView>("recyclerView").ChildCount));
            Assert.All(colors.Select((c, i) => (c, i)), x => Assert.Equal(x.c.DESCRIPTION, session.Find<TextView>("Description", x.i).Text));
        }

        /// <summary>
        /// Inserts an appointment on the given day together with a new customer and an Incoming row
        /// that points to it, so a clean can be checked for the dependent rows as well; returns the
        /// appointment's OID.
        /// </summary>
        static Guid Appointment(DateTime day)
        {
            var a = new Tables.Appointment { OID = Guid.NewGuid(), DoDate = day, Customer = Guid.NewGuid() };
            Db.Insert(a);
            Db.Insert(new Tables.Customer { OID = a.Customer, LastName = "ΔΟΚΙΜΗ" });
            Db.Insert(new Tables.Incoming { Appointment = a.OID });
            return a.OID;
        }

        /// <summary>
        /// True while an appointment with that OID is still in the table.
        /// </summary>
        static bool Kept(Guid appointment) => Db.Find<Tables.Appointment>(appointment) != null;

        [Fact]
        public void TheRouteRefreshAsksAndCleansThePreviousDays()
        {
            int schedule = Settings.dbCleaning;
            bool check = Settings.CheckBefore, clean = Settings.CleanBefore;
            try
            {
                // These settings are the case in which a route refresh is expected to ask about
                // earlier days before cleaning; the old values come back in finally.
                Settings.dbCleaning = (int)dbCleaning.Dayly;
                Settings.CheckBefore = false;
                Settings.CleanBefore = true;
                var yesterday = Appointment(DateTime.Today.AddDays(-1));
                Drawer("left_drawer_apps");

                session.Refresh("refresher");
                // Answering Yes must remove the appointment dated yesterday.
                Assert.Contains("Θέλετε να διαγραφούν τα δεδομένα των προηγούμενων ημερών ?", session.Screen());
                session.Dialog("Yes");

                Assert.False(Kept(yesterday));
            }
            finally
            {
                Settings.dbCleaning = schedule;
                Settings.CheckBefore = check;
                Settings.CleanBefore = clean;
            }
        }

        [Fact]
        public void CleanPreviewsFollowsItsScheduleDropsOrphansAndFetchesTheRolls()
        {
            int schedule = Settings.dbCleaning;
            string truck = Settings.Truck;
            var today = DateTime.Today;
            // Sets the schedule, runs CleanPreviews through Device.Run and waits with WaitIdle for
            // the work it started before the checks read the tables; returns CleanPreviews' own
            // result.
            bool Clean(dbCleaning c)
            {
                Settings.dbCleaning = (int)c;
                bool done = Device.Run(() => Helper.dbHelper.CleanPreviews());
                Assert.True(Device.WaitIdle());
                return done;
            }
            try
            {
                Settings.Truck = Truck1;
                // Rolls are emptied except the Guid.Empty row, so the roll checks below can only
                // pass if CleanPreviews fetched them again for Truck1.
                Db.Table<Tables.Roll>().Delete(r => r.OID != Guid.Empty);
                Guid yesterday = Appointment(today.AddDays(-1)), now = Appointment(today);
                // The customer of yesterday's appointment, which nothing else uses, so the daily
                // clean must drop it as an orphan.
                var orphan = Db.Find<Tables.Appointment>(yesterday).Customer;

                // The daily clean removes yesterday's appointment, its Incoming rows and its
                // customer, keeps today's appointment with its customer, and fetches rolls for
                // Truck1.
                Assert.True(Clean(dbCleaning.Dayly));
                Assert.False(Kept(yesterday));
                Assert.True(Kept(now));
                Assert.Null(Db.Find<Tables.Customer>(orphan));
                Assert.Equal(0, Db.Table<Tables.Incoming>().Where(i => i.Appointment == yesterday).Count());
                Assert.NotNull(Db.Find<Tables.Customer>(Db.Find<Tables.Appointment>(now).Customer));
                Assert.True(Count("Roll") > 1);
                Assert.All(Db.Table<Tables.Roll>().Where(r => r.OID != Guid.Empty).ToList(), r => Assert.Equal(Guid.Parse(Truck1), r.Truck));

                yesterday = Appointment(today.AddDays(-1));
                Assert.True(Clean(dbCleaning.Weekly));
                // The weekly clean keeps yesterday unless today is Monday: on a Monday, yesterday
                // is Sunday of the week before and must be gone, on any other day it falls in this
                // week and stays.
                Assert.Equal(today.DayOfWeek != DayOfWeek.Monday, Kept(yesterday));

                // One appointment a month back and one on the first of this month; the first must
                // survive, and the month-old one must be gone unless today is in January, where
                // the assertion accepts either outcome.
                Guid lastMonth = Appointment(today.AddMonths(-1)), firstOfMonth = Appointment(new DateTime(today.Year, today.Month, 1));
                Assert.True(Clean(dbCleaning.Monthly));
                Assert.True(Kept(firstOfMonth));
                Assert.True(today.Month == 1 || !Kept(lastMonth));

                // One appointment a year back and one on the first of January this year; only the
                // older one may go.
                Guid lastYear = Appointment(today.AddYears(-1)), newYear = Appointment(new DateTime(today.Year, 1, 1));
                Assert.True(Clean(dbCleaning.Yearly));
                Assert.False(Kept(lastYear));
                Assert.True(Kept(newYear));

                // A schedule cast from 7 must make CleanPreviews return false.
                Assert.False(Clean((dbCleaning)7));
            }
            finally
            {
                Settings.dbCleaning = schedule;
                Settings.Truck = truck;
            }
        }

        [Fact]
        public void CleanAppsRunsOnlyAfterOk()
        {
            Appointment(DateTime.Today);
            ToDbTools();

            // The first tap is answered with cancel and must leave appointments in place; only the
            // second, answered with OK, cleans them and shows the success toast.
            session.Tap("CleanApps");
            session.Dialog("Ακυρο");
            Assert.True(Count("Appointment") > 0);
            session.Tap("CleanApps");
            session.Dialog("Εντάξει");

            Assert.Equal("Επιτυχής καθαρισμός ραντεβού", LastToast());
            Assert.Equal(0, Count("Appointment"));
        }

        [Fact]
        public void CleanDatabaseLeavesTheSentinelsAndResetsTheTruckAndDownloadFillsItAgain()
        {
            string truck = Settings.Truck;
            var service = Settings.DefaultService;
            try
            {
                Settings.Truck = Truck1;
                ToDbTools();
                session.Tap("CleanDatabase");
                session.Dialog("Εντάξει");

                Assert.Equal("Επιτυχής καθαρισμός βάσης δεδομένων", LastToast());
                // After the database clean each of these tables keeps a single row, Roll keeps
                // none, and Settings.Truck is reset to Guid.Empty.
                Assert.All(new[] { "Company", "Truck", "Color", "Price", "Serie" }, t => Assert.Equal(1, Count(t)));
                Assert.Equal(0, Count("Roll"));
                Assert.Equal(Guid.Empty, Guid.Parse(Settings.Truck));

                // Setting the truck again before the download drawer lets the rolls be fetched for
                // Truck1.
                Settings.Truck = Truck1;
                session.Drawer("left_drawer_download");

                // Every reference table except PaymentMethod, and Roll, must hold more than one
                // row again; the table name is the failure message.
                Assert.All(Reference.Where(t => t != "PaymentMethod").Append("Roll"), t => Assert.True(Count(t) > 1, t));
            }
            finally
            {
                Settings.Truck = truck;
                Settings.DefaultService = service;
                // The download's handlers stay on the client: a new client leaves the other tests without them.
                AppFixture.UseServer(app.Port);
            }
        }

        [Fact]
        public void CleanLogsEmptiesThePrintLog()
        {
            Db.Insert(new Tables.PrintLog { OID = Guid.NewGuid(), Day = DateTime.Today });
            ToDbTools();

            session.Tap("CleanLogs");
            session.Dialog("Εντάξει");

            Assert.Equal("Επιτυχής καθαρισμός αρχείων καταγραφής", LastToast());
            Assert.Equal(0, Db.Table<Tables.PrintLog>().Where(l => l.OID != Guid.Empty).Count());
        }

        [Fact]
        public void TheCleaningScheduleIsStoredAndSummarised()
        {
            int schedule = Settings.dbCleaning;
            try
            {
                ToDbTools();
                session.Tap("dbCleaning");
                session.Dialog("Ετήσια");

                Assert.Equal((int)dbCleaning.Yearly, Settings.dbCleaning);
                Assert.Contains("Καθαρισμός βάσης (Ετήσια)", session.Screen());
            }
            finally
            {
                Settings.dbCleaning = schedule;
            }
        }

        [Fact]
        public void BackupSendsTheDatabaseFileAndAFailedUploadSaysSo()
        {
            string truck = Settings.Truck;
            var blocked = Guid.NewGuid().ToString();
            try
            {
                Settings.Truck = Truck1;
                var folder = Path.Combine(server, "backups", Truck1);
                // The folder may already hold backups from earlier tests, so the check is one file
                // more than before.
                int before = Directory.Exists(folder) ? Directory.GetFiles(folder).Length : 0;
                Drawer("left_drawer_backup");

                Assert.Contains("Το αρχείο στάλθηκε με επιτυχία", session.Screen());
                // The newest file by name must be byte for byte the database file.
                var sent = Directory.GetFiles(folder).OrderBy(f => f).ToList();
                Assert.Equal(before + 1, sent.Count);
                Assert.Equal(File.ReadAllBytes(Db.DatabasePath), File.ReadAllBytes(sent.Last()));

                // A truck id that no server folder exists for, whose backup path is taken by an
                // empty plain file; the test expects the send to fail with that file in the way,
                // and finally deletes it.
                Settings.Truck = blocked;
                File.WriteAllText(Path.Combine(server, "backups", blocked), "");
                session.Drawer("left_drawer_backup");
                Assert.Contains("Η αποστολή αρχείου απέτυχε", session.Screen());
            }
            finally
            {
                Settings.Truck = truck;
                File.Delete(Path.Combine(server, "backups", blocked));
            }
        }

        [Fact]
        public void PhotoUploadSendsOnlyThePhotosTheServerLacks()
        {
            // known is already on the server with different content, while carpet and receipt
            // exist only on the device, in the two photo folders.
            string carpet = Guid.NewGuid() + ".jpg", receipt = Guid.NewGuid() + ".jpg", known = Guid.NewGuid() + ".jpg";
            var photos = Path.Combine(server, "photos");
            Directory.CreateDirectory(photos);
            File.WriteAllText(Path.Combine(photos, known), "server");
            File.WriteAllText(Path.Combine(Settings.CarpetPhotoDir.Path, carpet), "carpet");
            File.WriteAllText(Path.Combine(Settings.CarpetPhotoDir.Path, known), "device");
            File.WriteAllText(Path.Combine(Settings.AppPhotoDir.Path, receipt), "receipt");
            try
            {
                Drawer("left_drawer_updatephotos");

                // Both new photos arrive with their device content, and known keeps the server's
                // content, so it was not sent again.
                Assert.Contains("Μεταφορτώθηκαν με επιτυχία", session.Screen());
                Assert.Equal("carpet", File.ReadAllText(Path.Combine(photos, carpet)));
                Assert.Equal("receipt", File.ReadAllText(Path.Combine(photos, receipt)));
                Assert.Equal("server", File.ReadAllText(Path.Combine(photos, known)));
            }
            finally
            {
                File.Delete(Path.Combine(Settings.CarpetPhotoDir.Path, carpet));
                File.Delete(Path.Combine(Settings.CarpetPhotoDir.Path, known));
                File.Delete(Path.Combine(Settings.AppPhotoDir.Path, receipt));
            }
        }

        /// <summary>An empty photo, as a failed capture leaves, is refused; a later photo that is sent does not hide it.</summary>
        [Fact]
        public void APhotoTheServerRefusesIsReportedThoughALaterOneIsSent()
        {
            string empty = Guid.NewGuid() + ".jpg", receipt = Guid.NewGuid() + ".jpg";
            // The empty carpet photo and a non-empty receipt photo are both waiting to be sent.
            File.WriteAllText(Path.Combine(Settings.CarpetPhotoDir.Path, empty), "");
            File.WriteAllText(Path.Combine(Settings.AppPhotoDir.Path, receipt), "receipt");
            try
            {
                Drawer("left_drawer_updatephotos");

                // The failure is reported although the receipt reached the server.
                Assert.Contains("Η μεταφόρτωση απέτυχε", session.Screen());
                Assert.Equal("receipt", File.ReadAllText(Path.Combine(server, "photos", receipt)));
            }
            finally
            {
                File.Delete(Path.Combine(Settings.CarpetPhotoDir.Path, empty));
                File.Delete(Path.Combine(Settings.AppPhotoDir.Path, receipt));
            }
        }

        /// <summary>
        /// The monthly clean removes what is dated before the first day of this month, last
        /// December among it, and keeps this month's appointments.
        /// </summary>
        [Fact]
        public void TheMonthlyCleanRemovesLastYearsLaterMonthAndKeepsThisMonth()
        {
            int schedule = Settings.dbCleaning;
            var today = DateTime.Today;
            // Both appointments are made before try so that finally can remove them whatever the
            // checks do.
            Guid lastDecember = Appointment(new DateTime(today.Year - 1, 12, 1)), thisMonth = Appointment(new DateTime(today.Year, today.Month, 1));
            try
            {
                Settings.dbCleaning = (int)dbCleaning.Monthly;

                // HasPreviews must find the earlier days first, and CleanPreviews must report
                // success.
                Assert.True(Device.Run(() => Helper.dbHelper.HasPreviews() && Helper.dbHelper.CleanPreviews()));
                Assert.True(Device.WaitIdle());

                Assert.False(Kept(lastDecember));
                Assert.True(Kept(thisMonth));
            }
            finally
            {
                Settings.dbCleaning = schedule;
                // A past day left behind would make a later route pull ask to clean.
                Db.Table<Tables.Appointment>().Delete(a => a.OID == lastDecember || a.OID == thisMonth);
            }
        }
    }
}
