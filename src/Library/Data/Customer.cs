/*
 * Builds a Customer view from either a local table row or a delivery-service object. Each
 * constructor sets one of the two backing rows and the CreatedFromField source, then calls Apply,
 * which copies the text fields and turns the stored ids into related table rows. The (Source,
 * Guid) constructor first loads the row from the chosen source; when none is found, nothing is
 * applied and every property keeps its default value. Unlike Appointment, the LocalObject and
 * RemoteObject accessors never load anything themselves.
 */
using System;
using AlsaTix.Data.Tables;
using AlsaTix.Library;
using System.Linq.Expressions;

namespace AlsaTix.Library.Data
{
	/// <summary>
	/// Customer view that can be built from a local or a remote row; Apply reads the local row, or
	/// the remote one when there is no local row.
	/// </summary>
	public class Customer : MultiSourceRow
	{ 
		/// <summary>
		/// At least one of these two fields must be set before Apply runs. Each constructor except
		/// the parameterless one sets exactly one of them.
		/// </summary>
		private AlsaTix.Deliveries.Customer _RemoteObject;
		private AlsaTix.Data.Tables.Customer _LocalObject;

		public String LastName { get { return lastNameField; } set { lastNameField = value; } } 
		public String FirstName { get { return firstNameField; } set { firstNameField = value; } } 
		public String Address { get { return addressField; } set { addressField = value; } } 
		public AlsaTix.Data.Tables.Region Region { get { return regionField; } set { regionField = value; } } 
		public String HomePhone { get { return homePhoneField; } set { homePhoneField = value; } } 
		public String WorkPhone { get { return workPhoneField; } set { workPhoneField = value; } } 
		public String MobilePhone { get { return mobilePhoneField; } set { mobilePhoneField = value; } } 
		public String OtherPhone { get { return otherPhoneField; } set { otherPhoneField = value; } } 
		public String Lat { get { return latField; } set { latField = value; } } 
		public String Lon { get { return lonField; } set { lonField = value; } } 
		public String Remark1 { get { return remark1Field; } set { remark1Field = value; } } 
		public String Remark2 { get { return remark2Field; } set { remark2Field = value; } } 
		public String Remark3 { get { return remark3Field; } set { remark3Field = value; } } 
		public AlsaTix.Data.Tables.Profession Profession { get { return professionField; } set { professionField = value; } } 
		public AlsaTix.Data.Tables.TaxOffice TaxOffice { get { return taxOfficeField; } set { taxOfficeField = value; } } 
		public String Vat { get { return vatField; } set { vatField = value; } } 
		public AlsaTix.Data.Tables.Floor Floor { get { return floorField; } set { floorField = value; } } 
		public String DoorBell { get { return DoorBellField; } set { DoorBellField = value; } } 
		public String Directions { get { return DirectionsField; } set { DirectionsField = value; } } 
		public String ExtraPhone1 { get { return ExtraPhone1Field; } set { ExtraPhone1Field = value; } } 
		public String ExtraPhone2 { get { return ExtraPhone2Field; } set { ExtraPhone2Field = value; } } 
		public AlsaTix.Data.Tables.Advertisement Advertisement { get { return advertisementField; } set { advertisementField = value; } } 

		private String lastNameField;

		private String firstNameField;

		private String addressField;

		private AlsaTix.Data.Tables.Region regionField;

		private String homePhoneField;

		private String workPhoneField;

		private String mobilePhoneField;

		private String otherPhoneField;

		private String latField;

		private String lonField;

		private String remark1Field;

		private String remark2Field;

		private String remark3Field;

		private AlsaTix.Data.Tables.Profession professionField;

		private AlsaTix.Data.Tables.TaxOffice taxOfficeField;

		private String vatField;

		private AlsaTix.Data.Tables.Floor floorField;

		private String DoorBellField;

		private String DirectionsField;

		private String ExtraPhone1Field;

		private String ExtraPhone2Field;

		private AlsaTix.Data.Tables.Advertisement advertisementField;

        private AlsaTix.Data.Tables.Pricelist pricelistField;

        /// <summary>
        /// A plain accessor with no fetch. Assigning a new value after construction does not re-run
        /// Apply, so the properties keep the values they were built with.
        /// </summary>
        public AlsaTix.Deliveries.Customer RemoteObject
		{
			get
			{
				return
					this._RemoteObject;
			}
			set
			{
				this._RemoteObject = value;
			}
		}

		public AlsaTix.Data.Tables.Customer LocalObject
		{
			get
			{
				return
					this._LocalObject;
			}
			set
			{
				this._LocalObject = value;
			}
		}

