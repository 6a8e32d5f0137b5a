// Web-service replacement: the data classes the service sends and receives (tempuri.org types).
using System;
using System.Xml.Serialization;

namespace Server
{
    public enum paymentMethod
    {
        paymentMethod_0,
        paymentMethod_1,
        paymentMethod_2,
        paymentMethod_3,
        paymentMethod_4,
        paymentMethod_5,
        paymentMethod_6,
        paymentMethod_7,
        paymentMethod_8,
    }

    /// <summary>
    /// Common base of the reference (infra) tables.
    /// </summary>
    [XmlInclude(typeof(Company)), XmlInclude(typeof(Branch)), XmlInclude(typeof(Warehouse)), XmlInclude(typeof(Advertisement))]
    [XmlInclude(typeof(Categorie)), XmlInclude(typeof(Quality)), XmlInclude(typeof(Color)), XmlInclude(typeof(Size))]
    [XmlInclude(typeof(Service)), XmlInclude(typeof(CarpetRemark)), XmlInclude(typeof(Collaborator)), XmlInclude(typeof(Region))]
    [XmlInclude(typeof(TaxOffice)), XmlInclude(typeof(Profession)), XmlInclude(typeof(Floor)), XmlInclude(typeof(Pricelist))]
    [XmlInclude(typeof(Price)), XmlInclude(typeof(PaymentMethod)), XmlInclude(typeof(Truck)), XmlInclude(typeof(Roll))]
    [XmlInclude(typeof(DocumentType)), XmlInclude(typeof(DocumentSerie)), XmlInclude(typeof(Route)), XmlInclude(typeof(Shelf))]
    public class InfraTable
    {
        public Guid OID;
        public string Code;
        public string Description;
        public short Sort;
        public bool Enabled;
        public DateTime Created;
        public DateTime Updated;
    }

    public class Company : InfraTable
    {
        public string title, address, phone1, phone2, vat, page_prices, page_terms;
        public Guid taxoffice, proffession;
        public byte[] ICON, Icon_wcd;
    }

    public class Branch : InfraTable
    {
        public Guid Company;
        public byte[] ICON, Icon_wcd;
    }

    public class Warehouse : InfraTable
    {
        public string Color;
        public Guid Collaborator;
    }

    public class Advertisement : InfraTable
    {
        public string Header1, Header2;
        public bool PrintHeaders;
        public byte[] ICON, Icon_wcd;
    }

    public class Categorie : InfraTable
    {
        /// <summary>Comma-separated Size and Quality OIDs.</summary>
        public string Sizes, Qualities;
        public short Type;
    }

    public class Quality : InfraTable { }

    public class Color : InfraTable { }

    public class Size : InfraTable { }

    public class Service : InfraTable
    {
        public short Type;
    }

    public class CarpetRemark : InfraTable { }

    public class Collaborator : InfraTable
    {
        public string COLOR;
        public byte[] ICON, Icon_wcd;
    }

    public class Region : InfraTable
    {
        public Guid Warehouse;
    }

    public class TaxOffice : InfraTable { }

    public class Profession : InfraTable { }

    public class Floor : InfraTable
    {
        /// <summary>The code under the name one caller reads.</summary>
        public string CODE { get { return Code; } set { Code = value; } }
    }

    public class Pricelist : InfraTable { }

    public class Price : InfraTable
    {
        public Guid Pricelist, Category, Quality, Service, Size;
        public short Unit;
        public int Counter;
        public decimal CleaningPrice, KeepingPrice;
    }

    public class PaymentMethod : InfraTable
    {
        public paymentMethod Method;
    }

    public class Truck : InfraTable
    {
        public string Plate;
        public Guid Serie, ReceiptType;
    }

    public class Roll : InfraTable
    {
        public short Year;
        public long Starts, Ends;
        public Guid Warehouse, Truck, Collaborator, Branch;
        public DateTime Received;
        public bool Keeping;
    }

    public class DocumentType : InfraTable
    {
        public string FirstFooter, SecondFooter, Terms;
    }

    public class DocumentSerie : InfraTable { }

    public class Route : InfraTable { }

    public class Shelf : InfraTable { }

    public class Customer
    {
        public Guid OID;
        public string Address, FirstName, LastName, DoorBel, HomePhone, WorkPhone, MobilePhone, OtherPhone, ExtraPhone1, ExtraPhone2;
        public string Lat, Lon, Remark1, Remark2, Remark3, Vat, AreaCode, Directions;
        public Guid Floor, Region, Profession, TaxOffice, Collaborator, Branch, Pricelist, Advertisement, PaymentMethod;
        public bool Wholesale;
        public DateTime Created, Updated;
    }

    public class Address
    {
        public Guid OID;
        public string DESCRIPTION, Name, Lat, Lon, AreaCode;
        public Guid Customer, Floor, Region;
        public DateTime Created, Updated;
    }

    public class Appointment
    {
        public Guid OID;
        public Customer Customer;
        public Address DeliveryAddress;
        public Guid Receipt, Delivery;
        public bool Canceled;
        public DateTime DoDate, Start, Finish, Arrival, ExtraTime, Duration, Created, Updated;
        public decimal Distance;
        public bool ExtraWork, UseSpare, CallBefore;
        public short Sort, Group;
        public Guid Truck, Route, Type, Serie, Pricelist, MainService;
        public string Tasks, Description;
        public bool Keeping;
        public double Advance;
        public short Discount, Month;
        public int Counter;
        /// <summary>Seed only: days after today.</summary>
        [XmlIgnore]
        public int Day;
    }

    /// <summary>
    /// A delivery document: the carpets going back to a customer and what was paid.
    /// </summary>
    public class Delivery
    {
        public Guid OID, Appointment, Customer;
        public DateTime DoDate;
        public Outgoing[] Outgoings;
        public Payment[] Payments;
    }

    public class Outgoing
    {
        public Guid OID;
        public Carpet Carpet;
    }

    public class Carpet
    {
        /// <summary>YYYY + 3-digit collaborator code + 5-digit serial.</summary>
        public long OID;
        public Categorie Category;
        public Shelf Shelf;
        public decimal Length, Width;
    }

    public class Payment
    {
        public Guid OID;
        public PaymentMethod Method;
        public decimal Value;
    }

    public class Location
    {
        public double Latitude, Longitude;
    }

    public class iLocation
    {
        public double _lat, _lon;
    }
}
