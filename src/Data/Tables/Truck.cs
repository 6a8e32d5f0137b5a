/*
 * Truck lookup row that adds a plate text and Guid links to a series and a receipt type.
 */
using System;
using AlsaTix.Deliveries;
using AlsaTix.Data.Attributes;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    public class Truck : Auxiliary
    {

        public string Plate { get; set; }
        public Guid Serie { get; set; }
        public Guid ReceiptType { get; set; }

        public Truck()
        {
        }

        public Truck(InfraTable a)
            : base(a)
        {
        }

        /// <summary>
        /// Copies Serie, ReceiptType and Plate from the delivered truck after the base constructor
        /// has filled the shared fields.
        /// </summary>
        public Truck(Deliveries.Truck r)
            : base(r)
        {
            Serie = r.Serie;
            ReceiptType = r.ReceiptType;
            Plate = r.Plate;
        }
        
    }
    
}
