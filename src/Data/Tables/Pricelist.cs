using System;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    /// <summary>
    /// A price list that customers and appointments refer to.
    /// </summary>
    public class Pricelist : Auxiliary
    {

        public Pricelist()
        {
        }

        public Pricelist(Deliveries.Pricelist r)
            : base(r)
        {
        }

    }

}
