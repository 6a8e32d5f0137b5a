/*
 * Drives the pick-up receipt screens of the app through the shared test session and checks both
 * what they show and the rows they write to the local SQLite database. The constructor points the
 * settings at one truck, turns automatic codes off and refills the reference tables and rolls from
 * the delivery service. Each test then builds a fresh order with NewOrder and adds items with
 * NewItem. It opens the receipt with Open or OpenCarpets, acts through session taps, menus and
 * scans, and reads results back from the database, the screen text or the printer's paper. Dispose
 * finishes every activity and restores the settings it changed.
 */
using System;
using System.IO;
using System.Linq;
using AlsaTix.Fragments;
using AlsaTix.Fragments.Receipt;
using AlsaTix.Library;
using AlsaTix.Library.Adapters;
using Android.Content;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Host;
using StandIn;
using Xunit;
using Tables = AlsaTix.Data.Tables;

namespace AlsaTix.Tests
{
    /// <summary>
    /// The pick-up receipt, its print and the scanner on it: an order of the seed's first customer,
    /// with the reference tables and the truck's rolls as the server gives them.
    /// </summary>
    [Collection("App")]
    public class ReceiptJobsTests : IDisposable
    {
        const string Truck = "13000000-0000-4000-8000-000000000001";
        /// <summary>
        /// Category ids the tests give their items; OpenCarpets and the totals assertions expect
        /// Machine under the carpet type's first category row and Blanket under the next type.
        /// </summary>
        static readonly Guid Machine = Guid.Parse("05000000-0000-4000-8000-000000000001"), Blanket = Guid.Parse("05000000-0000-4000-8000-000000000004");
        static readonly Guid Medium = Guid.Parse("08000000-0000-4000-8000-000000000002");
        /// <summary>
        /// Shared by every class in the "App" collection; xUnit runs that collection's tests one
        /// after another, so each test sees the state the one before left.
        /// </summary>
        readonly Session session;
        /// <summary>
        /// The settings read here are restored in Dispose, so a test can change them without
        /// affecting later tests in the collection.
        /// </summary>
        readonly string truck = Settings.Truck;
        readonly bool autoCodes = Settings.AutoCodes, autoNumbering = Settings.AutoNumbering;
        readonly long lastNum = Settings.LastDocuNum;

        public ReceiptJobsTests(AppFixture fixture)
        {
            session = fixture.Session;
            Settings.Truck = Truck;
            Settings.AutoCodes = false;
            Reference();
        }

        public void Dispose()
        {
            // Finishing every activity makes the next test start from a fresh launch; WaitIdle
            // lets the finishes complete before the settings are put back.
            Device.Run(() => Device.Activities.ToList().ForEach(a => a.Finish()));
            Device.WaitIdle();
            Settings.Truck = truck;
            Settings.AutoCodes = autoCodes;
            Settings.AutoNumbering = autoNumbering;
            Settings.LastDocuNum = lastNum;
        }

        static SQLite.SQLiteConnection Db => Helper.dbHelper.db;

        static Activities.Receipt Receipt => (Activities.Receipt)Device.CurrentActivity;

