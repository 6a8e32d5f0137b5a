// Web-service replacement: the firm's ASMX service Deliveries, answering from the Store.
using System;
using System.IO;
using System.Linq;
using System.Web.Services;
using System.Xml.Serialization;

namespace Server
{
    [WebService(Namespace = "http://tempuri.org/")]
    public class Deliveries : WebService
    {
        static Store S { get { return Store.Current; } }

        #region Reference tables
        [WebMethod] public Company[] Companies(string DID) { return S.Companies; }
        [WebMethod] public Branch[] Branches(string DID) { return S.Branches; }
        [WebMethod] public Warehouse[] Warehouses(string DID) { return S.Warehouses; }
        [WebMethod] public Advertisement[] Advertisement(string DID) { return S.Advertisements; }
        [WebMethod] public Categorie[] Categories(string DID) { return S.Categories; }
        [WebMethod] public Quality[] Qualities(string DID) { return S.Qualities; }
        [WebMethod] public Color[] Colors(string DID) { return S.Colors; }
        [WebMethod] public Size[] Sizes(string DID) { return S.Sizes; }
        [WebMethod] public Service[] Services(string DID) { return S.Services; }
        [WebMethod] public CarpetRemark[] CarpetRemarks(string DID) { return S.CarpetRemarks; }
        [WebMethod] public Collaborator[] Collaborators(string DID) { return S.Collaborators; }
        [WebMethod] public Region[] Region(string DID) { return S.Regions; }
        [WebMethod] public TaxOffice[] TaxOffices(string DID) { return S.TaxOffices; }
        [WebMethod] public Profession[] Proffesions(string DID) { return S.Professions; }
        [WebMethod] public Floor[] Floor(string DID) { return S.Floors; }
        [WebMethod] public Pricelist[] Pricelist(string DID) { return S.Pricelists; }
        [WebMethod] public Price[] Price(string DID) { return S.Prices; }
        [WebMethod] public PaymentMethod[] PaymentMethod(string DID) { return S.PaymentMethods; }
        [WebMethod] public Truck[] Trucks(string DID) { return S.Trucks; }
        [WebMethod] public DocumentType[] DocumentTypes(string Truck, string DID) { return S.DocumentTypes; }
        [WebMethod] public DocumentSerie[] DocumentSeries(string DID) { return S.DocumentSeries; }
        #endregion

        #region Route
        /// <summary>The receipt rolls the truck holds.</summary>
        [WebMethod]
        public Roll[] GetRolls(string Truck, string DID)
        {
            return S.Rolls.Where(r => r.Truck == Store.ToGuid(Truck)).ToArray();
        }

        /// <summary>"yyyy-MM-dd;number" of the truck's last stored print, "2000-01-01;0" without one.</summary>
        [WebMethod]
        public string GetLastDocuNum(string Truck, string DID)
        {
            PrintRecord p = S.LastPrint(Truck);
            return p == null ? "2000-01-01;0" : p.Time.ToString("yyyy-MM-dd") + ";" + p.Number;
        }

        [WebMethod]
        public Appointment[] GetAppsForTruck(string Truck, DateTime Day, string DID)
        {
            return S.Appointments.Where(a => a.Truck == Store.ToGuid(Truck) && a.DoDate == Day.Date).OrderBy(a => a.Group).ThenBy(a => a.Sort).ToArray();
        }

        /// <summary>True when an appointment of the truck and day was created or changed after LastChange.</summary>
        [WebMethod]
        public bool GetRouteChange(string Truck, DateTime Day, DateTime LastChange)
        {
            return GetAppsForTruck(Truck, Day, null).Any(a => a.Created > LastChange || a.Updated > LastChange);
        }

        /// <summary>True when a reference row or an address was created or changed after LastChange.</summary>
        [WebMethod]
        public bool NeedInfraUpdate(DateTime LastChange)
        {
            return S.InfraRows().Any(r => r.Created > LastChange || r.Updated > LastChange)
                || S.Addresses.Any(r => r.Created > LastChange || r.Updated > LastChange);
        }

        [WebMethod]
        public Delivery[] GetDeliveries(string Truck, DateTime Day, bool LogoContainsDetails, string DID)
        {
            var apps = GetAppsForTruck(Truck, Day, null).Select(a => a.OID).ToList();
            return S.Deliveries.Where(d => apps.Contains(d.Appointment)).ToArray();
        }

