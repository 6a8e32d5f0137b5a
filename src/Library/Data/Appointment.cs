/*
 * Builds an in-memory appointment from a local database row, or from a delivery-service row that
 * is first stored locally when missing. Every row constructor ends in Apply, which copies the
 * local row into properties and builds Customer, Truck and Address views from the row's ids.
 * LocalObject and RemoteObject each fetch their row on first read and cache it, and Synchronized
 * compares the Updated stamps of the two. FinalAddress and DeliveryRegion work out where the
 * appointment takes place, falling back to the customer's own address when no delivery address is
 * set.
 */
using System;

namespace AlsaTix.Library.Data
{
    public class Appointment : MultiSourceRow
    {
        /// <summary>
        /// Cached service row, set by the remote-row constructor or fetched on the first read of
        /// RemoteObject.
        /// </summary>
        private AlsaTix.Deliveries.Appointment _RemoteObject;
        /// <summary>
        /// Cached local table row, set by a row constructor or found by OID on the first read of
        /// LocalObject.
        /// </summary>
        private AlsaTix.Data.Tables.Appointment _LocalObject;
        private Boolean _Synchronized;
        private Boolean _Updating;
        private Boolean _Downloading;

        public DateTime DoDate { get { return doDateField; } set { doDateField = value; } }
        public DateTime Start { get { return startField; } set { startField = value; } }
        public DateTime Finish { get { return finishField; } set { finishField = value; } }
        public Customer Customer { get { return customerField; } set { customerField = value; } }
        public Truck Truck { get { return routeField; } set { routeField = value; } }
        public Boolean ExtraWork { get { return extraWorkField; } set { extraWorkField = value; } }
        public short Sort { get { return sortField; } set { sortField = value; } }
        public DateTime Arrival { get { return arrivalField; } set { arrivalField = value; } }
        public DateTime ExtraTime { get { return extraTimeField; } set { extraTimeField = value; } }
        public Decimal Distance { get { return distanceField; } set { distanceField = value; } }
        public DateTime Duration { get { return durationField; } set { durationField = value; } }
        public Guid Receipt { get { return receiptField; } set { receiptField = value; } }
        public Guid Delivery { get { return deliveryField; } set { deliveryField = value; } }
        public Boolean CallBefore { get { return callBeforeField; } set { callBeforeField = value; } }
        public Int32 Status { get { return StatusField; } set { StatusField = value; } }
        public String Tasks { get { return TasksField; } set { TasksField = value; } }
        public Address DeliveryAddress { get { return deliveryaddressField; } set { deliveryaddressField = value; } }
        public Guid Type { get { return typeField; } set { typeField = value; } }
        public Guid Serie { get { return serieField; } set { serieField = value; } }

        /// <summary>
        /// Combined ordering key, with Group taking priority over Sort: Group 2 with Sort 5 gives
        /// 205, which comes after Group 1 with Sort 99 (199). The order holds while Sort stays
        /// between 0 and 99.
        /// </summary>
        public Int32 FinalSort { get { return Group * 100 + Sort; } }

        private Int32 StatusField;

        /// <summary>
        /// Returns the address row for this appointment, or an unsaved one built from the customer
        /// when no delivery address is set.
        /// </summary>
        public AlsaTix.Data.Tables.Address FinalAddress()
        {
            AlsaTix.Data.Tables.Address thisAddress = null;
            // DeliveryAddress is assigned only in Apply, so this needs an object built by a row
            // constructor; the parameterless constructor leaves it null.
            if (this.DeliveryAddress.OID == Guid.Empty)
            {
                // This address is never inserted. Its Guid.Empty OID marks it as the customer's
                // own address, built from the customer's address text, floor, region and
                // coordinates, with a fixed description and an empty AreaCode.
                thisAddress = new AlsaTix.Data.Tables.Address
                {
                    OID = Guid.Empty,
                    Customer = Customer.OID,
                    DESCRIPTION = "Εδρα Πελάτη",
                    Name = Customer.Address,
                    Floor = Customer.Floor.OID,
                    Region = Customer.Region.OID,
                    AreaCode = "",
                    Lat = Customer.Lat,
                    Lon = Customer.Lon

                };
            }
            else
            {
                // A delivery address is set, so its full row is read from the local database by
                // its id.
                thisAddress = AlsaTix.Library.Helper.dbHelper.db
                        .Find<AlsaTix.Data.Tables.Address>
                            (DeliveryAddress.OID);
            }
            return thisAddress;
        }

