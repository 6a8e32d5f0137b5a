/*
 * Holds one customer: names, seat address, doorbell, directions, six phones, position, three
 * remarks, VAT number and the keys of its reference rows. The copying constructor takes these from
 * a downloaded Deliveries.Customer. Color is not taken from the download; it is looked up in the
 * local Collaborator table, so the constructor needs Helper.dbHelper.db ready. CreatedByMe,
 * UpdatedByMe and Counter are not set there.
 */
using System;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    /// <summary>
    /// A customer with the seat address, phones, remarks and the keys of its reference rows.
    /// </summary>
    public class Customer : GuidBase
    {

        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Address { get; set; }
        public string AreaCode { get; set; }
        public string DoorBell { get; set; }
        public string Directions { get; set; }
        public string HomePhone { get; set; }
        public string WorkPhone { get; set; }
        public string MobilePhone { get; set; }
        public string OtherPhone { get; set; }
        public string ExtraPhone1 { get; set; }
        public string ExtraPhone2 { get; set; }
        public string Lat { get; set; }
        public string Lon { get; set; }
        public string Remark1 { get; set; }
        public string Remark2 { get; set; }
        public string Remark3 { get; set; }
        public string Vat { get; set; }
        public Guid Region { get; set; }
        public Guid Floor { get; set; }
        public Guid Profession { get; set; }
        public Guid TaxOffice { get; set; }
        public Guid Pricelist { get; set; }
        public Guid PaymentMethod { get; set; }
        public Guid Advertisement { get; set; }
        public Guid Branch { get; set; }
        public Guid Collaborator { get; set; }
        /// <summary>
        /// Filled from the collaborator's COLOR when the row is copied; null when no such
        /// collaborator is stored.
        /// </summary>
        public string Color { get; set; }
        public bool Wholesale { get; set; }
        /// <summary>
        /// A downloaded customer starts with both flags false, since the copying constructor does
        /// not touch them.
        /// </summary>
        public bool CreatedByMe { get; set; }
        public bool UpdatedByMe { get; set; }

        public Customer()
        {
        }

        /// <summary>
        /// Copies a customer downloaded from the server; the colour comes from its collaborator.
        /// </summary>
        public Customer(Deliveries.Customer r)
        {
            OID = r.OID;
            LastName = r.LastName;
            FirstName = r.FirstName;
            Address = r.Address;
            AreaCode = r.AreaCode;
            // The source member is spelled DoorBel.
            DoorBell = r.DoorBel;
            Directions = r.Directions;
            HomePhone = r.HomePhone;
            WorkPhone = r.WorkPhone;
            MobilePhone = r.MobilePhone;
            OtherPhone = r.OtherPhone;
            ExtraPhone1 = r.ExtraPhone1;
            ExtraPhone2 = r.ExtraPhone2;
            // Lat and Lon stay the text they arrive as.
            Lat = r.Lat;
            Lon = r.Lon;
            Remark1 = r.Remark1;
            Remark2 = r.Remark2;
            Remark3 = r.Remark3;
            Vat = r.Vat;
            Region = r.Region;
            Floor = r.Floor;
            Profession = r.Profession;
            TaxOffice = r.TaxOffice;
            Pricelist = r.Pricelist;
            PaymentMethod = r.PaymentMethod;
            Advertisement = r.Advertisement;
            Branch = r.Branch;
            Collaborator = r.Collaborator;
            // Reads the collaborator by key from the local database. When Find gives null, the ?.
            // leaves Color null. The colour is therefore filled only if the collaborator row is
            // already stored when the customer is copied.
            Color = AlsaTix.Library.Helper.dbHelper.db.Find<Collaborator>(r.Collaborator)?.COLOR;
            Wholesale = r.Wholesale;
            Created = r.Created;
            Updated = r.Updated;
        }

    }

}
