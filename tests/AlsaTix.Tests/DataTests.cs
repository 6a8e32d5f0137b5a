/*
 * Checks the local SQLite database behind Helper.dbHelper, reading it through Db and through the
 * fixture's Count for each named table. It checks four things: every table in Schema exists and
 * closing the helper seeds nothing twice; trucks and rolls downloaded for Settings.Truck are
 * stored and overwritten by a later download; CleanApps leaves only the Guid.Empty rows; and a
 * server that cannot be reached reports a WebException without touching the Truck table. The tests
 * share the App collection's fixture, and the helper and Settings are static, so state carries
 * over between tests. That is why checks compare counts taken before and after rather than fixed
 * totals.
 */
using System;
using System.Linq;
using AlsaTix.Deliveries;
using AlsaTix.Library;
using Xunit;
using OnComplete = AlsaTix.Library.Data.Helper.OnComplete;
using Tables = AlsaTix.Data.Tables;
using static AlsaTix.Tests.AppFixture;

namespace AlsaTix.Tests
{
    [Collection("App")]
    public class DataTests
    {
        /// <summary>
        /// Every table the seeding test counts; ToDictionary calls Count once per name and keys the
        /// result by that name.
        /// </summary>
        static readonly string[] Schema = { "Company", "Branch", "Advertisement", "Categorie", "Color", "Quality", "Serie", "DocumentType", "Floor", "Profession", "Region", "Shelf", "Size", "TaxOffice", "Truck", "Route", "Appointment", "Address", "Customer", "Incoming", "Roll", "Backup", "Warehouse", "Collaborator", "Service", "Pricelist", "Price", "PaymentMethod", "CarpetRemark", "PrintLog", "Viva", "Payment" };

        static SQLite.SQLiteConnection Db => Helper.dbHelper.db;

        [Fact]
        public void TheDatabaseHasEveryTableAndIsSeededOnce()
        {
            // The tables are counted once, then again after Close; Db and Count go through
            // Helper.dbHelper each time, so equal dictionaries show the rows did not grow between
            // the two passes.
            var first = Schema.ToDictionary(t => t, Count);
            Helper.dbHelper.Close();
            var second = Schema.ToDictionary(t => t, Count);

            Assert.Equal(first, second);
            // These tables are expected to hold a row keyed by Guid.Empty, the row the other tests
            // leave in place when they delete or filter.
            Assert.NotNull(Db.Find<Tables.Company>(Guid.Empty));
            Assert.NotNull(Db.Find<Tables.Truck>(Guid.Empty));
            Assert.NotNull(Db.Find<Tables.Address>(Guid.Empty));
            Assert.NotNull(Db.Find<Tables.Viva>(Guid.Empty));
        }

        [Fact]
        public void DownloadedTrucksAndRollsAreStoredAndADownloadAgainUpdatesThem()
        {
            Settings.Truck = "13000000-0000-4000-8000-000000000001";
            // The local function runs the trucks and the rolls downloads together, so the test can
            // run the same download twice.
            void Download() => AppFixture.Download(OnComplete.Deliveries_TrucksCompleted, OnComplete.Deliveries_GetRollsCompleted);

            Download();
            var truck = Db.Find<Tables.Truck>(Guid.Parse(Settings.Truck));
            int trucks = Count("Truck"), rolls = Count("Roll");
            // The stored description is changed locally so the second download has to overwrite an
            // existing row rather than skip it.
            truck.DESCRIPTION = "ΑΛΛΑΓΜΕΝΟ";
            Db.Update(truck);
            Download();

            Assert.Equal("ΦΟΡΤΗΓΟ 1 ΑΘΗΝΑ", Db.Find<Tables.Truck>(truck.OID).DESCRIPTION);
            // truck is the object read after the first download, so this checks the plate that
            // download stored.
            Assert.Equal("ΙΚΥ-1234", truck.Plate);
            // The counts taken after the first download must still hold after the second: three
            // trucks, more than one roll, and every roll except the Guid.Empty one tied to the
            // downloaded truck.
            Assert.Equal(3, trucks);
            Assert.Equal(trucks, Count("Truck"));
            Assert.True(rolls > 1);
            Assert.Equal(rolls, Count("Roll"));
            Assert.All(Db.Table<Tables.Roll>().Where(r => r.OID != Guid.Empty).ToList(), r => Assert.Equal(truck.OID, r.Truck));
        }

        [Fact]
        public void CleanAppsKeepsOnlyTheGuidEmptyRows()
        {
            Db.Insert(new Tables.Customer { OID = Guid.NewGuid(), LastName = "ΠΑΠΑΔΟΠΟΥΛΟΣ" });
            Db.Insert(new Tables.Appointment { OID = Guid.NewGuid(), DoDate = DateTime.Today });
            Db.Insert(new Tables.Address { OID = Guid.NewGuid(), DESCRIPTION = "ΑΠΟΘΗΚΗ" });
            // An Incoming row with default fields, which the clean must remove along with the
            // others.
            Db.Insert(new Tables.Incoming());

            Assert.True(Helper.dbHelper.CleanApps());

            Assert.Equal(0, Count("Customer") + Count("Appointment") + Count("Incoming"));
            // Address must end with exactly one row, the Guid.Empty one, so the inserted address
            // was removed.
            Assert.Equal(Guid.Empty, Db.Table<Tables.Address>().Single().OID);
        }

        [Fact]
        public void AServerThatCannotBeReachedGivesTheErrorAndLeavesTheTable()
        {
            int trucks = Count("Truck");
            Exception error = null;
            // Captures the Error of the TrucksCompleted event, which is the only way this test
            // sees the failure.
            void Record(object s, TrucksCompletedEventArgs e) => error = e.Error;
            try
            {
                // Points the client at a free port where nothing listens; finally always points it
                // back at the fixture's port so later tests reach the server again.
                AppFixture.UseServer(AppFixture.FreePort());
                Helper.Deliveries.TrucksCompleted += Record;
                AppFixture.Download(OnComplete.Deliveries_TrucksCompleted);
            }
            finally
            {
                AppFixture.UseServer(app.Port);
            }

            // The error must be a WebException or a subtype of it, and the Truck count must be the
            // one taken before the failed download.
            Assert.IsAssignableFrom<System.Net.WebException>(error);
            Assert.Equal(trucks, Count("Truck"));
        }

        readonly AppFixture app;

        public DataTests(AppFixture app)
        {
            this.app = app;
        }
    }
}