        /// <summary>
        /// Each call runs FinalAddress again, so the fallback address is rebuilt, or the address
        /// lookup repeated, every time.
        /// </summary>
        private AlsaTix.Data.Tables.Region DeliveryRegion()
        {
            return AlsaTix.Library.Helper.dbHelper.db
                            .Find<AlsaTix.Data.Tables.Region>
                                (FinalAddress().Region); 
        }

        private AlsaTix.Data.Tables.Floor DeliveryFloor(Customer customer, Guid Address)
        {
            return AlsaTix.Library.Helper.dbHelper.db
                            .Find<AlsaTix.Data.Tables.Floor>
                                (FinalAddress().Floor);
        }

        public AlsaTix.Deliveries.Appointment RemoteObject
        {
            get
            {
                // Once a row is cached it is returned without contacting the service again.
                if (!object.Equals(this._RemoteObject, null))
                {
                    return this._RemoteObject;
                }
                // Any exception from the service call is swallowed. The getter then returns null,
                // and because nothing is cached, the next read tries the call again.
                try
                {
                    // The service is asked for an "Appointment" object keyed by this appointment's
                    // OID, and the result is cast to the service type.
                    this._RemoteObject = (AlsaTix.Deliveries.Appointment)
                        Library.Helper.Deliveries.GetObject("Appointment", OID.ToString(), Library.Helper.DID);
                }
                catch (Exception)
                {
                }
                return this._RemoteObject;
            }
            set
            {
                this._RemoteObject = value;
            }
        }

        private void Deliveries_GetObjectCompleted(object sender, AlsaTix.Deliveries.GetObjectCompletedEventArgs e)
        {

        }

        public AlsaTix.Data.Tables.Appointment LocalObject
        {
            get
            {
                // A lookup that finds nothing leaves the field null, so the next read queries the
                // database again.
                if (object.Equals(this._LocalObject, null))
                {
                    this._LocalObject = AlsaTix.Library.Helper.dbHelper.db
                        .Find<AlsaTix.Data.Tables.Appointment>(OID);
                    return this._LocalObject;
                }
                else
                {
                    return this._LocalObject;
                }
            }
            set
            {
                this._LocalObject = value;
            }
        }

        /// <summary>
        /// Reading this can cause both a local lookup and a service call, because both objects load
        /// lazily. The value passed to the setter is stored but never read by the getter.
        /// </summary>
        public Boolean Synchronized { get { return LocalObject.Updated == RemoteObject.Updated; } set { _Synchronized = value; } }

        public Boolean Updating { get { return _Updating; } set { _Updating = value; } }

        public Boolean Downloading { get { return _Downloading; } set { _Downloading = value; } }

        public Appointment()
        {
        }

        /// <summary>
        /// The order matters here. Apply reads LocalObject, so the locally saved row must be
        /// assigned first; otherwise the getter would look up by OID, which Apply itself sets only
        /// afterwards.
        /// </summary>
        public Appointment(AlsaTix.Deliveries.Appointment Row)
        {
            LocalObject = LocalSaved(Row);
            // The source is recorded as LocalDB even on this path, because Apply takes every
            // property from the local copy and not from Row.
            CreatedFromField = Source.LocalDB;
            // Assigning the backing field directly means RemoteObject returns Row without fetching
            // it from the service.
            _RemoteObject = Row;
            Apply();
        }

