/*
 * Drives the app through the fixture's shared session the way a user would: it logs in, opens a
 * drawer item, and then reads the rows on screen, the screen dump, the printer's paper and the
 * device's SQLite tables. The first three tests cover the outgoing-carpets screen and its printed
 * summary. The rest cover the rolls list under Settings, which ReferenceRows prepares by storing
 * one known collaborator and warehouse and emptying the Roll table. The constructor picks Truck1
 * as the chosen truck, and Dispose undoes what the tests change in the shared app: open dialogs,
 * the network switch, the server address and the truck.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlsaTix.Activities;
using AlsaTix.Fragments;
using AlsaTix.Library;
using AlsaTix.Library.Printing;
using Android.Graphics;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Host;
using StandIn;
using Xunit;
using Tables = AlsaTix.Data.Tables;

namespace AlsaTix.Tests
{
    /// <summary>Outgoing carpets, their printed summary and the rolls, reached as a user reaches them.</summary>
    [Collection("App")]
    public class CarpetsJobsTests : IDisposable
    {
        /// <summary>
        /// Kept as a string because Settings.Truck holds a string; it is parsed wherever it is
        /// compared with the Guid Truck column of downloaded rolls.
        /// </summary>
        const string Truck1 = "13000000-0000-4000-8000-000000000001";
        /// <summary>
        /// This is the only collaborator ReferenceRows stores, so its code 001 is what a roll row
        /// shows; a roll pointing at any other collaborator shows no code.
        /// </summary>
        static readonly Guid Collaborator1 = Guid.Parse("0b000000-0000-4000-8000-000000000001");
        /// <summary>
        /// A roll of this warehouse has its description drawn in the warehouse's colour, #3949AB;
        /// rolls of warehouses the device does not know are drawn in black.
        /// </summary>
        static readonly Guid Warehouse1 = Guid.Parse("03000000-0000-4000-8000-000000000001");

        readonly Session session;
        readonly AppFixture app;
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the truck chosen
        /// before the test, and Dispose can put it back.
        /// </summary>
        readonly string truck = Settings.Truck;

        public CarpetsJobsTests(AppFixture app)
        {
            this.app = app;
            session = app.Session;
            // xUnit builds a new instance for each test, so every test starts with this truck
            // chosen; the print test stores its plate, and the roll pull tags downloaded rolls
            // with it.
            Settings.Truck = Truck1;
        }

        public void Dispose()
        {
            // The error dialogs are closed, as the user would, so the next test starts with none.
            while (Device.Run(() => Device.Dialogs.Count) > 0)
            {
                // The dialog count is read on the UI thread on each pass, so the loop ends once
                // Back has closed the last dialog.
                Device.Back();
            }
            // Some tests cut the network or point the app at a port where nothing listens; without
            // this reset, the next test in the collection would fail to reach the server.
            session.Net(true);
            AppFixture.UseServer(app.Port);
            Settings.Truck = truck;
        }

        /// <summary>
        /// This is the app's own connection, so rows inserted here are the ones its screens read,
        /// and rows its downloads store are visible here at once.
        /// </summary>
        static SQLite.SQLiteConnection Db => Helper.dbHelper.db;

        static Root Root => (Root)Device.CurrentActivity;

        /// <summary>Past the splash and the login, then the drawer item.</summary>
        void Open(string drawer)
        {
            // LogIn clears the kept login, launches the app and taps the login button, so each
            // test opens its screen from a fresh launch.
            AppFixture.LogIn(session);
            session.Drawer(drawer);
        }

        /// <summary>Settings, then its Rolls entry.</summary>
        void OpenRolls()
        {
            Open("left_drawer_settings");
            // Rolls is an entry of the Settings screen, not of the drawer.
            session.Tap("Rolls");
        }

        /// <summary>
        /// ChildCount counts the row views attached to the RecyclerView, which are the rows laid
        /// out on screen, not the adapter's item count; it is read on the UI thread.
        /// </summary>
        int Rows(string list) => Device.Run(() => session.Find<RecyclerView>(list).ChildCount);

        /// <summary>
        /// Returns the text of the view with that id inside the given row of the list on screen.
        /// </summary>
        string Text(string view, int row) => session.Find<TextView>(view, row).Text;

        /// <summary>Every carpet row of the tab on screen: year, collaborator, code, category, shelf, dimensions.</summary>
        List<string> Carpets() => Enumerable.Range(0, Rows("reyclerViewItems"))
            .Select(i => string.Join(" | ", new[] { "date", "Collaborator", "Mounting", "Category", "Shelf", "Dims" }.Select(v => Text(v, i)))).ToList();

        /// <summary>The collaborator and warehouse of the server's rolls, as the reference tables bring them.</summary>
        static void ReferenceRows()
        {
            // InsertOrReplace lets every roll test call this again without a duplicate-key
            // failure, and deleting all rolls leaves only the rows each test inserts itself.
            Db.InsertOrReplace(new Tables.Collaborator { OID = Collaborator1, CODE = "001", DESCRIPTION = "ΚΑΤΑΣΤΗΜΑ ΑΜΠΕΛΟΚΗΠΩΝ" });
            Db.InsertOrReplace(new Tables.Warehouse { OID = Warehouse1, CODE = "01", DESCRIPTION = "ΚΕΝΤΡΙΚΗ ΑΠΟΘΗΚΗ", Color = "#3949AB" });
            Db.DeleteAll<Tables.Roll>();
        }

        [Fact]
        public void TodaysOutgoingCarpetsFillBothTabs()
        {
            // Carpets joins each row as year | collaborator | code | category | shelf | length x
            // width, which is the form the expectations below take.
            Open("left_drawer_rolls");

            // Dimensions with two decimals in the device's culture.
            var year = DateTime.Today.Year.ToString();
            var customer = Carpets();
            // A carpet's number is made of its year, the three-digit collaborator code and a
            // five-digit serial, so 00012 here is the serial.
            Assert.Contains($"{year} | 001 | 00012 | ΧΑΛΙ ΜΗΧΑΝΗΣ | ΡΑΦΙ Α1 | {2.0:N} x {1.4:N}", customer);
            Assert.Contains($"{year} | 001 | 00013 | ΧΑΛΙ ΧΕΙΡΟΠΟΙΗΤΟ | ΡΑΦΙ Α1 | {3.0:N} x {2.0:N}", customer);
            Assert.Contains($"{year} | 001 | 00020 | ΧΑΛΙ ΜΗΧΑΝΗΣ | ΡΑΦΙ Α2 | {1.6:N} x {0.9:N}", customer);
            // No row of collaborator 002 may appear on this tab.
            Assert.DoesNotContain(customer, c => c.Contains(" | 002 | "));

            var pager = session.Find<ViewPager>("viewpager");
            // Setting CurrentItem inside Call runs the change on the UI thread and waits until the
            // second tab has loaded.
            AppFixture.Call(() => pager.CurrentItem = 1);
            Assert.Contains("page 1 of 2 \"Ράφι\"", session.Screen());
            // The second tab lists the same carpets in its own order, so both lists are sorted
            // before they are compared.
            Assert.Equal(customer.OrderBy(c => c), Carpets().OrderBy(c => c));
        }

        [Fact]
        public void WithoutNetworkAPullSaysSoAndAnUnreachableServerGivesItsMessage()
        {
            Open("left_drawer_rolls");
            // The row count before the pull, used to show that a pull without network leaves the
            // list as it was.
            int rows = Rows("reyclerViewItems");
            session.Net(false);
            session.Refresh("reyclerViewItems");
            Assert.Contains("snackbar_text \"Δεν υπάρχει σύνδεση\"", session.Screen());
            Assert.Equal(rows, Rows("reyclerViewItems"));
            session.Net(true);

            // A port just freed by FreePort has nothing listening on it, so every call is refused;
            // Dispose points the app back at the fixture's port.
            AppFixture.UseServer(AppFixture.FreePort());
            Open("left_drawer_rolls");

            var screen = session.Screen();
            // The load dialog's message starts with the communication-problem line, followed by a
            // newline and error details that are not fixed, so only the start is matched.
            Assert.Contains("TextView \"Φόρτωση ραντεβού\" \"Πρόβλημα επικοινωνίας με κεντρικό.\\n", screen);
            Assert.Equal(0, Rows("reyclerViewItems"));
        }

        [Fact]
        public void ThePrintMenuPrintsTheSummaryOfTheCarpetsOnScreen()
        {
            // The chosen truck's plate is printed on the summary's fourth line.
            Db.InsertOrReplace(new Tables.Truck { OID = Guid.Parse(Truck1), DESCRIPTION = "ΦΟΡΤΗΓΟ 1 ΑΘΗΝΑ", Plate = "ΙΚΥ-1234" });
            // The printer service binds on the UI thread after Sunmi is first used, as on the device.
            Sunmi.getInstance();
            Open("left_drawer_rolls");
            // The category is the fourth field of each joined row, so the expected per-category
            // counts come from what the screen shows.
            var categories = Carpets().Select(c => c.Split('|')[3].Trim()).ToList();
            // The printer's paper keeps lines from earlier tests, so only the lines added after
            // this count are read.
            int before = session.Printer.Paper.Count;

            session.Menu("Εκτύπωση");
            Assert.True(Device.WaitIdle());

            // Printed lines are padded on the right, which is why TrimEnd runs before the exact
            // matches.
            var page = session.Printer.Paper.Skip(before).Select(l => l.TrimEnd()).ToList();
            Assert.Equal("ΣΥΓΚΕΝΤΡΩΤΙΚΟ ΔΕΛΤΙΟ", page[1]);
            Assert.Equal("ΙΚΥ-1234", page[3]);
            Assert.Contains("Σκοπός διακ.: ΕΠΙΣΤΡΟΦΗ", page);
            // Each category name is padded to the same column and followed by its count; for
            // example, three machine-made carpets print the name, nine spaces and 3.
            Assert.Contains("ΧΑΛΙ ΜΗΧΑΝΗΣ         " + categories.Count(c => c == "ΧΑΛΙ ΜΗΧΑΝΗΣ"), page);
            Assert.Contains("ΧΑΛΙ ΧΕΙΡΟΠΟΙΗΤΟ     " + categories.Count(c => c == "ΧΑΛΙ ΧΕΙΡΟΠΟΙΗΤΟ"), page);
            // The total line is six spaces followed by the number of carpets right-aligned in
            // three characters, so a total of 3 prints as eight spaces and 3.
            Assert.Contains(new string(' ', 6) + categories.Count.ToString().PadLeft(3), page);
            // Checks that the counts above were taken over real rows and not over an empty list.
            Assert.True(categories.Count >= 3);
            Assert.Equal("ΥΠΟΓΡΑΦΗ", page[page.Count - 6]);
        }

        [Fact]
        public void EachRollShowsItsRangeAndKeepingInItsWarehouseColour()
        {
            // The three rolls are, in order: known collaborator and warehouse; unknown warehouse
            // kept for keeping; unknown collaborator. The rows are checked by position in that
            // order.
            ReferenceRows();
            Db.Insert(new Tables.Roll { OID = Guid.NewGuid(), Year = 2025, Collaborator = Collaborator1, Warehouse = Warehouse1, Starts = 501, Ends = 600, DESCRIPTION = "ΜΠΛΟΚ Α" });
            Db.Insert(new Tables.Roll { OID = Guid.NewGuid(), Year = 2025, Collaborator = Collaborator1, Warehouse = Guid.NewGuid(), Starts = 601, Ends = 650, Keeping = true, DESCRIPTION = "ΜΠΛΟΚ Β" });
            Db.Insert(new Tables.Roll { OID = Guid.NewGuid(), Year = 2025, Collaborator = Guid.NewGuid(), Warehouse = Warehouse1, Starts = 651, Ends = 700, DESCRIPTION = "ΜΠΛΟΚ Γ" });

            OpenRolls();

            Assert.Equal(3, Rows("RV01"));
            // Shows the year, the collaborator code, and then the range from Starts to Ends.
            Assert.Equal("2025 001 501 έως 600", Text("RollText", 0));
            // (Ε) marks a roll that is not for keeping and (Φ) one that is; the collaborator's
            // description follows the mark.
            Assert.Equal("ΜΠΛΟΚ Α (Ε) ΚΑΤΑΣΤΗΜΑ ΑΜΠΕΛΟΚΗΠΩΝ", Text("RollDescription", 0));
            // The warehouse's hex colour becomes the text colour, and the two are compared as ARGB
            // values.
            Assert.Equal(Color.ParseColor("#3949AB").ToArgb(), session.Find<TextView>("RollDescription", 0).CurrentTextColor);
            // A warehouse the device does not know gives black.
            Assert.Equal("ΜΠΛΟΚ Β (Φ) ΚΑΤΑΣΤΗΜΑ ΑΜΠΕΛΟΚΗΠΩΝ", Text("RollDescription", 1));
            Assert.Equal(Color.Black.ToArgb(), session.Find<TextView>("RollDescription", 1).CurrentTextColor);
            // A collaborator the device does not know yet, before the reference tables are fetched, leaves its code out.
            Assert.Equal("2025  651 έως 700", Text("RollText", 2));
        }

        [Fact]
        public void APullDownloadsTheTrucksRollsIntoTheDatabaseAndKeepsTheDevicesOwn()
        {
            ReferenceRows();
            // This roll exists only on the device, and the pull must leave it in place.
            var own = new Tables.Roll { OID = Guid.NewGuid(), Year = 2025, Collaborator = Collaborator1, Warehouse = Warehouse1, Starts = 1, Ends = 50, DESCRIPTION = "ΜΟΝΟ ΣΤΗ ΣΥΣΚΕΥΗ" };
            // This roll shares its OID with one of the server's rolls, so the pull must replace
            // it, including its description, year and range.
            var stale = new Tables.Roll { OID = Guid.Parse("18000000-0000-4000-8000-000000000001"), Year = 2000, Collaborator = Collaborator1, Warehouse = Warehouse1, DESCRIPTION = "ΠΑΛΙΟ" };
            Db.InsertAll(new[] { own, stale });
            OpenRolls();

            // Pulling the list downloads the chosen truck's rolls and stores them.
            session.Refresh("RV01");

            var rolls = Db.Table<Tables.Roll>().ToList();
            // The device's own roll plus the server's two.
            Assert.Equal(3, rolls.Count);
            Assert.Contains(rolls, r => r.OID == own.OID);
            var first = rolls.Single(r => r.OID == stale.OID);
            Assert.Equal("ΜΠΛΟΚ 001/101", first.DESCRIPTION);
            Assert.Equal(DateTime.Today.Year, first.Year);
            Assert.Contains(rolls, r => r.DESCRIPTION == "ΜΠΛΟΚ ΦΥΛΑΞΗΣ 001/501" && r.Keeping);
            // Every downloaded roll is stored with the chosen truck; the device's own roll is
            // excluded because it was stored without one.
            Assert.All(rolls.Where(r => r.OID != own.OID), r => Assert.Equal(Guid.Parse(Truck1), r.Truck));
            Assert.Equal(3, Rows("RV01"));
            // A downloaded roll's range is shown in the carpet-number form (year, collaborator
            // 001, five-digit serial), so serial 101 of this year reads as the year followed by
            // 00100101.
            Assert.Contains($"RollText \"{DateTime.Today.Year} 001 {DateTime.Today.Year}00100101 έως {DateTime.Today.Year}00100200\"", session.Screen());
        }

        [Fact]
        public void AnUnreachableServerShowsItsErrorAndLeavesTheStoredRolls()
        {
            ReferenceRows();
            Db.Insert(new Tables.Roll { OID = Guid.NewGuid(), Year = 2025, Collaborator = Collaborator1, Warehouse = Warehouse1, Starts = 1, Ends = 50, DESCRIPTION = "ΜΠΛΟΚ" });
            // Nothing listens on a freed port, so the pull's request is refused.
            AppFixture.UseServer(AppFixture.FreePort());
            OpenRolls();

            session.Refresh("RV01");

            var screen = session.Screen();
            // The snackbar carries the web exception's status and the socket message; the dialog
            // titled for the roll load shows the exception's full text, of which only the start is
            // fixed.
            Assert.Contains("snackbar_text \"Error: ConnectFailure (Connection refused)\"", screen);
            Assert.Contains("TextView \"Φόρτωση ρολών\" \"System.Net.WebException", screen);
            // The one roll stored before the failed pull is still the only one.
            Assert.Single(Db.Table<Tables.Roll>().ToList());
        }

        [Fact]
        public void ALongPressDeletesTheRollOnlyAfterOk()
        {
            ReferenceRows();
            var keep = new Tables.Roll { OID = Guid.NewGuid(), Year = 2025, Collaborator = Collaborator1, Warehouse = Warehouse1, Starts = 1, Ends = 50, DESCRIPTION = "ΜΕΝΕΙ" };
            var gone = new Tables.Roll { OID = Guid.NewGuid(), Year = 2025, Collaborator = Collaborator1, Warehouse = Warehouse1, Starts = 51, Ends = 99, DESCRIPTION = "ΦΕΥΓΕΙ" };
            Db.InsertAll(new[] { keep, gone });
            OpenRolls();

            // Row 1 is the second roll inserted; the long press only asks, by showing the confirm
            // dialog.
            session.LongTap("RV01", 1);
            Assert.Contains("TextView \"Αντιστοίχιση Κωδικού\" \"Θέλετε να διαγραφεί το ρολό ?\"", session.Screen());
            // Cancel leaves both rows in place.
            session.Dialog("Ακυρο");
            Assert.Equal(2, Db.Table<Tables.Roll>().Count());

            session.LongTap("RV01", 1);
            // OK deletes the roll from the database, and the list is redrawn without it.
            session.Dialog("Εντάξει");

            Assert.Null(Db.Find<Tables.Roll>(gone.OID));
            Assert.NotNull(Db.Find<Tables.Roll>(keep.OID));
            Assert.Equal(1, Rows("RV01"));
            Assert.StartsWith("ΜΕΝΕΙ", Text("RollDescription", 0));
        }
    }
}
