/*
 * Keeps a local SQLite database on the device: it opens the file on first use, creates the tables
 * and seeds placeholder rows, serves filtered lists, deletes old or unwanted rows, and stores data
 * returned by the Deliveries service. Reading db opens the connection and runs CreateDatabase,
 * which gives most tables a row keyed by Guid.Empty that the delete methods keep. CleanPreviews
 * prunes appointments according to a setting and then asks Deliveries for rolls, which the handler
 * in OnComplete writes into the Roll table. The static members read the shared
 * AlsaTix.Library.Helper.dbHelper instance and Android string-array resources, and cache the
 * resource lists after the first read.
 */
using Android.Content;
using Android.Media;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using AlsaTix.Data.Tables;
using AlsaTix.Library;

namespace AlsaTix.Library.Data
{
    public class Helper
    {

        /// <summary>
        /// Stem of the database file name; db appends ".db3", so the file is AlsaTixDB.db3 in the
        /// MyDocuments folder.
        /// </summary>
        private string _dbName = "AlsaTixDB";

        public string dbName { get { return _dbName; } }

        private string[] Excluded = new string[] { "Created", "Number", "MainService", "Keeping", "Advance", "Discount", "PrintDate" };

        /// <summary>
        /// The open connection. It is null before the first read of db and again after Close, and
        /// db reopens it whenever it is null.
        /// </summary>
        private SQLiteConnection _db;

