/*
 * Holds one price-list entry. It is keyed by price list, category, quality, service and size, and
 * carries a unit plus cleaning and keeping prices as decimals. The copying constructor lets the
 * Auxiliary base copy the shared fields, then copies these and Counter.
 */
using System;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    /// <summary>
    /// The cleaning and keeping price of a category, quality, service and size in a price list.
    /// </summary>
    public class Price : Auxiliary
    {

        public Guid Pricelist { get; set; }
        public Guid Category { get; set; }
        public Guid Quality { get; set; }
        public Guid Service { get; set; }
        public Guid Size { get; set; }
        public short Unit { get; set; }
        public decimal CleaningPrice { get; set; }
        public decimal KeepingPrice { get; set; }

        public Price()
        {
        }

        public Price(Deliveries.Price r)
            : base(r)
        {
            Pricelist = r.Pricelist;
            Category = r.Category;
            Quality = r.Quality;
            Service = r.Service;
            Size = r.Size;
            Unit = r.Unit;
            // Counter is set after the base constructor has run, so this value is the one the row
            // keeps.
            Counter = r.Counter;
            CleaningPrice = r.CleaningPrice;
            KeepingPrice = r.KeepingPrice;
        }

    }

}