        static void Reference()
        {
            // Runs for every test because xUnit builds a new instance each time; InsertOrReplace
            // keeps the repeated loads from adding duplicate rows. The document types and rolls
            // are fetched for the Truck constant, the same truck the constructor stores in the
            // settings.
            var ws = Helper.Deliveries;
            string did = Helper.DID;
            ws.Companies(did).ToList().ForEach(x => Db.InsertOrReplace(new Tables.Company(x)));
            ws.Branches(did).ToList().ForEach(x => Db.InsertOrReplace(new Tables.Branch(x)));
            ws.Advertisement(did).ToList().ForEach(x => Db.InsertOrReplace(new Tables.Advertisement(x)));
            ws.Proffesions(did).ToList().ForEach(x => Db.InsertOrReplace(new Tables.Profession(x)));
            ws.TaxOffices(did).ToList().ForEach(x => Db.InsertOrReplace(new Tables.TaxOffice(x)));
            ws.Categories(did).ToList().ForEach(x => Db.InsertOrReplace(new Tables.Categorie(x)));
            ws.Qualities(did).ToList().ForEach(x => Db.InsertOrReplace(new Tables.Quality(x)));
            ws.Colors(did).ToList().ForEach(x => Db.InsertOrReplace(new Tables.Color(x)));
            ws.Sizes(did).ToList().ForEach(x => Db.InsertOrReplace(new Tables.Size(x)));
            ws.Services(did).ToList().ForEach(x => Db.InsertOrReplace(new Tables.Service(x)));
            ws.CarpetRemarks(did).ToList().ForEach(x => Db.InsertOrReplace(new Tables.CarpetRemark(x)));
            ws.Region(did).ToList().ForEach(x => Db.InsertOrReplace(new Tables.Region(x)));
            ws.Trucks(did).ToList().ForEach(x => Db.InsertOrReplace(new Tables.Truck(x)));
            ws.DocumentTypes(Truck, did).ToList().ForEach(x => Db.InsertOrReplace(new Tables.DocumentType(x)));
            ws.DocumentSeries(did).ToList().ForEach(x => Db.InsertOrReplace(new Tables.Serie(x)));
            ws.GetRolls(Truck, did).ToList().ForEach(x => Db.InsertOrReplace(new Tables.Roll(x)));
        }

        /// <summary>A new order of today for the seed's first pick-up customer.</summary>
        static Tables.Appointment NewOrder(bool locked = false)
        {
            // Takes the first appointment the service has for the truck today and throws if there
            // is none. The customer is stored so the receipt can show it.
            var ap = Helper.Deliveries.GetAppsForTruck(Truck, DateTime.Today, Helper.DID).First();
            Db.InsertOrReplace(new Tables.Customer(ap.Customer));
            // A new OID makes every call a separate order built from the same source appointment,
            // so a test can create two orders for the same customer.
            var app = new Tables.Appointment(ap, AppStatus.Active) { OID = Guid.NewGuid(), Locked = locked };
            Db.Insert(app);
            return app;
        }

        static Tables.Incoming NewItem(Tables.Appointment app, Guid category, long code = 0)
        {
            // A code of 0 stands for an item with no code yet: the long-press test expects 0 back
            // after a code is taken away, and the print shows such an item as 00000. Keeping
            // starts at -1, the value the size button also gives a new item.
            var item = new Tables.Incoming { Appointment = app.OID, Category = category, Carpet = code, Keeping = -1 };
            Db.Insert(item);
            return item;
        }

        /// <summary>
        /// The rows are loaded first and then sorted in memory by code, so uncoded items (code 0)
        /// come first and indexes into the result are stable.
        /// </summary>
        static Tables.Incoming[] Items(Tables.Appointment app) => Db.Table<Tables.Incoming>().Where(i => i.Appointment == app.OID).ToList().OrderBy(i => i.Carpet).ToArray();

        /// <summary>Opens the order's receipt as the route's receipt button does.</summary>
        void Open(Tables.Appointment app)
        {
            session.Launch();
            // Starts the receipt with the order's OID as a string extra and request code 2001, the
            // way the route row does.
            Device.Run(() => Device.CurrentActivity.StartActivityForResult(new Intent(Device.CurrentActivity, typeof(Activities.Receipt)).PutExtra("OID", app.OID.ToString()), 2001));
            Assert.True(Device.WaitIdle());
            // Confirms that the receipt loaded the requested order before the test goes on.
            Assert.Equal(app.OID, Receipt.App.OID);
        }

        /// <summary>The receipt of the order, on the items of the machine-made carpets.</summary>
        void OpenCarpets(Tables.Appointment app)
        {
            Open(app);
            // Row 1 of the types is the carpets type, and row 0 of its categories is the
            // machine-made one, as the title check below confirms.
            session.Tap("lvGroups", 1);
            session.Tap("recycler", 0);
            Assert.Equal("ΧΑΛΙ ΜΗΧΑΝΗΣ", session.Find<TextView>("toolbarTitle").Text);
        }

        string Text(string id, int? row = null) => Device.Run(() => session.Find<TextView>(id, row).Text);