        public Appointment(AlsaTix.Data.Tables.Appointment Row)
        {
            LocalObject = Row;
            CreatedFromField = Source.LocalDB;
            Apply();
        }

        /// <summary>
        /// Copies the local row into this object's properties. Customer, Truck and DeliveryAddress
        /// are built from the row's ids through their own LocalDB constructors, so each one makes
        /// its own database lookups.
        /// </summary>
        private void Apply()
        {

            AlsaTix.Data.Tables.Appointment thisRow = LocalObject;
            Arrival = thisRow.Arrival;
            Created = thisRow.Created;
            // If no local customer row has this id, the Customer constructor applies nothing and
            // the result has default fields rather than throwing.
            Customer = new Customer(Source.LocalDB, thisRow.Customer);
            Description = thisRow.Description;
            Distance = thisRow.Distance;
            DoDate = thisRow.DoDate;
            Duration = thisRow.Duration;
            ExtraTime = thisRow.ExtraTime;
            ExtraWork = thisRow.ExtraWork;
            Finish = thisRow.Finish;
            OID = thisRow.OID;
            Truck = new Truck(Source.LocalDB,thisRow.Truck);
            Group = thisRow.Group;
            Sort = thisRow.Sort;
            Start = thisRow.Start;
            Updated = thisRow.Updated;
            Delivery = thisRow.Delivery;
            Receipt = thisRow.Receipt;
            CallBefore = thisRow.CallBefore;
            Status = thisRow.Status;
            Tasks = thisRow.Tasks;
            DeliveryAddress = new Address(Source.LocalDB, thisRow.DeliveryAddress);
            Pricelist = thisRow.Pricelist;
            Type = thisRow.Type;
            Serie = thisRow.Serie;
            // Group is assigned a second time from the same value; the result is the same as the
            // first assignment above.
            Group = thisRow.Group;
        }
        
