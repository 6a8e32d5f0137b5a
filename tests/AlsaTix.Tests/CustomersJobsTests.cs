/*
 * Opens the customer picker from the apps drawer's button after login and checks its three tabs
 * (the downloaded contacts, the server search and the nearby search) and the customer card, both
 * on screen and in the device's SQLite tables. Infra downloads the reference tables a card
 * resolves, such as regions and payment methods, once per test process, guarded by a static flag.
 * Stored and StoreOnly leave exactly one customer on the device before a test. Tests that point
 * the app at a dead port, cut the network or delete a reference row put it back in a finally
 * block, because the device, settings and database are shared by every test of the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlsaTix.Activities;
using AlsaTix.Fragments;
using AlsaTix.Library;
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
    /// The customer picker's tabs and the customer card, through the route's
    /// button as the host drives it, against the server replacement's seed customers.
    /// </summary>
    [Collection("App")]
    public class CustomersJobsTests
    {
        readonly Session session;
        readonly AppFixture app;

        public CustomersJobsTests(AppFixture fixture)
        {
            app = fixture;
            session = fixture.Session;
        }

        static SQLite.SQLiteConnection Db => Helper.dbHelper.db;

        /// <summary>
        /// The flag is static, so it outlives the per-test instances. It is set only after every
        /// download has returned, so a call that throws partway runs the whole download again next
        /// time.
        /// </summary>
        static bool infra;

        /// <summary>The reference tables a customer points to, downloaded as the table screens do.</summary>
        static void Infra()
        {
            if (infra)
            {
                return;
            }
            // Each handler is matched to its web-service event through its event-args type,
            // started on the UI thread and detached once its answer is stored, one handler after
            // another.
            AppFixture.Download(OnComplete.Deliveries_CollaboratorsCompleted, OnComplete.Deliveries_RegionsCompleted, OnComplete.Deliveries_FloorsCompleted,
                OnComplete.Deliveries_ProffesionsCompleted, OnComplete.Deliveries_TaxOfficesCompleted, OnComplete.Deliveries_PricelistCompleted,
                OnComplete.Deliveries_BranchesCompleted, OnComplete.Deliveries_AdvertisementCompleted);
            // Payment methods are fetched with a blocking call and written here directly rather
            // than through a handler; InsertOrReplace keeps a repeat run from failing on existing
            // keys.
            foreach (var p in Helper.Deliveries.PaymentMethod(Helper.DID))
            {
                Db.InsertOrReplace(new Tables.PaymentMethod(p));
            }
            infra = true;
        }

        /// <summary>Only this customer stored on the device.</summary>
        static Tables.Customer StoreOnly(Tables.Customer customer)
        {
            // Emptying the table first makes the given customer the only stored one, which is the
            // one the route tab lists before any pull.
            Db.DeleteAll<Tables.Customer>();
            Db.Insert(customer);
            return customer;
        }

        /// <summary>The server's customer of that last name, stored on the device.</summary>
        static Tables.Customer Stored(string lastName)
        {
            Infra();
            // Single throws when the server's contacts hold no customer, or more than one, with
            // that last name. Infra runs first so the card can resolve the customer's references.
            return StoreOnly(new Tables.Customer(Helper.Deliveries.GetContacts(Helper.DID).Single(c => c.LastName == lastName)));
        }

        /// <summary>The picker as the route's button opens it, after login.</summary>
        void ToPicker()
        {
            Infra();
            // LogIn relaunches the app, so each test reaches the picker from a fresh start.
            AppFixture.LogIn(session);
            session.Drawer("left_drawer_apps");
            session.Tap("appsFab");
            // The button must have started the Customers activity, or the list ids used below
            // would not be found.
            Assert.IsType<Customers>(Device.CurrentActivity);
        }

        /// <summary>The names on the rows of the tab shown.</summary>
        List<string> Names()
        {
            var list = session.Find<RecyclerView>("reyclerViewCustomers");
            // Reads the full-name view of every attached row on the UI thread and trims it; only
            // rows laid out on screen are included, not all of the adapter's items.
            return Device.Run(() => Enumerable.Range(0, list.ChildCount).Select(i => list.GetChildAt(i).FindViewById<TextView>(Resource.Id.FullName).Text.Trim()).ToList());
        }

        /// <summary>
        /// The shown snackbar's text, or null when none is shown.
        /// </summary>
        static string Snack => Device.Run(() => Device.Snackbar?.ToString());

        [Fact]
        public void PullingTheRouteTabDownloadsTheContactsAndYesStoresThem()
        {
            Infra();
            // The first name is empty, so after trimming the row reads as the last name alone.
            StoreOnly(new Tables.Customer { OID = Guid.NewGuid(), LastName = "ΤΟΠΙΚΟΣ", FirstName = "" });
            ToPicker();
            Assert.Equal(new[] { "ΤΟΠΙΚΟΣ" }, Names());

            // Pulling the route tab downloads the contacts and asks whether to store them locally.
            session.Refresh("reyclerViewCustomers");
            Assert.Contains("Θέλετε να αποθηκευτούν τοπικά", session.Screen());
            session.Tap("snackbar_yes");

            var stored = Db.Table<Tables.Customer>().ToList();
            // Yes replaces the stored customers, the local one included, with the eight
            // downloaded.
            Assert.Equal(8, stored.Count);
            // The list is ordered by last name then first name, using ordinal comparison, trimmed
            // the same way Names reads them.
            Assert.Equal(stored.Select(c => (c.LastName + " " + c.FirstName).Trim()).OrderBy(n => n, StringComparer.Ordinal), Names());
            Assert.Equal("ΒΑΣΙΛΕΙΟΥ ΚΑΤΕΡΙΝΑ", Names()[0]);
            Assert.Equal("#1E88E5", stored.Single(c => c.LastName == "ΠΑΠΑΔΟΠΟΥΛΟΣ").Color);
            // Answering the question closes its snackbar.
            Assert.Null(Device.Snackbar);
        }

        [Fact]
        public void NoShowsTheDownloadedContactsAndLeavesTheStoredOnes()
        {
            Infra();
            var local = StoreOnly(new Tables.Customer { OID = Guid.NewGuid(), LastName = "ΤΟΠΙΚΟΣ", FirstName = "" });
            ToPicker();

            session.Refresh("reyclerViewCustomers");
            // No shows the downloaded contacts without storing them.
            session.Tap("snackbar_no");

            Assert.Equal(8, Names().Count);
            Assert.DoesNotContain("ΤΟΠΙΚΟΣ", Names());
            // The database still holds only the local customer.
            Assert.Equal(local.OID, Db.Table<Tables.Customer>().Single().OID);
        }

        [Fact]
        public void AServerThatCannotBeReachedGivesTheCommunicationMessageAndKeepsTheStoredOnes()
        {
            var local = Stored("ΙΩΑΝΝΟΥ");
            try
            {
                // Nothing listens on a freed port. The finally block restores the fixture's port
                // even when an assertion fails.
                AppFixture.UseServer(AppFixture.FreePort());
                ToPicker();
                session.Refresh("reyclerViewCustomers");

                // Only the message's first line is fixed; error details follow the newline.
                Assert.StartsWith("Πρόβλημα επικοινωνίας με κεντρικό.\n", Snack);
                Assert.Equal(local.OID, Db.Table<Tables.Customer>().Single().OID);
            }
            finally
            {
                AppFixture.UseServer(app.Port);
            }
        }

        /// <summary>
        /// Customers of a collaborator not stored on the device are listed all the same by the
        /// route tab's download, the search and the nearby search.
        /// </summary>
        [Fact]
        public void EachTabListsTheCustomersOfACollaboratorNotStored()
        {
            Infra();
            // This collaborator's row is removed so its customers point at a collaborator the
            // device does not know; the finally block re-inserts the same object.
            var piraeus = Db.Find<Tables.Collaborator>(Guid.Parse("0b000000-0000-4000-8000-000000000002"));
            Db.Delete(piraeus);
            try
            {
                ToPicker();
                // The position is set before the pull so the nearby tab already has one when it is
                // reached.
                session.Gps(37.9425, 23.6468);
                session.Refresh("reyclerViewCustomers");
                // No shows the downloaded contacts without replacing the stored ones.
                session.Tap("snackbar_no");
                Assert.Contains("ΜΙΧΑΗΛΙΔΗΣ ΠΕΤΡΟΣ", Names());

                session.Execute("swipe pager 1");
                session.Type("txtSearch", "ΜΙΧΑΗΛΙΔΗΣ");
                session.Refresh("reyclerViewCustomers");
                Assert.Contains("ΜΙΧΑΗΛΙΔΗΣ ΠΕΤΡΟΣ", Names());

                session.Execute("swipe pager 2");
                // The nearby tab orders customers by distance from the position set above, so its
                // first row is the one nearest to it.
                Assert.Equal("ΞΕΝΟΔΟΧΕΙΟ ΑΚΤΗ Α.Ε.", Names()[0]);
            }
            finally
            {
                Db.Insert(piraeus);
            }
        }

        [Fact]
        public void TheSearchTabShowsTheCustomersTheServerFinds()
        {
            ToPicker();
            session.Execute("swipe pager 1");

            // The query is lower case while the names are upper case; the results are listed in
            // the order the server returns them, and the assertion fixes that order.
            session.Type("txtSearch", "κυψελη");
            session.Refresh("reyclerViewCustomers");

            Assert.Equal(new[] { "ΙΩΑΝΝΟΥ ΜΑΡΙΑ", "ΔΗΜΗΤΡΙΟΥ ΑΝΔΡΕΑΣ" }, Names());
        }

        [Fact]
        public void TheNearbyTabListsTheCustomersNearestToThePositionFirst()
        {
            ToPicker();
            // The position is set before the nearby tab is reached, because its search runs when
            // the pager lands on it.
            session.Gps(37.9425, 23.6468);
            session.Execute("swipe pager 1");
            session.Execute("swipe pager 2");

            // All eight seed customers come back, nearest first.
            Assert.Equal(8, Names().Count);
            Assert.Equal("ΞΕΝΟΔΟΧΕΙΟ ΑΚΤΗ Α.Ε.", Names()[0]);
        }

        [Fact]
        public void WithoutNetworkTheNearbyAndSearchTabsSayThereIsNoConnection()
        {
            ToPicker();
            try
            {
                session.Net(false);
                session.Execute("swipe pager 1");
                // Swiping to the search tab already shows the no-connection snackbar; it is kept
                // so the test can show that the pull below brings up a new one.
                var nearby = Device.Snackbar;
                Assert.Equal("Δεν υπάρχει σύνδεση", Snack);

                session.Type("txtSearch", "ΚΥΨΕΛΗ");
                session.Refresh("reyclerViewCustomers");

                // This must be a new snackbar instance, not the one left over from the swipe.
                Assert.NotSame(nearby, Device.Snackbar);
                Assert.Equal("Δεν υπάρχει σύνδεση", Snack);
                // Nothing is listed, because no answer came.
                Assert.Empty(Names());
            }
            finally
            {
                session.Net(true);
            }
        }

        [Fact]
        public void ALongPressOpensTheCardWhoseSaveUpdatesTheStoredCustomer()
        {
            var customer = Stored("ΠΑΠΑΔΟΠΟΥΛΟΣ");
            ToPicker();

            // A long press on a stored customer opens the card, filled from the stored row.
            session.LongTap("reyclerViewCustomers", 0);
            Assert.IsType<Customer>(Device.CurrentActivity);
            Assert.Equal("ΑΜΠΕΛΟΚΗΠΟΙ", session.Find<TextView>("txtRegion").Text);
            // The region is chosen from a list dialog and then confirmed with OK.
            session.Tap("txtRegion");
            session.Dialog("ΚΥΨΕΛΗ");
            session.Dialog("Εντάξει");
            session.Type("txtHomephone", "2108800000");
            // Saving writes the card back and returns to the picker.
            session.Menu("Αποθήκευση");

            Assert.IsType<Customers>(Device.CurrentActivity);
            var saved = Db.Find<Tables.Customer>(customer.OID);
            Assert.Equal("2108800000", saved.HomePhone);
            Assert.Equal("ΚΥΨΕΛΗ", Db.Find<Tables.Region>(saved.Region).DESCRIPTION);
            // The saved row is flagged as changed on the device.
            Assert.True(saved.UpdatedByMe);
            // The save updated the row in place rather than adding a new one.
            Assert.Single(Db.Table<Tables.Customer>().ToList());
        }

        [Fact]
        public void TheCardOfACustomerNotStoredFetchesItFromTheServerAndStoresIt()
        {
            Infra();
            // With no stored customers, the card has to fetch the customer from the server.
            Db.DeleteAll<Tables.Customer>();
            ToPicker();
            session.Execute("swipe pager 1");
            session.Type("txtSearch", "ΠΑΠΑΔΟΠΟΥΛΟΣ");
            session.Refresh("reyclerViewCustomers");

            session.LongTap("reyclerViewCustomers", 0);

            // The area code and the payment method come from the fetched customer; the payment
            // method is resolved through the payment methods that Infra stored.
            Assert.Equal("11473", session.Find<TextView>("txtCityId").Text);
            Assert.Equal("ΜΕΤΡΗΤΑ", session.Find<TextView>("txtPayment").Text);
            // Opening the card stored the fetched customer.
            Assert.Equal("ΠΑΠΑΔΟΠΟΥΛΟΣ", Db.Table<Tables.Customer>().Single().LastName);
        }

        [Fact]
        public void LocatingPutsTheStreetOfThePositionInTheAddressAndSaveKeepsThePosition()
        {
            var customer = Stored("ΙΩΑΝΝΟΥ");
            ToPicker();
            session.LongTap("reyclerViewCustomers", 0);

            // This is the position the locate action reads.
            session.Gps(37.9891, 23.7405);
            session.Menu("Εντοπισμός θέσης");

            // The street field gets the street and number of the place found, while the snackbar
            // shows the full address that was found.
            Assert.Equal("ΛΕΩΦ. ΑΛΕΞΑΝΔΡΑΣ 45", session.Find<TextView>("txtStreet").Text);
            Assert.StartsWith("Εντοπίστηκε ως ..\n ΛΕΩΦ. ΑΛΕΞΑΝΔΡΑΣ  45, 11473  ΑΜΠΕΛΟΚΗΠΟΙ", Snack);
            session.Menu("Αποθήκευση");
            var saved = Db.Find<Tables.Customer>(customer.OID);
            Assert.Equal("ΛΕΩΦ. ΑΛΕΞΑΝΔΡΑΣ 45", saved.Address);
            // Lat and Lon are converted from whatever the row holds and compared to six decimals.
            Assert.Equal(37.9891, Convert.ToDouble(saved.Lat), 6);
            Assert.Equal(23.7405, Convert.ToDouble(saved.Lon), 6);
        }

        [Fact]
        public void APositionWithNoKnownPlaceLeavesTheAddressButIsSaved()
        {
            var customer = Stored("ΙΩΑΝΝΟΥ");
            ToPicker();
            session.LongTap("reyclerViewCustomers", 0);
            // The snackbar before locating, kept to show below that no new one appears.
            var before = Device.Snackbar;

            session.Gps(39.5, 21.5);
            // The field's end icon also starts locating.
            session.Tap("text_input_end_icon");

            // With no known place, the street keeps the value that was already on the card.
            Assert.Equal("ΦΩΚΙΩΝΟΣ ΝΕΓΡΗ 12, ΚΥΨΕΛΗ", session.Find<TextView>("txtStreet").Text);
            // The snackbar is the same instance, so locating showed no message.
            Assert.Same(before, Device.Snackbar);
            session.Menu("Αποθήκευση");
            var saved = Db.Find<Tables.Customer>(customer.OID);
            Assert.Equal(39.5, Convert.ToDouble(saved.Lat), 6);
            Assert.Equal(21.5, Convert.ToDouble(saved.Lon), 6);
        }

        /// <summary>
        /// After a customer's card has been opened and left, a pull on the nearby tab searches
        /// again at the device's new position and lists the customer nearest to it first.
        /// </summary>
        [Fact]
        public void APullOnTheNearbyTabSearchesAgainAtTheNewPosition()
        {
            ToPicker();
            session.Gps(37.9425, 23.6468);
            session.Execute("swipe pager 1");
            session.Execute("swipe pager 2");
            session.LongTap("reyclerViewCustomers", 0);
            // Navigating up leaves the card and returns to the picker.
            session.Execute("up");

            // The new position is set after leaving the card.
            session.Gps(38.0739, 23.8108);
            // Pulling the nearby tab searches again at the current position rather than at the
            // first one.
            session.Refresh("reyclerViewCustomers");

            Assert.Equal("ΓΕΩΡΓΙΟΥ ΝΙΚΟΛΑΟΣ", Names()[0]);
        }
    }
}