        /// <summary>
        /// Each open dialog as text, joined with "|"; with one dialog the tests compare this to
        /// that dialog's title.
        /// </summary>
        string Dialog => Device.Run(() => string.Join("|", Device.Dialogs.Select(d => d.ToString())));

        [Fact]
        public void ARouteRowsReceiptButtonOpensItsReceiptButALockedOneOnlySaysSo()
        {
            var open = NewOrder();
            var locked = NewOrder(locked: true);
            AppFixture.LogIn(session);
            session.Drawer("left_drawer_apps");
            var route = (RouteAppsAdapter)Device.Run(() => session.Find<RecyclerView>("my_recycler_view").GetAdapter());
            // Finds an order by OID because the route's row order is not fixed; First throws if
            // the order is not listed.
            int Row(Tables.Appointment app) => Device.Run(() => Enumerable.Range(0, route.ItemCount).First(i => route.item(i).OID == app.OID));

            session.Tap("btnReceipt", Row(locked));
            Assert.IsType<Activities.Root>(Device.CurrentActivity);
            // A locked order leaves the app on Root, and the lock is reported there instead of
            // opening the receipt.
            Assert.Contains("Παραστατικό παραλαβής\\nΤο παραστατικό είναι κλειδωμένο", session.Screen());

            session.Tap("btnReceipt", Row(open));
            Assert.Equal(open.OID, Receipt.App.OID);
            Assert.IsType<SumsPerType>(Receipt.mCurrentFragment);
        }

        [Fact]
        public void TheTotalsCountTheItemsPerTypeAndATypeShowsItsCategories()
        {
            var app = NewOrder();
            NewItem(app, Machine);
            NewItem(app, Machine);
            NewItem(app, Blanket);
            // An item on a different order, so the totals must count only the opened order's
            // items.
            NewItem(NewOrder(), Machine);
            Open(app);

            // Each type row shows its name and count: the other order's item counts nowhere, so
            // the first row stays at 0.
            Assert.Equal(new[] { "Αγνωστα 0", "Χαλιά 2", "Κλινοσκεπάσματα 1" }, Enumerable.Range(0, 3).Select(i => Text("textDesc", i) + " " + Text("StatusBarPinCode", i)));
            session.Tap("lvGroups", 1);

            Assert.IsType<SumsPerCategory>(Receipt.mCurrentFragment);
            Assert.Equal("Χαλιά", Text("toolbarTitle"));
            Assert.Equal(new[] { "ΧΑΛΙ ΜΗΧΑΝΗΣ 2", "ΧΑΛΙ ΧΕΙΡΟΠΟΙΗΤΟ 0", "ΜΟΚΕΤΑ 0" }, Enumerable.Range(0, 3).Select(i => Text("textD_view", i) + " " + Text("textI_view", i)));
        }

        /// <summary>An enabled category of the last type, «Λοιπά», gets its card among the totals.</summary>
        [Fact]
        public void ACategoryOfTheLastTypeGetsItsCardWithItsItems()
        {
            // Type 99 with empty size and quality lists. The row is inserted into the shared
            // database, so the finally block removes it even if an assertion fails.
            var other = new Tables.Categorie { OID = Guid.NewGuid(), CODE = "99", DESCRIPTION = "ΚΟΥΡΤΙΝΑ", ENABLED = true, Type = 99, Sort = 9, Sizes = "", Qualities = "" };
            Db.Insert(other);
            try
            {
                var app = NewOrder();
                NewItem(app, other.OID);
                Open(app);

                // Row 3 appears only because this category exists; the earlier totals test shows
                // just three rows.
                Assert.Equal("Λοιπά 1", Text("textDesc", 3) + " " + Text("StatusBarPinCode", 3));
            }
            finally
            {
                Db.Delete(other);
            }
        }