        /// <summary>The row of that type name and OID, or null.</summary>
        [WebMethod]
        [XmlInclude(typeof(InfraTable)), XmlInclude(typeof(Address)), XmlInclude(typeof(Customer)), XmlInclude(typeof(Appointment)), XmlInclude(typeof(Delivery))]
        public object GetObject(string Type, string OID, string DID)
        {
            Guid id;
            if (!Guid.TryParse(OID, out id))
            {
                return null;
            }
            return S.Rows(Type).FirstOrDefault(r => (Guid)r.GetType().GetField("OID").GetValue(r) == id);
        }
        #endregion

        #region Customers
        [WebMethod]
        public Customer[] GetContacts(string DID)
        {
            return S.Customers;
        }

        /// <summary>Customers whose names, phones, addresses or VAT number contain the text.</summary>
        [WebMethod]
        public Customer[] FindContact(string Search, string DID)
        {
            string s = Store.Fold(Search).Trim();
            if (s == "")
            {
                return new Customer[0];
            }
            return S.Customers.Where(c =>
                new[] { c.LastName, c.FirstName, c.HomePhone, c.WorkPhone, c.MobilePhone, c.OtherPhone, c.ExtraPhone1, c.ExtraPhone2, c.Address, c.Vat }
                .Concat(S.Addresses.Where(a => a.Customer == c.OID).SelectMany(a => new[] { a.DESCRIPTION, a.Name }))
                .Any(f => Store.Fold(f).Contains(s))).ToArray();
        }

        /// <summary>Up to 50 customers with coordinates, nearest first.</summary>
        [WebMethod]
        public Customer[] FindNearbyCustomers(double Lat, double Lon, string DID)
        {
            return S.Customers.Where(c => Store.ToNumber(c.Lat).HasValue && Store.ToNumber(c.Lon).HasValue)
                .OrderBy(c => Km(Lat, Lon, Store.ToNumber(c.Lat).Value, Store.ToNumber(c.Lon).Value)).Take(50).ToArray();
        }

        static double Km(double lat1, double lon1, double lat2, double lon2)
        {
            double r = Math.PI / 180;
            double h = Math.Pow(Math.Sin((lat2 - lat1) * r / 2), 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin((lon2 - lon1) * r / 2), 2);
            return 12742 * Math.Asin(Math.Sqrt(h));
        }
        #endregion

        #region Uploads
        /// <summary>The route through the given points, drawn as straight lines between them.</summary>
        [WebMethod]
        public iLocation[] RoutePoints(Location[] Points, string DID)
        {
            return (Points ?? new Location[0]).Select(p => new iLocation { _lat = p.Latitude, _lon = p.Longitude }).ToArray();
        }

        [WebMethod]
        public void MyLocation(string Truck, string Lat, string Lon, string Speed, string Course, string Time, string DID)
        {
            S.Append("positions.txt", string.Join("\t", DateTime.Now.ToString("s"), Truck, Lat, Lon, Speed, Course, Time, DID));
        }

        [WebMethod]
        public void Print(string OID, string Truck, short Type, string Data, string DID)
        {
            S.AddPrint(OID, Truck, Type, Data);
        }

        /// <summary>Keeps the truck's database as backups/TRUCK/yyyyMMddHHmmssfff.db3; false when it cannot be stored.</summary>
        [WebMethod]
        public bool UploadFile(byte[] Data, string Truck)
        {
            if (Data == null)
            {
                return false;
            }
            try
            {
                File.WriteAllBytes(Store.DataFile("backups", Store.SafeName(Truck), DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".db3"), Data);
            }
            catch (IOException)
            {
                return false;
            }
            return true;
        }

        [WebMethod]
        public bool PhotoExists(string DID, string Name)
        {
            return File.Exists(Store.DataFile("photos", Store.SafeName(Name)));
        }

        /// <summary>Keeps the photo as photos/NAME; false for a missing or empty photo, as a failed capture leaves.</summary>
        [WebMethod]
        public bool UploadPhoto(string DID, byte[] Photo, string Name)
        {
            if (Photo == null || Photo.Length == 0)
            {
                return false;
            }
            File.WriteAllBytes(Store.DataFile("photos", Store.SafeName(Name)), Photo);
            return true;
        }
        #endregion
    }
}
