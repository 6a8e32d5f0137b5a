/*
 * Provides row objects that can be filled either from the local SQLite database or from an .asmx
 * delivery web service. MultiSourceIntRow and MultiSourceRow hold the shared identity, timestamp
 * and description fields with long and Guid keys, and each lazily builds one web service client
 * for all its instances. Address derives from MultiSourceRow: its constructor fetches a record by
 * OID from the chosen source and copies it into its own properties through Apply. It keeps the
 * fetched object for later access through LocalObject or RemoteObject. Truck instead derives from
 * the web service's Truck type and can be built from a web row, a local row, or a source and an
 * OID.
 */
using System;
using System.Linq;
using Android.Content;
using SQLite;
using System.Net;
using AlsaTix.Library.Data;


namespace AlsaTix.Library.Data
{
    /// <summary>
    /// Base for rows keyed by a long OID; its accessors only store and return their backing fields.
    /// </summary>
    public class MultiSourceIntRow
    {
        #region Properties
        /// <summary>
        /// Records where the row's values were loaded from, and stays at the enum's default when no
        /// constructor loads a record.
        /// </summary>
        protected Source CreatedFromField;

        long oIDField;
        DateTime createdField;
        DateTime updatedField;
        string descriptionField;
        
        public long OID
        {
            get
            {
                return this.oIDField;
            }
            set
            {
                this.oIDField = value;
            }
        }

        public System.DateTime Created
        {
            get
            {
                return this.createdField;
            }
            set
            {
                this.createdField = value;
            }
        }

        public System.DateTime Updated
        {
            get
            {
                return this.updatedField;
            }
            set
            {
                this.updatedField = value;
            }
        }

        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }
        #endregion