        [Fact]
        public void ASizeButtonAddsAnItemOfThatSizeWithTheFirstFreeCodeWhenCodesAreAutomatic()
        {
            var app = NewOrder();
            Settings.AutoCodes = true;
            OpenCarpets(app);
            // The first free code is read before the tap; after the item takes it, the list's head
            // must change.
            long first = Receipt.FreeNums[0];

            session.Tap("ΜΕΣΑΙΟ");

            var item = Items(app).Single();
            Assert.Equal(new object[] { first, Machine, Medium, (short)-1 }, new object[] { item.Carpet, item.Category, item.Size, item.Keeping });
            // The card shows the code from position 7 on: for a code like 202600100199 that is the
            // last five digits, 00199.
            Assert.Equal(first.ToString().Substring(7), Text("textC_view", 0));
            Assert.Equal("ΜΕΣΑΙΟ", Text("textS_view", 0));
            Assert.NotEqual(first, Receipt.FreeNums[0]);
            // Back on the categories, the machine-made row counts the new item.
            session.Execute("back");
            Assert.Equal("1", Text("textI_view", 0));
        }

        [Fact]
        public void WithoutSizesOneButtonAddsAnItemWithoutACode()
        {
            var app = NewOrder();
            // Removes every size except the row keyed by Guid.Empty, so the category has no size
            // buttons and shows the single OneSize button.
            Db.Execute("delete from Size where OID <> ?", Guid.Empty);
            OpenCarpets(app);

            Assert.ThrowsAny<ArgumentException>(() => session.Find("ΜΕΣΑΙΟ"));
            session.Tap("OneSize");

            var item = Items(app).Single();
            Assert.Equal(new object[] { 0L, Machine, Guid.Empty }, new object[] { item.Carpet, item.Category, item.Size });
            Assert.Equal("1", Text("textNo_view", 0));

            // Then on another category the button adds one item, of that category alone.
            session.Execute("back");
            // Row 1 of the categories; its OID is the one asserted below, so the second item must
            // take that category and not Machine.
            session.Tap("recycler", 1);
            session.Tap("OneSize");
            Assert.Equal(new[] { Machine, Guid.Parse("05000000-0000-4000-8000-000000000002") }, Items(app).Select(i => i.Category).OrderBy(c => c));
        }

        [Fact]
        public void TheItemCardKeepsItsChangesOnlyWhenSaved()
        {
            var app = NewOrder();
            NewItem(app, Machine);
            OpenCarpets(app);
            // Opens the card of the first item.
            session.Tap("gridViewItems", 0);
            // A new item's quality and size are in none of its category's lists: OK with no row checked keeps them.
            session.Tap("QUALITY");
            session.Dialog("Εντάξει");
            session.Tap("SIZE");
            session.Dialog("Εντάξει");
            Assert.Equal(new[] { "--", "ΑΓΝΩΣΤΟ" }, new[] { Text("QUALITY"), Text("SIZE") });
            session.Tap("QUALITY");
            session.Dialog("ΜΑΛΛΙΝΟ");
            session.Dialog("Εντάξει");
            // Leaving by up without saving must leave the stored quality as it was.
            session.Execute("up");
            Assert.Equal(Guid.Empty, Items(app)[0].Quality);

            session.Tap("gridViewItems", 0);
            session.Tap("QUALITY");
            session.Dialog("ΜΑΛΛΙΝΟ");
            session.Dialog("Εντάξει");
            session.Tap("COLOR");
            session.Dialog("ΚΟΚΚΙΝΟ");
            session.Dialog("ΜΠΕΖ");
            session.Dialog("Εντάξει");
            session.Tap("KEEPING");
            session.Tap("CANCELED");
            session.Type("REMARKS", "ΛΕΚΕΣ. ");
            // Simulated speech; the record button appends the recognised words to the typed
            // remarks, giving the combined text asserted below.
            session.Execute("say ΣΚΙΣΜΕΝΟ ΣΤΗΝ ΑΚΡΗ");
            session.Tap("RecordNotesButton");
            Assert.Equal("ΜΑΛΛΙΝΟ", Text("QUALITY"));
            Assert.Equal("ΚΟΚΚΙΝΟ,ΜΠΕΖ", Text("COLOR"));
            // Saving through the menu closes the card, writes the item and returns to the receipt.
            session.Menu("Αποθήκευση");

            var item = Items(app)[0];
            Assert.IsType<Activities.Receipt>(Device.CurrentActivity);
            Assert.Equal("ΜΑΛΛΙΝΟ", Db.Find<Tables.Quality>(item.Quality).DESCRIPTION);
            // Colours are stored as a comma-joined list of colour OIDs, in the order they were
            // picked.
            Assert.Equal(new[] { "ΚΟΚΚΙΝΟ", "ΜΠΕΖ" }, item.Colors.Split(',').Select(c => Db.Find<Tables.Color>(Guid.Parse(c)).DESCRIPTION));
            Assert.Equal(new object[] { (short)1, true, "ΛΕΚΕΣ. ΣΚΙΣΜΕΝΟ ΣΤΗΝ ΑΚΡΗ" }, new object[] { item.Keeping, item.Canceled, item.Remarks });
            Assert.Equal("ΜΑΛΛΙΝΟ", Text("textK_view", 0));
        }

