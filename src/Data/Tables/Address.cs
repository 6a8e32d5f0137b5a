/*
 * Holds one customer address as a local row. The second constructor copies every field of a
 * downloaded Deliveries.Address one by one, and the empty one leaves them all at their defaults.
 */
using System;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    /// <summary>
    /// An address of a customer where items are picked up or delivered.
    /// </summary>
    public class Address : GuidBase
    {

        public Guid Customer { get; set; }
        public string DESCRIPTION { get; set; }
        public string Name { get; set; }
        public string AreaCode { get; set; }
        /// <summary>
        /// Lat and Lon stay the text they arrive as; nothing here turns them into numbers.
        /// </summary>
        public string Lat { get; set; }
        public string Lon { get; set; }
        public Guid Floor { get; set; }
        public Guid Region { get; set; }

        public Address()
        {
        }

        public Address(Deliveries.Address r)
        {
            // The key and the Created and Updated times are copied too, so the row keeps the
            // server's identity and times.
            OID = r.OID;
            Customer = r.Customer;
            DESCRIPTION = r.DESCRIPTION;
            Name = r.Name;
            AreaCode = r.AreaCode;
            Lat = r.Lat;
            Lon = r.Lon;
            Floor = r.Floor;
            Region = r.Region;
            Created = r.Created;
            Updated = r.Updated;
        }

    }

}