        /// <summary>
        /// Opens the connection on first read and creates and seeds the schema in the same step.
        /// The second constructor argument tells SQLite-net to store DateTime columns as ticks.
        /// </summary>
        public SQLiteConnection db
        {
            get
            {
                if (object.Equals(_db, null))
                {
                    try
                    {
                        string dpPath = (System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), string.Format("{0}.db3", dbName)));
                        // _db is assigned before CreateDatabase runs because CreateDatabase reads
                        // db itself. If _db were still null, that read would enter this branch
                        // again and recurse.
                        _db = new SQLiteConnection(dpPath, true);
                        // If CreateDatabase throws, the catch below runs but _db stays set. Later
                        // reads then return the open connection without seeding again, until Close
                        // clears it.
                        CreateDatabase();
                    }
                    catch (Exception x)
                    {
                        // On failure the default notification sound plays and an alert shows the
                        // exception message. If the connection itself could not be opened, _db is
                        // still null and the caller receives null.
                        Android.Net.Uri notification = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
                        Ringtone r = RingtoneManager.GetRingtone(Android.App.Application.Context, notification);
                        r.Play();
                        Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(Android.App.Application.Context);
                        // The Ok handler returns at once, so the button only closes the dialog.
                        builder.SetNegativeButton("Ok", new EventHandler<DialogClickEventArgs>(delegate(Object a, DialogClickEventArgs b) { return; }));
                        Android.App.AlertDialog dialog = builder.Create();
                        dialog.SetTitle("Failure");
                        dialog.SetMessage(x.Message);
                        dialog.Show();
                    }
                }
                return _db;
            }
        }

        /// <summary>
        /// Closes and disposes the connection, then clears _db so the next read of db opens the
        /// file again and reruns CreateDatabase. If no connection is open, reading db here first
        /// opens one and runs CreateDatabase, and only then closes it.
        /// </summary>
        public void Close()
        {
            db.Close();
            db.Dispose();
            _db = null;
        }

        private System.Reflection.Assembly DataAssemply
        {
            get { return System.Reflection.Assembly.GetExecutingAssembly(); }
        }

        private Context Context;

        /// <summary>
        /// Only stores the context, which AppTypes uses to read resources. The database is not
        /// opened until db is first read.
        /// </summary>
        public Helper(Context context)
        {
            Context = context;
        }

        /// <summary>
        /// Creates each table through SQLite-net, then inserts a placeholder row with OID
        /// Guid.Empty into each table that lacks one. Every insert is guarded by Find, so running
        /// this on every open adds nothing once the placeholders exist. Shelf, Appointment,
        /// Customer, Incoming, Roll, Backup, PrintLog and Payment get no placeholder.
        /// </summary>
        private void CreateDatabase()
        {
            try
            {
                // CreateTable creates a table only when it is missing; its result is discarded.
                _ = db.CreateTable<Company>();
                _ = db.CreateTable<Branch>();
                _ = db.CreateTable<Advertisement>();
                _ = db.CreateTable<Categorie>();
                _ = db.CreateTable<Color>();
                _ = db.CreateTable<Quality>();
                _ = db.CreateTable<Serie>();
                _ = db.CreateTable<DocumentType>();
                _ = db.CreateTable<Floor>();
                _ = db.CreateTable<Profession>();
                _ = db.CreateTable<Region>();
                _ = db.CreateTable<Shelf>();
                _ = db.CreateTable<Size>();
                _ = db.CreateTable<TaxOffice>();
                _ = db.CreateTable<AlsaTix.Data.Tables.Truck>();
                _ = db.CreateTable<Route>();
                _ = db.CreateTable<AlsaTix.Data.Tables.Appointment>();
                _ = db.CreateTable<AlsaTix.Data.Tables.Address>();
                _ = db.CreateTable<AlsaTix.Data.Tables.Customer>();
                _ = db.CreateTable<Incoming>();
                _ = db.CreateTable<Roll>();
                _ = db.CreateTable<Backup>();
                _ = db.CreateTable<Warehouse>();
                _ = db.CreateTable<Collaborator>();
                _ = db.CreateTable<Service>();
                _ = db.CreateTable<Pricelist>();
                _ = db.CreateTable<Price>();
                _ = db.CreateTable<PaymentMethod>();
                _ = db.CreateTable<CarpetRemark>();
                _ = db.CreateTable<PrintLog>();
                _ = db.CreateTable<Viva>();
                _ = db.CreateTable<Payment>();
            }
            catch (Exception x)
            {
                throw x;
            }


            // The Company placeholder is inserted before the Branch placeholder, whose Company
            // field holds Guid.Empty and so refers to this row.
            if (object.Equals(db.Find<Company>(Guid.Empty), null))
            {
                Company c = new Company()
                {
                    OID = Guid.Empty,
                    CODE = "000",
                    Sort = 0,
                    DESCRIPTION = "--",
                    Created = DateTime.Now,
                    Updated = DateTime.Now,
                    ENABLED = true
                };
                db.Insert(c);
            }
            if (object.Equals(db.Find<Branch>(Guid.Empty), null))
            {
                Branch b = new Branch()
                {
                    Company = Guid.Empty,
                    OID = Guid.Empty,
                    CODE = "000",
                    Sort = 0,
                    DESCRIPTION = "--",
                    ENABLED = true,
                    Created = DateTime.Now,
                    Updated = DateTime.Now
                };
                db.Insert(b);
            }
            // The Advertisement placeholder has empty header texts and PrintHeaders turned off.
            if (object.Equals(db.Find<Advertisement>(Guid.Empty), null))
            {
                Advertisement b = new Advertisement()
                {
                    OID = Guid.Empty,
                    CODE = "000",
                    Sort = 0,
                    DESCRIPTION = "--",
                    ENABLED = true,
                    Created = DateTime.Now,
                    Updated = DateTime.Now,
                    Header1 = "",
                    Header2 = "",
                    PrintHeaders = false
                };
                db.Insert(b);
            }
            // Categorie stores Sizes and Qualities as text; its placeholder sets both to "0" and
            // its Type to 0.
            if (object.Equals(db.Find<Categorie>(Guid.Empty), null))
            {
                Categorie c = new Categorie
                {
                    OID = Guid.Empty,
                    CODE = "000",
                    Sort = 0,
                    DESCRIPTION = "--",
                    ENABLED = true,
                    Sizes = "0",
                    Qualities = "0",
                    Type = 0,
                    Created = DateTime.Now,
                    Updated = DateTime.Now
                };
                db.Insert(c);
            }
            if (object.Equals(db.Find<Quality>(Guid.Empty), null))
            {
                Quality q = new Quality
                {
                    OID = Guid.Empty,
                    CODE = "000",
                    Sort = 0,
                    DESCRIPTION = "--",
                    ENABLED = true,
                    Created = DateTime.Now,
                    Updated = DateTime.Now
                };
                db.Insert(q);
            }
            // The Floor placeholder is the row that the Address placeholder further down points at
            // through Floor = Guid.Empty.
            if (object.Equals(db.Find<Floor>(Guid.Empty), null))
            {
                Floor f = new Floor()
                {
                    OID = Guid.Empty,
                    DESCRIPTION = "--",
                    ENABLED = true,
                    Created = DateTime.Now,
                    Updated = DateTime.Now
                };
                db.Insert(f);
            }
            if (object.Equals(db.Find<Region>(Guid.Empty), null))
            {
                // The Region placeholder points at the Warehouse placeholder, which is inserted
                // further down, through Warehouse = Guid.Empty.
                Region r = new Region()
                {
                    OID = Guid.Empty,
                    DESCRIPTION = "--",
                    ENABLED = true,
                    Warehouse = Guid.Empty,
                    Created = DateTime.Now,
                    Updated = DateTime.Now
                };
                db.Insert(r);
            }
            if (object.Equals(db.Find<AlsaTix.Data.Tables.Truck>(Guid.Empty), null))
            {
                // Clean resets Settings.Truck to the string form of Guid.Empty, which matches this
                // row's OID.
                AlsaTix.Data.Tables.Truck r = new AlsaTix.Data.Tables.Truck()
                {
                    OID = Guid.Empty,
                    DESCRIPTION = "--",
                    ENABLED = true,
                    Plate = "0000",
                    Created = DateTime.Now,
                    Updated = DateTime.Now
                };
                db.Insert(r);
            }
            if (object.Equals(db.Find<TaxOffice>(Guid.Empty), null))
            {
                TaxOffice t = new TaxOffice()
                {
                    OID = Guid.Empty,
                    DESCRIPTION = "--",
                    ENABLED = true,
                    Created = DateTime.Now,
                    Updated = DateTime.Now
                };
                db.Insert(t);
            }
            // The Route, Profession, TaxOffice, Pricelist and PaymentMethod placeholders carry
            // only a description, the enabled flag and timestamps, with no CODE set.
            if (object.Equals(db.Find<Route>(Guid.Empty), null))
            {
                Route r = new Route()
                {
                    OID = Guid.Empty,
                    DESCRIPTION = "--",
                    ENABLED = true,
                    Created = DateTime.Now,
                    Updated = DateTime.Now
                };
                db.Insert(r);
            }
            if (object.Equals(db.Find<Profession>(Guid.Empty), null))
            {
                Profession r = new Profession()
                {
                    OID = Guid.Empty,
                    DESCRIPTION = "--",
                    ENABLED = true,
                    Created = DateTime.Now,
                    Updated = DateTime.Now
                };
                db.Insert(r);
            }
            // The Collaborator and Warehouse placeholders each carry a colour in "#RRGGBB" form,
            // set to black.
            if (object.Equals(db.Find<Collaborator>(Guid.Empty), null))
            {
                Collaborator c = new Collaborator()
                {
                    OID = Guid.Empty,
                    CODE = "000",
                    DESCRIPTION = "ΑΠΟΘΗΚΗ",
                    ENABLED = true,
                    Created = DateTime.Now,
                    Updated = DateTime.Now,
                    COLOR = "#000000"
                };
                db.Insert(c);
            }
            if (object.Equals(db.Find<Warehouse>(Guid.Empty), null))
            {
                Warehouse w = new Warehouse()
                {
                    OID = Guid.Empty,
                    CODE = "000",
                    DESCRIPTION = "ΒΑΣΙΚΗ",
                    ENABLED = true,
                    Color = "#000000",
                    Created = DateTime.Now,
                    Updated = DateTime.Now
                };
                db.Insert(w);
            }
            if (object.Equals(db.Find<Service>(Guid.Empty), null))
            {
                // The Service placeholder has Type 0, which neither Services (Type 1) nor Repairs
                // (Types 2 and 3) selects by type. It appears in both lists only through their OID
                // test.
                Service s = new Service()
                {
                    OID = Guid.Empty,
                    CODE = "000",
                    DESCRIPTION = "ΑΓΝΩΣΤΗ",
                    ENABLED = true,
                    Type = 0,
                    Created = DateTime.Now,
                    Updated = DateTime.Now
                };
                db.Insert(s);
            }
            if (object.Equals(db.Find<Size>(Guid.Empty), null))
            {
                Size s = new Size()
                {
                    OID = Guid.Empty,
                    CODE = "000",
                    DESCRIPTION = "ΑΓΝΩΣΤΟ",
                    ENABLED = true,
                    Created = DateTime.Now,
                    Updated = DateTime.Now
                };
                db.Insert(s);
            }
            if (object.Equals(db.Find<Color>(Guid.Empty), null))
            {
                Color c = new Color()
                {
                    OID = Guid.Empty,
                    CODE = "000",
                    DESCRIPTION = "ΑΓΝΩΣΤΟ",
                    ENABLED = true,
                    Created = DateTime.Now,
                    Updated = DateTime.Now
                };
                db.Insert(c);
            }
            if (object.Equals(db.Find<Pricelist>(Guid.Empty), null))
            {
                Pricelist p = new Pricelist()
                {
                    OID = Guid.Empty,
                    DESCRIPTION = "--",
                    ENABLED = true,
                    Created = DateTime.Now,
                    Updated = DateTime.Now
                };
                db.Insert(p);
            }
            if (object.Equals(db.Find<PaymentMethod>(Guid.Empty), null))
            {
                PaymentMethod p = new PaymentMethod()
                {
                    OID = Guid.Empty,
                    DESCRIPTION = "--",
                    ENABLED = true,
                    Created = DateTime.Now,
                    Updated = DateTime.Now
                };
                db.Insert(p);
            }
            if (object.Equals(db.Find<CarpetRemark>(Guid.Empty), null))
            {
                CarpetRemark p = new CarpetRemark()
                {
                    OID = Guid.Empty,
                    CODE = "000",
                    DESCRIPTION = "ΑΓΝΩΣΤΗ",
                    ENABLED = true,
                    Created = DateTime.Now,
                    Updated = DateTime.Now
                };
                db.Insert(p);
            }
            if (object.Equals(db.Find<AlsaTix.Data.Tables.Address>(Guid.Empty), null))
            {
                // The Address placeholder belongs to the Customer placeholder (Customer =
                // Guid.Empty) and points at the Region and Floor placeholders. Unlike the other
                // placeholders, it sets no ENABLED, Created or Updated value here.
                AlsaTix.Data.Tables.Address a = new AlsaTix.Data.Tables.Address() { OID = Guid.Empty, Customer = Guid.Empty, DESCRIPTION = "ΕΔΡΑ ΠΕΛΑΤΗ", Name = "", Region = Guid.Empty, AreaCode = "00000", Lat = "0", Lon = "0", Floor = Guid.Empty };
                db.Insert(a);
            }
            if (object.Equals(db.Find<Serie>(Guid.Empty), null))
            {
                // The Serie placeholder's CODE is "--" rather than the "000" used by most other
                // placeholders.
                Serie s = new Serie() { OID = Guid.Empty, CODE = "--", DESCRIPTION = "ΑΓΝΩΣΤΗ", ENABLED = true, Created = DateTime.Now, Updated = DateTime.Now };
                db.Insert(s);
            }
            if (object.Equals(db.Find<DocumentType>(Guid.Empty), null))
            {
                // The DocumentType placeholder has a first footer line of text, and an empty
                // second footer and terms.
                DocumentType d = new DocumentType() { OID = Guid.Empty, CODE = "000", DESCRIPTION = "ΑΓΝΩΣΤΗ", ENABLED = true, Created = DateTime.Now, Updated = DateTime.Now, FirstFooter = "Ευχαριστούμε που μας επιλέξατε", SecondFooter = "", Terms = "" };
                db.Insert(d);
            }

            if (object.Equals(db.Find<Price>(Guid.Empty), null))
            {
                // The Price placeholder points at the Guid.Empty rows of Pricelist, Categorie,
                // Quality, Service and Size, all seeded above, with zero prices.
                Price p = new Price()
                {
                    OID = Guid.Empty,
                    CODE = "000",
                    DESCRIPTION = "ΑΓΝΩΣΤΗ",
                    ENABLED = true,
                    Created = DateTime.Now,
                    Updated = DateTime.Now,
                    Pricelist = Guid.Empty,
                    Category = Guid.Empty,
                    Quality = Guid.Empty,
                    Service = Guid.Empty,
                    Size = Guid.Empty,
                    Unit = 0,
                    Counter = 0,
                    CleaningPrice = Decimal.Zero,
                    KeepingPrice = Decimal.Zero,
                    Sort = 0
                };
                db.Insert(p);
                // The Viva placeholder sits inside the Price branch, so it is added only in the
                // run that adds the Price placeholder. A database that already has that Price row
                // but lacks the Viva row does not get it.
                if (object.Equals(db.Find<Viva>(Guid.Empty), null))
                {
                    Viva v = new Viva()
                    {
                        OID = Guid.Empty,
                        Created = DateTime.Now,
                        Updated = DateTime.Now,
                        Counter = 0,
                        Sort = 0,
                        Delivery = Guid.Empty,
                        Result = ""
                    };
                    db.Insert(v);
                }
            }
        }

        /// <summary>
        /// Αφαιρεση παρτιδων
        /// </summary>
        /// <returns></returns>
        public bool Clean()
        {
            // Removes every row except the Guid.Empty placeholders from the reference tables,
            // print logs, Viva and payments, so records that point at a placeholder still find it.
            // Appointments, addresses, customers and incoming rows are left to CleanApps, and
            // Backup is not touched here. The deletes do not run in a transaction: if one throws,
            // the earlier deletes stay done and false is returned.
            try
            {
                db.Table<PrintLog>().Delete(x => x.OID != Guid.Empty);
                db.Table<Pricelist>().Delete(x => x.OID != Guid.Empty);
                db.Table<Price>().Delete(x => x.OID != Guid.Empty);
                db.Table<Categorie>().Delete(x => x.OID != Guid.Empty);
                db.Table<Quality>().Delete(x => x.OID != Guid.Empty);
                db.Table<Color>().Delete(x => x.OID != Guid.Empty);
                db.Table<Size>().Delete(x => x.OID != Guid.Empty);
                db.Table<Service>().Delete(x => x.OID != Guid.Empty);
                db.Table<CarpetRemark>().Delete(x => x.OID != Guid.Empty);
                db.Table<Floor>().Delete(x => x.OID != Guid.Empty);
                db.Table<Profession>().Delete(x => x.OID != Guid.Empty);
                db.Table<Roll>().Delete(x => x.OID != Guid.Empty);
                db.Table<Route>().Delete(x => x.OID != Guid.Empty);
                db.Table<AlsaTix.Data.Tables.Truck>().Delete(x => x.OID != Guid.Empty);
                db.Table<Shelf>().Delete(x => x.OID != Guid.Empty);
                db.Table<Region>().Delete(x => x.OID != Guid.Empty);
                db.Table<TaxOffice>().Delete(x => x.OID != Guid.Empty);
                db.Table<Collaborator>().Delete(x => x.OID != Guid.Empty);
                db.Table<Warehouse>().Delete(x => x.OID != Guid.Empty);
                db.Table<Advertisement>().Delete(x => x.OID != Guid.Empty);
                db.Table<Branch>().Delete(x => x.OID != Guid.Empty);
                db.Table<Company>().Delete(x => x.OID != Guid.Empty);
                db.Table<DocumentType>().Delete(x => x.OID != Guid.Empty);
                db.Table<Serie>().Delete(x => x.OID != Guid.Empty);
                db.Table<PaymentMethod>().Delete(x => x.OID != Guid.Empty);
                db.Table<Viva>().Delete(x => x.OID != Guid.Empty);
                db.Table<Payment>().Delete(x => x.OID != Guid.Empty);
                // The settings that select a truck and a default service are pointed back at the
                // placeholders, because the rows they named have just been deleted.
                Settings.Truck = "00000000-0000-0000-0000-000000000000";
                Settings.DefaultService = Guid.Empty;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Empties PrintLog except for any Guid.Empty row. It returns false instead of throwing if
        /// the delete fails.
        /// </summary>
        public bool CleanLogs()
        {
            try
            {
                db.Table<PrintLog>().Delete(x => x.OID != Guid.Empty);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Removes incoming rows, appointments, addresses and customers, but keeps Guid.Empty rows
        /// such as the Address placeholder from CreateDatabase. As in Clean, a failure partway
        /// leaves the earlier deletes in place and returns false.
        /// </summary>
        public bool CleanApps()
        {
            try
            {
                db.Table<Incoming>().Delete(x => x.OID != Guid.Empty);
                db.Table<AlsaTix.Data.Tables.Appointment>().Delete(x => x.OID != Guid.Empty);
                db.Table<AlsaTix.Data.Tables.Address>().Delete(x => x.OID != Guid.Empty);
                db.Table<AlsaTix.Data.Tables.Customer>().Delete(x => x.OID != Guid.Empty);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Deletes appointments older than the cutoff chosen by Settings.dbCleaning, then removes
        /// incoming rows and customers left without an appointment, and finally asks the Deliveries
        /// service for the truck's rolls. It returns true once the request is sent, before the
        /// rolls arrive; OnComplete.Deliveries_GetRollsCompleted stores them later. HasPreviews
        /// applies the same cutoffs without deleting, so the two switches must be changed together.
        /// </summary>
        public bool CleanPreviews()
        {

            try
            {
                // The stored setting is cast to dbCleaning. A value that matches no case reaches
                // default, which returns false before any delete or service call.
                dbCleaning c = (dbCleaning)Settings.dbCleaning;
                // The first days of this month and of this year, computed before the queries,
                // which SQLite-net translates with the dates as parameters.
                DateTime month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), year = new DateTime(DateTime.Today.Year, 1, 1);

                switch (c)
                {
                    // Dayly keeps today's appointments. DateTime.Today is midnight, so an
                    // appointment dated today at 09:00 stays and one dated yesterday is deleted.
                    case dbCleaning.Dayly: db.Table<AlsaTix.Data.Tables.Appointment>().Delete(x => x.DoDate < DateTime.Today); break;
                    // Weekly uses the same cutoff as Dayly but deletes only when today is Monday;
                    // on a Monday, everything dated up to Sunday goes. On other days no
                    // appointment is deleted, yet the orphan deletes and the roll request below
                    // still run.
                    case dbCleaning.Weekly: if (DateTime.Today.DayOfWeek == DayOfWeek.Monday) db.Table<AlsaTix.Data.Tables.Appointment>().Delete(x => x.DoDate < DateTime.Today); break;
                    // Monthly removes what is dated before the first day of this month, yearly
                    // what is dated before 1 January of this year.
                    case dbCleaning.Monthly: db.Table<AlsaTix.Data.Tables.Appointment>().Delete(x => x.DoDate < month); break;
                    // Example: on the 15th of a month, Monthly keeps appointments dated from the
                    // 1st of that month, and Yearly keeps those dated from 1 January.
                    case dbCleaning.Yearly: db.Table<AlsaTix.Data.Tables.Appointment>().Delete(x => x.DoDate < year); break;
                    default: return false;
                }


                // Q0 and Q1 run after the appointment delete so that they also catch the incoming
                // rows and customers whose appointments were just removed. Under SQL's NOT IN
                // rule, a NULL in the subquery's column makes the test unknown for every row, and
                // the statement then deletes nothing.
                string Q0 = string.Format(@"Delete from Incoming where Appointment not in (select oid from appointment)");
                // Addresses are not pruned here, so a removed customer's addresses stay until
                // CleanApps runs.
                string Q1 = string.Format("Delete from customer where oid not in (select Customer from appointment)");

                // SQLite matches table and column names regardless of case, so "appointment" and
                // "oid" in the raw SQL reach the tables and columns that SQLite-net created.
                db.Execute(Q0);
                db.Execute(Q1);

                // The handler is detached before it is attached, so repeated calls do not stack
                // subscriptions on the shared Deliveries client; it stays to receive the rolls.
                AlsaTix.Library.Helper.Deliveries.GetRollsCompleted -= OnComplete.Deliveries_GetRollsCompleted;
                AlsaTix.Library.Helper.Deliveries.GetRollsCompleted += OnComplete.Deliveries_GetRollsCompleted;
                // The truck id comes from Settings.Truck, which Clean resets to the placeholder's
                // id. The new object is passed as the asynchronous call's user state.
                AlsaTix.Library.Helper.Deliveries.GetRollsAsync(Settings.Truck, AlsaTix.Library.Helper.DID, new object());

                return true;
            }
            catch (Exception x)
            {
                // On any failure the error is shown and the handler is detached. Removing a
                // handler that was never attached does nothing, so this also works when the
                // exception came before the subscription.
                AlsaTix.Library.Helper.ErrorMessage("Καθαρισμός", x.Message, false);
                AlsaTix.Library.Helper.Deliveries.GetRollsCompleted -= OnComplete.Deliveries_GetRollsCompleted;
                return false;
            }
        }
        public event EventHandler<WebSuncCompleteEventArgs> OnWebSuncComplete;
        /// <summary>
        /// The event's delegate is copied into a local before the null check, so a subscriber
        /// leaving between the check and the call cannot cause a call on null.
        /// </summary>
        protected virtual void OnWebSyncReached(WebSuncCompleteEventArgs o) { EventHandler<WebSuncCompleteEventArgs> handler = OnWebSuncComplete; if (handler != null) { handler(this, o); } }

        /// <summary>
        /// Event data for OnWebSuncComplete: an integer Threshold and the TimeReached time, both
        /// filled in by whoever raises the event.
        /// </summary>
        public class WebSuncCompleteEventArgs : EventArgs
        {
            public int Threshold { get; set; }
            public DateTime TimeReached { get; set; }
        }

        /// <summary>
        /// Τελευταια αλλαγη υποδομης
        /// </summary>
        /// <returns></returns>
        public static DateTime InfraChange()
        {
            // Returns the latest Created or Updated time across nineteen reference tables. For
            // each table, the Created and Updated columns are combined and the largest value kept;
            // the largest of the nineteen values is returned. Example: a company updated at 10:00
            // and a price created at 11:30 give 11:30. Route, Service, Pricelist, PaymentMethod
            // and Viva are not included.
            List<DateTime> list = new List<DateTime>();
            try
            {
                // InfraChange is static, so it reads the connection of the shared dbHelper.
                // Opening that connection here would also run CreateDatabase.
                SQLiteConnection db = AlsaTix.Library.Helper.dbHelper.db;
                // Max throws on an empty sequence. Each of these tables gets a Guid.Empty row in
                // CreateDatabase that the clean methods keep, so these sequences are normally not
                // empty.
                var cCompanyCreated = (from x in db.Table<Company>() select x.Created).Union(from x in db.Table<Company>() select x.Updated).Max();
                var cBranchCreated = (from x in db.Table<Branch>() select x.Created).Union(from x in db.Table<Branch>() select x.Updated).Max();
                var cAddressCreated = (from x in db.Table<AlsaTix.Data.Tables.Address>() select x.Created).Union(from x in db.Table<AlsaTix.Data.Tables.Address>() select x.Updated).Max();
                var cAdvertCreated = (from x in db.Table<Advertisement>() select x.Created).Union(from x in db.Table<Advertisement>() select x.Updated).Max();
                var cCarpetRemarkCreated = (from x in db.Table<CarpetRemark>() select x.Created).Union(from x in db.Table<CarpetRemark>() select x.Updated).Max();
                var cCategoryCreated = (from x in db.Table<Categorie>() select x.Created).Union(from x in db.Table<Categorie>() select x.Updated).Max();
                var cCollaboratorCreated = (from x in db.Table<Collaborator>() select x.Created).Union(from x in db.Table<Collaborator>() select x.Updated).Max();
                var cColorCreated = (from x in db.Table<Color>() select x.Created).Union(from x in db.Table<Color>() select x.Updated).Max();
                var cDocTypeCreated = (from x in db.Table<DocumentType>() select x.Created).Union(from x in db.Table<DocumentType>() select x.Updated).Max();
                var cSerieCreated = (from x in db.Table<Serie>() select x.Created).Union(from x in db.Table<Serie>() select x.Updated).Max();
                var cFloorCreated = (from x in db.Table<Floor>() select x.Created).Union(from x in db.Table<Floor>() select x.Updated).Max();
                var cProfessionCreated = (from x in db.Table<Profession>() select x.Created).Union(from x in db.Table<Profession>() select x.Updated).Max();
                var cQualityCreated = (from x in db.Table<Quality>() select x.Created).Union(from x in db.Table<Quality>() select x.Updated).Max();
                var cRegionCreated = (from x in db.Table<Region>() select x.Created).Union(from x in db.Table<Region>() select x.Updated).Max();
                var cSizeCreated = (from x in db.Table<Size>() select x.Created).Union(from x in db.Table<Size>() select x.Updated).Max();
                var cTaxCreated = (from x in db.Table<TaxOffice>() select x.Created).Union(from x in db.Table<TaxOffice>() select x.Updated).Max();
                var cTruckCreated = (from x in db.Table<AlsaTix.Data.Tables.Truck>() select x.Created).Union(from x in db.Table<AlsaTix.Data.Tables.Truck>() select x.Updated).Max();
                var cWarehouseCreated = (from x in db.Table<Warehouse>() select x.Created).Union(from x in db.Table<Warehouse>() select x.Updated).Max();
                var cPriceCreated = (from x in db.Table<Price>() select x.Created).Union(from x in db.Table<Price>() select x.Updated).Max();
                list.Add(cCompanyCreated);
                list.Add(cBranchCreated);
                list.Add(cAddressCreated);
                list.Add(cAdvertCreated);
                list.Add(cCarpetRemarkCreated);
                list.Add(cCategoryCreated);
                list.Add(cCollaboratorCreated);
                list.Add(cColorCreated);
                list.Add(cDocTypeCreated);
                list.Add(cSerieCreated);
                list.Add(cFloorCreated);
                list.Add(cProfessionCreated);
                list.Add(cQualityCreated);
                list.Add(cRegionCreated);
                list.Add(cSizeCreated);
                list.Add(cTaxCreated);
                list.Add(cTruckCreated);
                list.Add(cWarehouseCreated);
                list.Add(cPriceCreated);
                return list.Max();
            }
            catch (Exception x)
            {
                // The message is written to the Android error log before the fallback return.
                Android.Util.Log.Error(null, x.Message);
                return list.Max();
            }

        }

        public bool CreateIfNotExist(Object Source, Object Targer)
        {
            return false;
        }

        /// <summary>
        /// True when any appointment is dated before today, whatever the cleaning setting says. The
        /// matching rows are loaded into a list only to count them.
        /// </summary>
        public bool isDirty()
        {
            return db.Table<AlsaTix.Data.Tables.Appointment>().Where(a => a.DoDate < DateTime.Today).ToList().Count > 0;
        }

        /// <summary>
        /// Reports whether CleanPreviews would delete any appointment now, using the same setting
        /// and cutoffs. Weekly answers false on every day except Monday. Errors are shown to the
        /// user and give false.
        /// </summary>
        public bool HasPreviews()
        {
            try
            {
                dbCleaning c = (dbCleaning)Settings.dbCleaning;
                DateTime month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), year = new DateTime(DateTime.Today.Year, 1, 1);

                switch (c)
                {
                    case dbCleaning.Dayly: return db.Table<AlsaTix.Data.Tables.Appointment>().Where(x => x.DoDate < DateTime.Today).Count() > 0;
                    case dbCleaning.Weekly: if (DateTime.Today.DayOfWeek == DayOfWeek.Monday) return db.Table<AlsaTix.Data.Tables.Appointment>().Where(x => x.DoDate < DateTime.Today).Count() > 0; return false;
                    case dbCleaning.Monthly: return db.Table<AlsaTix.Data.Tables.Appointment>().Where(x => x.DoDate < month).Count() > 0;
                    case dbCleaning.Yearly: return db.Table<AlsaTix.Data.Tables.Appointment>().Where(x => x.DoDate < year).Count() > 0;
                    default: return false;
                }
            }
            catch (Exception x)
            {
                AlsaTix.Library.Helper.ErrorMessage("Καθαρισμός δεδομένων", x.Message, false);
                return false;
            }
        }

        /// <summary>
        /// Built once per Helper from resources and reused for the life of that instance.
        /// </summary>
        private List<AppTypes> _AppTypes;

        public List<AppTypes> AppTypes
        {
            get
            {
                if (object.Equals(_AppTypes, null))
                {
                    _AppTypes = new List<AppTypes>();
                    // apptypekeys and apptypes are parallel arrays, read through the Context
                    // passed to the constructor.
                    string[] IDs = Context.Resources.GetStringArray(Resource.Array.apptypekeys);
                    string[] names = Context.Resources.GetStringArray(Resource.Array.apptypes);
                    foreach (string s in IDs)
                    {
                        Int16 d;
                        // Each key is parsed as Int16 and used both as the OID and as an index
                        // into names; keys "0", "1", "2" with three names pair each key with the
                        // name at that position. A key that does not parse becomes 0 and takes
                        // names[0]. A negative key, or one at or beyond names.Length, throws
                        // IndexOutOfRangeException.
                        Int16.TryParse(s, out d);
                        _AppTypes.Add(new AppTypes() { OID = d, DESCRIPTION = names[d] });
                    }
                }
                return _AppTypes;
            }
        }





        /// <summary>
        /// Each read queries the table again. It returns the enabled rows plus the Guid.Empty
        /// placeholder whether or not the placeholder is enabled, ordered by Sort. Qualities,
        /// Colors and Sizes below use the same filter.
        /// </summary>
        public List<AlsaTix.Data.Tables.Categorie> Categories
        {
            get
            {
                return db.Table<AlsaTix.Data.Tables.Categorie>().Where(c => c.OID == Guid.Empty || c.ENABLED == true).OrderBy(x => x.Sort).ToList();
            }
        }

        public List<AlsaTix.Data.Tables.Quality> Qualities
        {
            get
            {
                return db.Table<AlsaTix.Data.Tables.Quality>().Where(c => c.OID == Guid.Empty || c.ENABLED == true).OrderBy(x => x.Sort).ToList();
            }
        }

        public List<AlsaTix.Data.Tables.Color> Colors
        {
            get
            {
                return db.Table<AlsaTix.Data.Tables.Color>().Where(c => c.OID == Guid.Empty || c.ENABLED == true).OrderBy(x => x.Sort).ToList();
            }
        }

        public List<AlsaTix.Data.Tables.Size> Sizes
        {
            get
            {
                return db.Table<AlsaTix.Data.Tables.Size>().Where(c => c.OID == Guid.Empty || c.ENABLED == true).OrderBy(x => x.Sort).ToList();
            }
        }

        public List<AlsaTix.Data.Tables.Service> Services
        {
            get
            {
                // Here the placeholder must also be enabled, because ENABLED applies to both sides
                // of the OR. Apart from the placeholder, only Type 1 rows are kept.
                return db.Table<AlsaTix.Data.Tables.Service>().Where(c => (c.OID == Guid.Empty || c.Type == 1) && c.ENABLED == true).OrderBy(x => x.Sort).ToList();
            }
        }

        public List<AlsaTix.Data.Tables.Service> Repairs
        {
            get
            {
                // Repairs takes Types 2 and 3 under the same enabled rule; GetRepairs looks its
                // IDs up in this list.
                return db.Table<AlsaTix.Data.Tables.Service>().Where(c => (c.OID == Guid.Empty || c.Type == 2 || c.Type == 3) && c.ENABLED == true).OrderBy(x => x.Sort).ToList();
            }
        }

        private static List<String> _Months;

        /// <summary>
        /// Shared by all instances and read through the application context. Index 0 is "--", so
        /// when the resource lists the twelve months in order, month n sits at index n; the third
        /// month is at index 3.
        /// </summary>
        public static List<String> Months
        {
            get
            {
                if (object.Equals(_Months, null))
                {
                    _Months = new List<String>();
                    _Months.Add("--");
                    _Months.AddRange(Android.App.Application.Context.Resources.GetStringArray(Resource.Array.months).ToList<string>());
                }
                return _Months;
            }
        }

        private static Dictionary<AppStatus, string> _Statuses;

        /// <summary>
        /// ΛΙΣΤΑ ΜΕ ΚΑΤΑΣΤΑΣΕΙΣ
        /// </summary>
        public static Dictionary<AppStatus, String> Statuses
        {
            get
            {
                if (object.Equals(_Statuses, null))
                {
                    _Statuses = new Dictionary<AppStatus, string>();
                    string[] t = Android.App.Application.Context.Resources.GetStringArray(Resource.Array.statuses);
                    // Each string's key is its position, found with IndexOf, which returns the
                    // first match: ["a","b"] maps 0 to "a" and 1 to "b". A repeated string yields
                    // a key that is already present, and Add then throws ArgumentException.
                    foreach (string s in t) { _Statuses.Add((AppStatus)(t.ToList<string>().IndexOf(s)), s); }
                }
                return _Statuses;
            }
        }

        private static Dictionary<Servicers, string> _Servicers;

        /// <summary>
        /// ΛΙΣΤΑ ΣΥΝΕΡΓΑΤΩΝ
        /// </summary>
        public static Dictionary<Servicers, String> Servicers
        {
            get
            {
                if (object.Equals(_Servicers, null))
                {
                    _Servicers = new Dictionary<Servicers, string>();
                    string[] t = Android.App.Application.Context.Resources.GetStringArray(Resource.Array.servicers);
                    // Servicers keys come from positions in the servicers array in the same way,
                    // and repeated strings have the same effect.
                    foreach (string s in t) { _Servicers.Add((Servicers)(t.ToList<string>().IndexOf(s)), s); }
                }
                return _Servicers;
            }
        }

        private static List<String> _DaysBack;

        public static List<string> DaysBack
        {
            get
            {
                if (object.Equals(_DaysBack, null))
                {
                    _DaysBack = new List<String>();
                    // The values are copied unchanged into a static list that all instances share
                    // after the first read.
                    string[] t = Android.App.Application.Context.Resources.GetStringArray(Resource.Array.backdaysvalues);
                    foreach (String s in t)
                    {
                        _DaysBack.Add(s);
                    }
                }
                return _DaysBack;
            }
        }

        /// <summary>
        /// Completion handlers for the Deliveries service calls. Each one does nothing when the
        /// call reports an error or returns no result; otherwise it writes every returned item into
        /// the matching local table through the shared dbHelper connection. An exception on one
        /// item is swallowed, so the remaining items are still written.
        /// </summary>
        public static class OnComplete
        {
            public static void Deliveries_GetRollsCompleted(object sender, AlsaTix.Deliveries.GetRollsCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    // Rolls are replaced rather than merged: every row except a Guid.Empty one is
                    // deleted first, so rolls missing from the result disappear locally. Because
                    // the table has just been emptied, Find mostly returns null and the insert
                    // branch runs.
                    AlsaTix.Library.Helper.dbHelper.db.Table<AlsaTix.Data.Tables.Roll>().Delete(x => x.OID != Guid.Empty);

                    foreach (AlsaTix.Deliveries.Roll r in e.Result)
                    {
                        try
                        {
                            if (object.Equals(AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Roll>(r.OID), null))
                            {
                                AlsaTix.Data.Tables.Roll n = new AlsaTix.Data.Tables.Roll(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(n);
                            }
                            else
                            {
                                AlsaTix.Data.Tables.Roll n = new AlsaTix.Data.Tables.Roll(r);
                                AlsaTix.Library.Helper.dbHelper.db.Update(n);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }

            /// <summary>
            /// Companies are upserted by OID: Find decides between Insert and Update, and the found
            /// row is then discarded in favour of one built from the server object. Unlike rolls,
            /// local companies missing from the result stay.
            /// </summary>
            public static void Deliveries_CompaniesCompleted(object sender, AlsaTix.Deliveries.CompaniesCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.Company r in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.Company c = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Company>(r.OID);
                            if (object.Equals(c, null))
                            {
                                c = new AlsaTix.Data.Tables.Company(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(c);
                            }
                            else
                            {
                                c = new AlsaTix.Data.Tables.Company(r);
                                // SQLite-net's Update matches the stored row by its primary key,
                                // so the object built from the server replaces it.
                                AlsaTix.Library.Helper.dbHelper.db.Update(c);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }
            /// <summary>
            /// Branches use the same upsert. A returned branch with OID Guid.Empty would overwrite
            /// the placeholder from CreateDatabase, and the same holds in every handler here.
            /// </summary>
            public static void Deliveries_BranchesCompleted(object sender, AlsaTix.Deliveries.BranchesCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.Branch r in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.Branch b = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Branch>(r.OID);
                            if (object.Equals(b, null))
                            {
                                b = new AlsaTix.Data.Tables.Branch(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(b);
                            }
                            else
                            {
                                b = new AlsaTix.Data.Tables.Branch(r);
                                AlsaTix.Library.Helper.dbHelper.db.Update(b);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }

            /// <summary>
            /// Warehouses from the service are written to the local Warehouse table by OID; the
            /// seeded Guid.Empty warehouse stays unless the result contains that OID.
            /// </summary>
            public static void Deliveries_WarehousessCompleted(object sender, AlsaTix.Deliveries.WarehousesCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.Warehouse r in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.Warehouse w = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Warehouse>(r.OID);
                            if (object.Equals(w, null))
                            {
                                w = new AlsaTix.Data.Tables.Warehouse(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(w);
                            }
                            else
                            {
                                w = new AlsaTix.Data.Tables.Warehouse(r);
                                AlsaTix.Library.Helper.dbHelper.db.Update(w);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }

            /// <summary>
            /// Advertisements are upserted the same way, each converted by the table class's
            /// constructor that takes the service type.
            /// </summary>
            public static void Deliveries_AdvertisementCompleted(object sender, AlsaTix.Deliveries.AdvertisementCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.Advertisement a in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.Advertisement ad = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Advertisement>(a.OID);
                            if (object.Equals(ad, null))
                            {
                                ad = new AlsaTix.Data.Tables.Advertisement(a);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(ad);
                            }
                            else
                            {
                                ad = new AlsaTix.Data.Tables.Advertisement(a);
                                AlsaTix.Library.Helper.dbHelper.db.Update(ad);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }

            /// <summary>
            /// Categories written here appear in the Categories list when they are enabled.
            /// </summary>
            public static void Deliveries_CategoriesCompleted(object sender, AlsaTix.Deliveries.CategoriesCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.Categorie r in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.Categorie ct = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Categorie>(r.OID);
                            if (object.Equals(ct, null))
                            {
                                ct = new AlsaTix.Data.Tables.Categorie(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(ct);
                            }
                            else
                            {
                                ct = new AlsaTix.Data.Tables.Categorie(r);
                                AlsaTix.Library.Helper.dbHelper.db.Update(ct);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }

            /// <summary>
            /// Qualities written here appear in the Qualities list when they are enabled.
            /// </summary>
            public static void Deliveries_QualitiesCompleted(object sender, AlsaTix.Deliveries.QualitiesCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.Quality r in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.Quality q = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Quality>(r.OID);
                            if (object.Equals(q, null))
                            {
                                q = new AlsaTix.Data.Tables.Quality(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(q);
                            }
                            else
                            {
                                q = new AlsaTix.Data.Tables.Quality(r);
                                AlsaTix.Library.Helper.dbHelper.db.Update(q);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }


            /// <summary>
            /// Colors written here show up in the Colors list on its next read, because that list
            /// is queried fresh each time.
            /// </summary>
            public static void Deliveries_ColorsCompleted(object sender, AlsaTix.Deliveries.ColorsCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.Color r in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.Color cr = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Color>(r.OID);
                            if (object.Equals(cr, null))
                            {
                                cr = new AlsaTix.Data.Tables.Color(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(cr);
                            }
                            else
                            {
                                cr = new AlsaTix.Data.Tables.Color(r);
                                AlsaTix.Library.Helper.dbHelper.db.Update(cr);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }

            /// <summary>
            /// Sizes written here appear in the Sizes list the same way.
            /// </summary>
            public static void Deliveries_SizesCompleted(object sender, AlsaTix.Deliveries.SizesCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.Size r in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.Size s = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Size>(r.OID);
                            if (object.Equals(s, null))
                            {
                                s = new AlsaTix.Data.Tables.Size(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(s);
                            }
                            else
                            {
                                s = new AlsaTix.Data.Tables.Size(r);
                                AlsaTix.Library.Helper.dbHelper.db.Update(s);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }

            /// <summary>
            /// The Type of each stored service decides whether it appears in Services (Type 1) or
            /// in Repairs (Types 2 and 3).
            /// </summary>
            public static void Deliveries_ServicesCompleted(object sender, AlsaTix.Deliveries.ServicesCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.Service r in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.Service s = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Service>(r.OID);
                            if (object.Equals(s, null))
                            {
                                s = new AlsaTix.Data.Tables.Service(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(s);
                            }
                            else
                            {
                                s = new AlsaTix.Data.Tables.Service(r);
                                AlsaTix.Library.Helper.dbHelper.db.Update(s);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }

            /// <summary>
            /// Carpet remarks returned by the service are merged into CarpetRemark by OID.
            /// </summary>
            public static void Deliveries_CarpetRemarksCompleted(object sender, AlsaTix.Deliveries.CarpetRemarksCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.CarpetRemark r in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.CarpetRemark cr = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.CarpetRemark>(r.OID);
                            if (object.Equals(cr, null))
                            {
                                cr = new AlsaTix.Data.Tables.CarpetRemark(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(cr);
                            }
                            else
                            {
                                cr = new AlsaTix.Data.Tables.CarpetRemark(r);
                                AlsaTix.Library.Helper.dbHelper.db.Update(cr);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }

            /// <summary>
            /// Collaborators are merged the same way; a failing conversion or write skips only that
            /// one collaborator.
            /// </summary>
            public static void Deliveries_CollaboratorsCompleted(object sender, AlsaTix.Deliveries.CollaboratorsCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.Collaborator r in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.Collaborator c = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Collaborator>(r.OID);
                            if (object.Equals(c, null))
                            {
                                c = new AlsaTix.Data.Tables.Collaborator(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(c);
                            }
                            else
                            {
                                c = new AlsaTix.Data.Tables.Collaborator(r);
                                AlsaTix.Library.Helper.dbHelper.db.Update(c);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }

            /// <summary>
            /// Regions arrive in RegionCompletedEventArgs and are merged into Region by OID.
            /// </summary>
            public static void Deliveries_RegionsCompleted(object sender, AlsaTix.Deliveries.RegionCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.Region r in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.Region c = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Region>(r.OID);
                            if (object.Equals(c, null))
                            {
                                c = new AlsaTix.Data.Tables.Region(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(c);
                            }
                            else
                            {
                                c = new AlsaTix.Data.Tables.Region(r);
                                AlsaTix.Library.Helper.dbHelper.db.Update(c);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }

            /// <summary>
            /// Tax offices are merged into TaxOffice by OID.
            /// </summary>
            public static void Deliveries_TaxOfficesCompleted(object sender, AlsaTix.Deliveries.TaxOfficesCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.TaxOffice r in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.TaxOffice c = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.TaxOffice>(r.OID);
                            if (object.Equals(c, null))
                            {
                                c = new AlsaTix.Data.Tables.TaxOffice(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(c);
                            }
                            else
                            {
                                c = new AlsaTix.Data.Tables.TaxOffice(r);
                                AlsaTix.Library.Helper.dbHelper.db.Update(c);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }

            /// <summary>
            /// Professions are merged into the Profession table by OID.
            /// </summary>
            public static void Deliveries_ProffesionsCompleted(object sender, AlsaTix.Deliveries.ProffesionsCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.Profession r in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.Profession c = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Profession>(r.OID);
                            if (object.Equals(c, null))
                            {
                                c = new AlsaTix.Data.Tables.Profession(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(c);
                            }
                            else
                            {
                                c = new AlsaTix.Data.Tables.Profession(r);
                                AlsaTix.Library.Helper.dbHelper.db.Update(c);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }

            /// <summary>
            /// Floors are merged into Floor by OID.
            /// </summary>
            public static void Deliveries_FloorsCompleted(object sender, AlsaTix.Deliveries.FloorCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.Floor r in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.Floor c = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Floor>(r.OID);
                            if (object.Equals(c, null))
                            {
                                c = new AlsaTix.Data.Tables.Floor(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(c);
                            }
                            else
                            {
                                c = new AlsaTix.Data.Tables.Floor(r);
                                AlsaTix.Library.Helper.dbHelper.db.Update(c);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }

            /// <summary>
            /// Price lists are merged into Pricelist; prices are stored separately by
            /// Deliveries_PricesCompleted.
            /// </summary>
            public static void Deliveries_PricelistCompleted(object sender, AlsaTix.Deliveries.PricelistCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.Pricelist r in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.Pricelist c = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Pricelist>(r.OID);
                            if (object.Equals(c, null))
                            {
                                c = new AlsaTix.Data.Tables.Pricelist(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(c);
                            }
                            else
                            {
                                c = new AlsaTix.Data.Tables.Pricelist(r);
                                AlsaTix.Library.Helper.dbHelper.db.Update(c);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }

            /// <summary>
            /// Prices are merged into Price by OID, independently of the price-list handler.
            /// </summary>
            public static void Deliveries_PricesCompleted(object sender, AlsaTix.Deliveries.PriceCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.Price r in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.Price p = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Price>(r.OID);
                            if (object.Equals(p, null))
                            {
                                p = new AlsaTix.Data.Tables.Price(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(p);
                            }
                            else
                            {
                                p = new AlsaTix.Data.Tables.Price(r);
                                AlsaTix.Library.Helper.dbHelper.db.Update(p);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }

            /// <summary>
            /// Trucks are merged into Truck by OID, and their Created and Updated times count in
            /// InfraChange.
            /// </summary>
            public static void Deliveries_TrucksCompleted(object sender, AlsaTix.Deliveries.TrucksCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.Truck r in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.Truck t = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Truck>(r.OID);
                            if (object.Equals(t, null))
                            {
                                t = new AlsaTix.Data.Tables.Truck(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(t);
                            }
                            else
                            {
                                t = new AlsaTix.Data.Tables.Truck(r);
                                AlsaTix.Library.Helper.dbHelper.db.Update(t);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }

            /// <summary>
            /// Document types from the service are merged into the local DocumentType table.
            /// </summary>
            public static void Deliveries_TypesCompleted(object sender, AlsaTix.Deliveries.DocumentTypesCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.DocumentType r in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.DocumentType t = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.DocumentType>(r.OID);
                            if (object.Equals(t, null))
                            {
                                t = new AlsaTix.Data.Tables.DocumentType(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(t);
                            }
                            else
                            {
                                t = new AlsaTix.Data.Tables.DocumentType(r);
                                AlsaTix.Library.Helper.dbHelper.db.Update(t);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }

            /// <summary>
            /// Document series, which the service types as DocumentSerie, are stored in the local
            /// Serie table.
            /// </summary>
            public static void Deliveries_SeriesCompleted(object sender, AlsaTix.Deliveries.DocumentSeriesCompletedEventArgs e)
            {
                if ((object.Equals(e.Error, null)) && (!object.Equals(e.Result, null)))
                {
                    foreach (AlsaTix.Deliveries.DocumentSerie r in e.Result)
                    {
                        try
                        {
                            AlsaTix.Data.Tables.Serie t = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Serie>(r.OID);
                            if (object.Equals(t, null))
                            {
                                t = new AlsaTix.Data.Tables.Serie(r);
                                AlsaTix.Library.Helper.dbHelper.db.Insert(t);
                            }
                            else
                            {
                                t = new AlsaTix.Data.Tables.Serie(r);
                                AlsaTix.Library.Helper.dbHelper.db.Update(t);
                            }
                        }
                        catch (Exception x) { }
                    }
                }
            }

        }

        /// <summary>
        /// Turns a comma-separated list of repair service IDs into display text: their
        /// descriptions, or their codes cut or padded to two characters when shortcut is true. A
        /// null or empty list gives "--". IDs not found among Repairs are skipped, so if none
        /// match, the result is an empty string rather than "--". A malformed ID makes Guid.Parse
        /// throw FormatException to the caller.
        /// </summary>
        public string GetRepairs(string dbRepairs, bool shortcut)
        {
            string sReturn = "--";

            List<Guid> trepairs = new List<Guid>();
            if (!object.Equals(dbRepairs, null))
            {
                // Empty entries are dropped, so a trailing or doubled comma adds no ID.
                trepairs.AddRange(
(from ir in dbRepairs.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries)
 select Guid.Parse(ir))
);
            }
            if (trepairs.Count != 0)
            {
                sReturn = "";
                foreach (Guid brguid in trepairs)
                {
                    // Repairs runs its query again on every pass of this loop.
                    Service br = Repairs.Where(rp => rp.OID == brguid).FirstOrDefault();
                    if (!object.Equals(br, null))
                    {
                        if (!shortcut)
                        {
                            sReturn = string.Format("{0},{1}", sReturn, br.DESCRIPTION);
                        }
                        else
                        {
                            // Codes are cut to two characters and padded with a space when
                            // shorter: "ABC" gives "AB" and "X" gives "X ".
                            sReturn = string.Format("{0},{1}", sReturn, br.CODE.Substring(0, br.CODE.Length > 2 ? 2 : br.CODE.Length).PadRight(2, ' '));
                        }
                    }
                }
            }
            // Each item is appended after a comma, which leaves one leading comma to trim. With
            // codes "ABC" and "X", sReturn grows from "" to ",AB" to ",AB,X ", and "AB,X " is
            // returned.
            return sReturn.TrimStart(',');
        }

    }
}