        [Fact]
        public void DeletingAnItemTakesItOffTheReceiptButAPrintedReceiptOffersNoDelete()
        {
            var app = NewOrder();
            NewItem(app, Machine);
            NewItem(app, Machine);
            OpenCarpets(app);
            session.Tap("gridViewItems", 1);

            session.Menu("Διαγραφή");

            Assert.Single(Items(app));
            // No child at index 1 means the list now lays out only the remaining item.
            Assert.Null(Device.Run(() => session.Find<RecyclerView>("gridViewItems").GetChildAt(1)));
            // The order is marked printed while the receipt is open; the next card to open reads
            // this and hides the delete entry.
            app.Printed = true;
            Db.Update(app);
            session.Tap("gridViewItems", 0);
            Assert.ThrowsAny<ArgumentException>(() => session.Menu("Διαγραφή"));
        }

        [Fact]
        public void APhotoIsKeptUnderTheItemsCodeShownOnItsCardAndReplacedOnlyWhenConfirmed()
        {
            var app = NewOrder();
            // A 12-digit code such as 202600100199; the photo file is named by this number in the
            // photo folder.
            long code = long.Parse(DateTime.Today.Year + "00100199");
            NewItem(app, Machine, code);
            var file = Path.Combine(Settings.CarpetPhotoDir.Path, code.ToString());
            OpenCarpets(app);
            session.Tap("gridViewItems", 0);

            session.Menu("Φωτογραφία");

            Assert.True(File.Exists(file));
            Assert.Contains("Η φωτογραφία είδους αποθηκεύτηκε με επιτυχία", session.Screen());
            session.Execute("up");
            session.Tap("gridViewItems", 0);
            Assert.NotNull(Device.Run(() => session.Find<ImageView>("PHOTO").Drawable));
            // The write time before the second attempt; cancelling the replace prompt must leave
            // the file untouched.
            var taken = File.GetLastWriteTimeUtc(file);
            session.Menu("Φωτογραφία");
            Assert.Contains("Υπάρχει ήδη μια φωτογραφία για το είδος", session.Screen());
            session.Dialog("Ακυρο");
            Assert.Equal(taken, File.GetLastWriteTimeUtc(file));
        }

        [Fact]
        public void ALongPressGivesAnItemAFreeCodeThatNoItemHoldsAndTakesItBack()
        {
            var app = NewOrder();
            Open(app);
            // Free codes as they stood when the receipt opened. The second one is then given to an
            // item of another order, so the dialog must leave it out even though the list read
            // here still has it.
            var free = Receipt.FreeNums;
            long used = free[1], next = free[2];
            NewItem(NewOrder(), Blanket, used);
            NewItem(app, Machine);
            // The items screen reads the item that was added after the receipt opened.
            session.Menu("Είδη");
            Assert.IsType<SerialNums>(Receipt.mCurrentFragment);

            session.LongTap("recycler", 0);
            Assert.Equal("Αντιστοίχιση Κωδικού", Dialog);
            Assert.DoesNotContain(used.ToString(), session.Screen());
            Assert.Contains(next.ToString(), session.Screen());
            session.Dialog(next.ToString());
            session.Dialog("Εντάξει");
            Assert.Equal(next, Items(app)[0].Carpet);
            Assert.Equal(next.ToString().Substring(7), Text("textC_view", 0));

            // A second long press on an item that has a code clears the code back to 0.
            session.LongTap("recycler", 0);
            Assert.Equal(0, Items(app)[0].Carpet);
        }