        #region Webservices
        /// <summary>
        /// Static, so one client is shared by every instance and built on first access; server,
        /// port and credentials changed later in Settings are not picked up.
        /// </summary>
        static global::AlsaTix.Deliveries.Deliveries _Deliveries;
        public global::AlsaTix.Deliveries.Deliveries Deliveries
        {
            get
            {
                if (_Deliveries is null)
                {
                    string url = $"http://{Settings.Server}.dyndns-office.com:{Settings.ServerPort}/AlsaTix/delivery.asmx";
                    _Deliveries = new global::AlsaTix.Deliveries.Deliveries { Url = url };
                    // Sends the credentials with the first request instead of waiting for an
                    // authentication challenge.
                    _Deliveries.PreAuthenticate = true;
                    _Deliveries.Credentials = new NetworkCredential(Settings.User, Settings.Password);
                }
                return _Deliveries;
            }
        }
        #endregion
    }

    /// <summary>
    /// Same shape as MultiSourceIntRow but keyed by a Guid, and its static client is separate from
    /// that class's client.
    /// </summary>
    public class MultiSourceRow
    {
        #region Properties
        protected Source CreatedFromField;

        Guid oIDField;
        DateTime createdField;
        DateTime updatedField;
        string descriptionField;

        public Guid OID
        {
            get
            {
                return this.oIDField;
            }
            set
            {
                this.oIDField = value;
            }
        }

        public System.DateTime Created
        {
            get
            {
                return this.createdField;
            }
            set
            {
                this.createdField = value;
            }
        }

        public System.DateTime Updated
        {
            get
            {
                return this.updatedField;
            }
            set
            {
                this.updatedField = value;
            }
        }

        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }
        #endregion

        #region Webservices
        /// <summary>
        /// Shared by MultiSourceRow and every derived class such as Address, since a static field
        /// in a base class has one copy.
        /// </summary>
        static global::AlsaTix.Deliveries.Deliveries _Deliveries;
        public global::AlsaTix.Deliveries.Deliveries Deliveries
        {
            get
            {
                if (_Deliveries is null)
                {
                    string url = $"http://{Settings.Server}.dyndns-office.com:{Settings.ServerPort}/AlsaTix/delivery.asmx";
                    _Deliveries = new global::AlsaTix.Deliveries.Deliveries { Url = url };
                    _Deliveries.PreAuthenticate = true;
                    _Deliveries.Credentials = new NetworkCredential(Settings.User, Settings.Password);
                }
                return _Deliveries;
            }
        }
        #endregion
    }

    /// <summary>
    /// Row wrapper for an address that keeps both its local table record and its web service
    /// record, whichever it was loaded from.
    /// </summary>
    public class Address : MultiSourceRow
    {
        #region Private properties
        global::AlsaTix.Deliveries.Address _RemoteObject;
        global::AlsaTix.Data.Tables.Address _LocalObject;
        #endregion

        #region Properties
        string nameField;
        string latField;
        string lonField;
        string areacodeField;
        Guid floorField;
        Guid regionField;
        Guid customerField;

        /// <summary>
        /// Leaves every field at its default, so LocalObject and RemoteObject look up by the empty
        /// Guid until OID is set.
        /// </summary>
        public Address() { }

        /// <summary>
        /// When the record is missing in the chosen source nothing is copied: OID stays empty and
        /// CreatedFromField keeps its default. Exceptions from the database or service are rethrown
        /// unchanged.
        /// </summary>
        public Address(Source Source, Guid OID)
        {
            switch (Source)
            {
                case Source.LocalDB:
                    try
                    {
                        var addressRecord = AlsaTix.Library.Helper.dbHelper.db.Table<global::AlsaTix.Data.Tables.Address>().Where(a => a.OID == OID).FirstOrDefault();
                        if (addressRecord != null)
                        {
                            CreatedFromField = Source.LocalDB;
                            _LocalObject = addressRecord;
                            Apply();
                        }
                    }
                    catch (Exception)
                    { throw; }
                    break;

                case Source.Web:
                    try
                    {
                        // Uses the Helper's service client rather than this row's Deliveries
                        // property, and the later cast throws InvalidCastException if another type
                        // comes back.
                        var addressRecord = Library.Helper.Deliveries.GetObject("Address", OID.ToString(), AlsaTix.Library.Helper.DID);
                        if (addressRecord != null)
                        {
                            CreatedFromField = Source.Web;
                            _RemoteObject = (global::AlsaTix.Deliveries.Address)addressRecord;
                            Apply();
                        }
                    }
                    catch (Exception)
                    { throw; }
                    break;
            }
        }

        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public string Lat
        {
            get
            {
                return this.latField;
            }
            set
            {
                this.latField = value;
            }
        }

        public string Lon
        {
            get
            {
                return this.lonField;
            }
            set
            {
                this.lonField = value;
            }
        }

        public Guid Region
        {
            get
            {
                return this.regionField;
            }
            set
            {
                this.regionField = value;
            }
        }

        public Guid Floor
        {
            get
            {
                return this.floorField;
            }
            set
            {
                this.floorField = value;
            }
        }

        public Guid Customer
        {
            get
            {
                return this.customerField;
            }
            set
            {
                this.customerField = value;
            }
        }

        public string AreaCode
        {
            get
            {
                return this.areacodeField;
            }
            set
            {
                this.areacodeField = value;
            }
        }
        #endregion 

        #region Methods
        /// <summary>
        /// Called only after a record has been stored in _LocalObject or _RemoteObject. It copies
        /// identity, customer, location, floor, region and timestamps into this row's properties.
        /// </summary>
        void Apply()
        {
            // The web row is read as a local one; LocalObject would look up the OID not yet set.
            var d = CreatedFromField == Source.Web ? new global::AlsaTix.Data.Tables.Address(_RemoteObject) : LocalObject;
            OID = d.OID;
            Customer = d.Customer;
            Description = d.DESCRIPTION;
            Name = d.Name;
            Lat = d.Lat;
            Lon = d.Lon;
            Floor = d.Floor;
            Region = d.Region;
            Created = d.Created;
            Updated = d.Updated;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Returns the cached table record, or on first use finds it by OID in the local database.
        /// A miss gives null and is retried on the next access.
        /// </summary>
        public global::AlsaTix.Data.Tables.Address LocalObject
        {
            get
            {
                if (_LocalObject == null)
                {
                    _LocalObject = Library.Helper.dbHelper.db.Find<global::AlsaTix.Data.Tables.Address>(this.OID);
                    return _LocalObject;
                }
                else
                    return _LocalObject;
            }
            set { _LocalObject = value; }
        }

        public global::AlsaTix.Deliveries.Address RemoteObject
        {
            // Returns the cached service record or fetches it by OID. Any exception is swallowed
            // and leaves null, so a failed fetch is tried again on the next access.
            get
            {
                if (_RemoteObject != null)
                {
                    return _RemoteObject;
                }
                else
                {
                    try
                    {
                        _RemoteObject = (global::AlsaTix.Deliveries.Address)Library.Helper.Deliveries.GetObject("Address", this.OID.ToString(), AlsaTix.Library.Helper.DID);
                    }
                    catch (Exception)
                    {
                    }

                    return _RemoteObject;
                }
            }
            set { _RemoteObject = value; }
        }
        #endregion
    }

    /// <summary>
    /// Unlike Address, extends the web service's Truck type directly, so Description and OID are
    /// inherited from it; the source records are kept beside it.
    /// </summary>
    public class Truck : global::AlsaTix.Deliveries.Truck
    {
        #region Private properties
        global::AlsaTix.Deliveries.Truck _RemoteObject;
        global::AlsaTix.Data.Tables.Truck _LocalObject;
        Source CreatedFromField;
        #endregion

        #region Public Properties
        public Source CreatedFrom
        {
            get
            {
                return CreatedFromField;
            }
        }

        public global::AlsaTix.Deliveries.Truck RemoteObject
        {
            get
            {
                return _RemoteObject;
            }
            set { _RemoteObject = value; }
        }

        public global::AlsaTix.Data.Tables.Truck LocalObject
        {
            get
            {
                return _LocalObject;
            }
            set { _LocalObject = value; }
        }
        #endregion

        #region constructors
        public Truck() { }
        /// <summary>
        /// The web row is stored before ApplyFromWeb runs, because that method reads the OID
        /// through RemoteObject and not through its argument.
        /// </summary>
        public Truck(global::AlsaTix.Deliveries.Truck Row)
        {
            CreatedFromField = Source.Web;
            _RemoteObject = Row;
            ApplyFromWeb(Row);
        }
        /// <summary>
        /// Follows the same order rule as the web constructor, since ApplyFromLocal reads OID
        /// through LocalObject.
        /// </summary>
        public Truck(global::AlsaTix.Data.Tables.Truck Row)
        {
            CreatedFromField = Source.LocalDB;
            _LocalObject = Row;
            ApplyFromLocal(_LocalObject);
        }
        /// <summary>
        /// Looks the truck up by OID in the chosen source. On a miss the instance stays empty, and
        /// errors are rethrown unchanged.
        /// </summary>
        public Truck(Source Source, Guid OID)
        {
            switch (Source)
            {
                case Source.LocalDB:
                    try
                    {
                        // FirstOrDefault returns null when no row has this OID, rather than
                        // throwing.
                        var truckRecord = Library.Helper.dbHelper.db.Table<global::AlsaTix.Data.Tables.Truck>().Where(a => a.OID == OID).FirstOrDefault();
                        if (truckRecord != null)
                        {
                            CreatedFromField = Source.LocalDB;
                            _LocalObject = truckRecord;
                            ApplyFromLocal(truckRecord);
                        }
                    }
                    catch (Exception)
                    { throw; }
                    break;

                case Source.Web:
                    try
                    {
                        var truckRecord = Library.Helper.Deliveries.GetObject("Truck", OID.ToString(), Library.Helper.DID);
                        if (truckRecord != null)
                        {
                            CreatedFromField = Source.Web;
                            // The cast throws InvalidCastException if the service returns an
                            // object of another type.
                            _RemoteObject = (global::AlsaTix.Deliveries.Truck)truckRecord;
                            ApplyFromWeb((global::AlsaTix.Deliveries.Truck)truckRecord);
                        }
                    }
                    catch (Exception)
                    { throw; }
                    break;
            }
        }
        #endregion 

        #region Methods
        /// <summary>
        /// Description comes from the argument but OID from RemoteObject; every constructor that
        /// calls this passes the same object as both.
        /// </summary>
        private void ApplyFromWeb(global::AlsaTix.Deliveries.Truck Row)
        {
            Description = Row.Description;
            OID = RemoteObject.OID;
        }

        private void ApplyFromLocal(global::AlsaTix.Data.Tables.Truck Row)
        {
            // The local table names this field DESCRIPTION.
            Description = Row.DESCRIPTION;
            OID = LocalObject.OID;
        }
        #endregion

    }
}