        public AlsaTix.Data.Tables.Pricelist PricelistField { get { return pricelistField; } set { pricelistField = value; } }

        public Customer()
		{
		}

        /// <summary>
        /// Only LocalDB and Web are handled. For any other Source value nothing is loaded or
        /// applied.
        /// </summary>
        public Customer(Source Source, Guid OID)
        {
            System.Guid CustomerOID = OID;
            switch (Source)
            {
                case Source.LocalDB:
                    try
                    {
                        AlsaTix.Data.Tables.Customer thisRow = AlsaTix.Library.Helper.dbHelper.db.Table<AlsaTix.Data.Tables.Customer>()
                                                                    .Where(a => a.OID == CustomerOID)
                                                                        .FirstOrDefault();
                        // With no matching row, CreatedFromField, _LocalObject and every property
                        // stay unset, and the caller gets an empty Customer instead of an
                        // exception.
                        if (!object.Equals(thisRow,null))
                        {
                            CreatedFromField = Source.LocalDB;
                            _LocalObject = thisRow;
                            Apply();
                        }
                    }
                    catch (Exception)
                    {
                        // Query errors reach the caller unchanged.
                        throw;
                    }
                        break;
                // For Web, Apply reads the remote row, as LocalObject is null on this path.
                case Source.Web:
                    try
                    {
                        // The service is asked for a "Customer" object by id. The result is typed
                        // as Object and cast below, so a result of another type throws
                        // InvalidCastException to the caller.
                        Object remoteRow = 
                            AlsaTix.Library.Helper.Deliveries.GetObject("Customer", CustomerOID.ToString(), AlsaTix.Library.Helper.DID);
                        if (!object.Equals(remoteRow,null))
                        {
                            AlsaTix.Deliveries.Customer thisRow = (AlsaTix.Deliveries.Customer)remoteRow;
                            CreatedFromField = Source.Web;
                            _RemoteObject = thisRow;
                            Apply();
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    break;
            }
            

        }

        /// <summary>
        /// As the Web branch above: only _RemoteObject is set, and Apply reads it.
        /// </summary>
        public Customer(AlsaTix.Deliveries.Customer Row)
        {
            CreatedFromField = Source.Web;
            _RemoteObject = Row;
            Apply();
        }

        public Customer(AlsaTix.Data.Tables.Customer Row)
        {
            CreatedFromField = Source.LocalDB;
            _LocalObject = Row;
            Apply();
        }

        /// <summary>
        /// Copies fields from the local row, or without one from the remote row, and resolves the
        /// Profession, Region, TaxOffice, Floor, Advertisement and Pricelist ids through the local
        /// database. An id with no row yields a null property and does not throw.
        /// </summary>
        private void Apply()
        {
            // When both rows are present, the local row wins. The remote row is converted into a
            // new table row on each Apply and is never saved.
            AlsaTix.Data.Tables.Customer thisRow = LocalObject ?? new AlsaTix.Data.Tables.Customer(RemoteObject);
            LastName = thisRow.LastName;
            Address = thisRow.Address;
            FirstName = thisRow.FirstName;
            HomePhone = thisRow.HomePhone;
            WorkPhone = thisRow.WorkPhone;
            MobilePhone = thisRow.MobilePhone;
            OtherPhone = thisRow.OtherPhone;
            Lat = thisRow.Lat;
            Lon = thisRow.Lon;
            Profession = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Profession>(thisRow.Profession);
            Region = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Region>(thisRow.Region);
            Remark1 = thisRow.Remark1;
            Remark2 = thisRow.Remark2;
            Remark3 = thisRow.Remark3;
            TaxOffice = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.TaxOffice>(thisRow.TaxOffice);
            Vat = thisRow.Vat;
            OID = thisRow.OID;
            DoorBell = thisRow.DoorBell;
            Floor = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Floor>(thisRow.Floor);
            Directions = thisRow.Directions;
            ExtraPhone1 = thisRow.ExtraPhone1;
            ExtraPhone2 = thisRow.ExtraPhone2;
            Advertisement = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Advertisement>(thisRow.Advertisement);
            // PricelistField is this class's only public access to the resolved price list; its
            // name matches the backing field's except for the case of the first letter.
            PricelistField = AlsaTix.Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Pricelist>(thisRow.Pricelist);
            // The timestamps come from whichever row was chosen above, so a Web-built customer
            // carries the Updated and Created values of the converted remote row.
            Updated = thisRow.Updated;
            Created = thisRow.Created;
        }

    }
}