        [Fact]
        public void PrintingNumbersTheReceiptOnceLogsEachPrintAndPutsTheCustomerItemsAndTotalsOnPaper()
        {
            var app = NewOrder();
            long code = long.Parse(DateTime.Today.Year + "00100101");
            NewItem(app, Machine, code);
            NewItem(app, Blanket);
            Settings.AutoNumbering = true;
            // With automatic numbering, printing takes the last number plus one: 1200 becomes 1201
            // and is stored both on the order and in the settings.
            Settings.LastDocuNum = 1200;
            Open(app);

            var page = Print("Εκτύπωση");

            Assert.Equal(1201, Db.Find<Tables.Appointment>(app.OID).Number);
            Assert.True(Db.Find<Tables.Appointment>(app.OID).Printed);
            Assert.Equal(1201, Settings.LastDocuNum);
            Assert.EndsWith("No : 00201", page.Single(l => l.StartsWith("Σειρά:")));
            Assert.Contains(page, l => l.StartsWith("ΠΑΠΑΔΟΠΟΥΛΟΣ"));
            Assert.Contains(page, l => l.StartsWith("00101 ΧΑΛΙ ΜΗΧΑΝΗΣ"));
            Assert.Contains(page, l => l.StartsWith("00000 ΚΟΥΒΕΡΤΑ"));
            Assert.Contains("Τεμάχια     : 2", page);

            // A second print reuses the order's number: both log rows carry 1201 and the last
            // number stays put.
            Print("Εκτύπωση");
            var log = Db.Table<Tables.PrintLog>().Where(p => p.AID == app.OID).ToList();
            Assert.Equal(new long[] { 1201, 1201 }, log.Select(p => p.Num));
            // The log keeps the item codes joined by commas, the coded machine carpet first and
            // then the blanket's 0.
            Assert.Equal(code + ",0", log[0].Carpets);
            Assert.Equal(1201, Settings.LastDocuNum);
        }

        /// <summary>
        /// A customer whose advertisement is not on the device gets the receipt, with the company
        /// block, whether advertising prints or not.
        /// </summary>
        [Fact]
        public void AReceiptPrintsForACustomerWithoutAnAdvertisement()
        {
            var app = NewOrder();
            // Points the customer at an advertisement OID that exists in no table.
            Db.Execute("update Customer set Advertisement = ? where OID = ?", Guid.NewGuid(), app.Customer);
            // Both print settings are saved here and put back in the finally block, as the
            // settings are shared with later tests.
            bool printLogo = Settings.PrintLogo, printAdv = Settings.PrintAdvertisement;
            Settings.PrintLogo = false;
            Open(app);
            try
            {
                Settings.PrintAdvertisement = true;
                // Only the second page is checked, but Print asserts that this one also reaches
                // its footer.
                Print("Εκτύπωση");
                Settings.PrintAdvertisement = false;
                var page = Print("Εκτύπωση");

                Assert.Contains(page, l => l.StartsWith("ΑΦΜ:"));
            }
            finally
            {
                Settings.PrintLogo = printLogo;
                Settings.PrintAdvertisement = printAdv;
            }
        }

        [Fact]
        public void TheItemsScreensPrintMenuPrintsTheReceipt()
        {
            var app = NewOrder();
            // A number already on the order is used as it is: the page shows 21 as 00021.
            app.Number = 21;
            Db.Update(app);
            NewItem(app, Machine);
            Open(app);
            session.Menu("Είδη");

            var page = Print("Εκτύπωση ετικετών");

            Assert.EndsWith("No : 00021", page.Single(l => l.StartsWith("Σειρά:")));
            Assert.True(Db.Find<Tables.Appointment>(app.OID).Printed);
        }

        /// <summary>Picks the print menu item and waits for the page to come out.</summary>
        System.Collections.Generic.List<string> Print(string menu)
        {
            // Only paper added after this count is returned. The page is complete once a line
            // starting with "Powered by" appears, with 10000 as the wait limit; trailing padding
            // is trimmed from each line.
            int before = session.Printer.Paper.Count;
            session.Menu(menu);
            Assert.True(Device.WaitFor(() => session.Printer.Paper.Skip(before).Any(l => l.StartsWith("Powered by")), 10000));
            return session.Printer.Paper.Skip(before).Select(l => l.TrimEnd()).ToList();
        }