        /// <summary>
        /// Find-or-insert for the customer, then the delivery address, then the appointment itself,
        /// all keyed by the remote OIDs. A row already present is left as it is, so newer values in
        /// Row do not overwrite it.
        /// </summary>
        private AlsaTix.Data.Tables.Appointment LocalSaved(AlsaTix.Deliveries.Appointment Row)
        {
            AlsaTix.Data.Tables.Customer thisCustomer = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Customer>(Row.Customer.OID);
            if (object.Equals(thisCustomer,null))
            {
                // Remark3 and TaxOffice are not copied from the remote customer; they are stored
                // as null and Guid.Empty. Color comes from the customer's collaborator row, and
                // the null-conditional leaves it null when that collaborator is not stored
                // locally.
                thisCustomer = new AlsaTix.Data.Tables.Customer
                {
                    Address = Row.Customer.Address,
                    FirstName = Row.Customer.FirstName,
                    Floor = Row.Customer.Floor,
                    HomePhone = Row.Customer.HomePhone,
                    LastName = Row.Customer.LastName,
                    Lat = Row.Customer.Lat,
                    Lon = Row.Customer.Lon,
                    OtherPhone = Row.Customer.OtherPhone,
                    Profession = Row.Customer.Profession,
                    Region = Row.Customer.Region,
                    Remark1 = Row.Customer.Remark1,
                    Remark2 = Row.Customer.Remark2,
                    Remark3 = null,
                    TaxOffice = Guid.Empty,
                    Vat = Row.Customer.Vat,
                    WorkPhone = Row.Customer.WorkPhone,
                    Created = Row.Customer.Created,
                    OID = Row.Customer.OID,
                    Updated = Row.Customer.Updated,
                    DoorBell = Row.Customer.DoorBel,
                    MobilePhone = Row.Customer.MobilePhone,
                    Collaborator = Row.Customer.Collaborator,
                    Color = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Collaborator>(Row.Customer.Collaborator)?.COLOR
                };
                AlsaTix.Library.Helper.dbHelper.db.Insert(thisCustomer);
            }

            // The delivery address is stored with the same OID as on the service, so later lookups
            // by DeliveryAddress.OID find this row.
            AlsaTix.Data.Tables.Address thisAddress = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Address>(Row.DeliveryAddress.OID);
            if (object.Equals(thisAddress,null))
            {
                thisAddress = new AlsaTix.Data.Tables.Address
                {
                    OID = Row.DeliveryAddress.OID,
                    DESCRIPTION = Row.DeliveryAddress.DESCRIPTION, 
                    Name = Row.DeliveryAddress.Name,
                    Lat = Row.DeliveryAddress.Lat,
                    Lon = Row.DeliveryAddress.Lon,
                    AreaCode = Row.DeliveryAddress.AreaCode,
                    Customer = Row.DeliveryAddress.Customer,
                    Floor = Row.DeliveryAddress.Floor,
                    Region = Row.DeliveryAddress.Region
                };
                AlsaTix.Library.Helper.dbHelper.db.Insert(thisAddress);
            }

            AlsaTix.Data.Tables.Appointment thisAppointment = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Appointment>(Row.OID);
            if (object.Equals(thisAppointment,null))
            {
                // Fields that the remote row does not carry are filled here: MainService and
                // Keeping come from Settings, and Month is a fixed value.
                thisAppointment = new AlsaTix.Data.Tables.Appointment
                {
                    Arrival = Row.Arrival,
                    Created = Row.Created,
                    Customer = Row.Customer.OID,
                    DeliveryAddress = Row.DeliveryAddress.OID,
                    Group = Row.Group,
                    // The server's cancel flag is the only status the remote row carries.
                    Status = (int)(Row.Canceled ? AppStatus.Canceled : AppStatus.Active),
                    Pricelist = Row.Pricelist,
                    Distance = Row.Distance,
                    DoDate = Row.DoDate,
                    Duration = Row.Duration,
                    ExtraTime = Row.ExtraTime,
                    ExtraWork = Row.ExtraWork,
                    Finish = Row.Finish,
                    OID = Row.OID,
                    Description = Row.Description,
                    Route = Row.Route,
                    Sort = Row.Sort,
                    Start = Row.Start,
                    Updated = Row.Updated,
                    MainService = Settings.DefaultService,
                    Keeping = Settings.KeepAllways,
                    UseSpare = Row.UseSpare,
                    Delivery = Row.Delivery,
                    Receipt = Row.Receipt,
                    CallBefore = Row.CallBefore,
                    Truck = Row.Truck,
                    Tasks = Row.Tasks,
                    Month = 11,
                    Type = Row.Type,
                    Serie = Row.Serie
                };
                AlsaTix.Library.Helper.dbHelper.db.Insert(thisAppointment);
            }
            return thisAppointment;
        }

        /// <summary>
        /// Reads through LocalObject, so the first access may trigger the local lookup by OID.
        /// </summary>
        public Boolean Printed { get { return LocalObject.Printed; } }

        public Boolean IsDeliveryPrinted { get { return LocalObject.IsDeliveryPrinted; } }

        public Guid Pricelist { get { return pricelistField; } set { pricelistField = value; } }

        public Int16 Group { get { return groupField; } set { groupField = value; } }

        private bool extraWorkField;

        private short sortField;

        private DateTime arrivalField;

        private DateTime extraTimeField;

        private decimal distanceField;

        private DateTime durationField;

        private DateTime doDateField;

        private DateTime startField;

        private DateTime finishField;

        private Customer customerField;

        private Truck routeField;

        private short groupField;

        private Guid receiptField;

        private Guid deliveryField;

        private Boolean callBeforeField;

        private String TasksField;

        private Address deliveryaddressField;

        private Guid pricelistField;

        public Guid typeField;

        public Guid serieField;
    }
}