        [Fact]
        public void TheScanButtonReadsTheCodeInFrontOfTheScannerIntoANewItemOfTheCategory()
        {
            var app = NewOrder();
            OpenCarpets(app);
            // The code is queued before the tap, so the scan button reads it from the scanner.
            session.Scanner.Codes.Enqueue("0100107");

            session.Tap("ScanMenu");

            // The 7-digit scan is expected to become the year, a 0 and the scanned digits, for
            // example 202600100107 in 2026.
            long code = long.Parse(DateTime.Today.Year + "00100107");
            Assert.Equal(code, Items(app).Single().Carpet);
            Assert.Equal("00107", Text("textC_view", 0));
        }

        [Fact]
        public void AScannedCodeGoesToTheScreenShownAndIsNeverGivenTwice()
        {
            var app = NewOrder();
            string year = DateTime.Today.Year.ToString();
            // Removes any item that already holds either code in the shared database, so the first
            // scan counts as new and the last one finds nothing.
            Db.Execute("delete from Incoming where Carpet in (?, ?)", long.Parse(year + "00100108"), long.Parse(year + "00100109"));
            Open(app);
            session.Tap("lvGroups", 1);

            // The scan button of category row 2 decides which category the scanned item gets.
            session.Tap("scanItem", 2);
            session.Execute("scan 0100108");
            Assert.Equal("ΜΟΚΕΤΑ", Db.Find<Tables.Categorie>(Items(app).Single().Category).DESCRIPTION);
            Assert.Equal("1", Text("textI_view", 2));

            // The same code again adds nothing and names the full code in the error.
            session.Execute("scan 0100108");
            Assert.Single(Items(app));
            Assert.Contains("Ο κωδικός υπάρχει ήδη ! " + year + "00100108", session.Screen());
            session.Dialog("Εντάξει");

            session.Execute("back");
            session.Menu("Είδη");
            // On the items screen, a scan looks up the existing item and opens its card instead of
            // adding one.
            session.Execute("scan 0100108");
            Assert.IsType<Activities.Carpet>(Device.CurrentActivity);
            Assert.Equal("00108", Text("CODE"));
            session.Execute("up");
            session.Execute("scan 0100109");
            Assert.Contains("Δεν βρέθηκε είδος με κωδικό " + year + "00100109", session.Screen());
        }

        /// <summary>
        /// A code with letters, and a 6-digit code whose length is not recognised.
        /// </summary>
        [Theory]
        [InlineData("ΑΒΓ12", "Δεν είναι αριθμός ! ΑΒΓ12")]
        [InlineData("123456", "Ο τύπος γραμμωτού κώδικα δεν αναγνωρίστηκε ! 123456")]
        public void ACodeThatIsNotANumberOrOfNoKnownLengthAddsNoItem(string scanned, string message)
        {
            var app = NewOrder();
            OpenCarpets(app);

            session.Execute("scan " + scanned);

            Assert.Contains(message, session.Screen());
            Assert.Empty(Items(app));
        }

        /// <summary>
        /// On the categories of a type, a row's add button adds one item of that row's category,
        /// with the first free code when codes are automatic, and the row counts it.
        /// </summary>
        [Fact]
        public void ACategoryRowsAddButtonAddsAnItemOfItsCategory()
        {
            var app = NewOrder();
            Settings.AutoCodes = true;
            Open(app);
            session.Tap("lvGroups", 1);
            // Read after the receipt is open, with automatic codes on, so the new item must take
            // exactly this code.
            long first = Receipt.FreeNums[0];

            session.Tap("addItem", 2);

            var item = Items(app).Single();
            Assert.Equal(new object[] { first, "ΜΟΚΕΤΑ", Guid.Empty, (short)-1 }, new object[] { item.Carpet, Db.Find<Tables.Categorie>(item.Category).DESCRIPTION, item.Size, item.Keeping });
            Assert.Equal("1", Text("textI_view", 2));
        }
    }
}
