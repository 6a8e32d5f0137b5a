/*
 * Region lookup row that adds a Warehouse Guid to Auxiliary.
 */
using System;
using AlsaTix.Deliveries;
using AlsaTix.Data.Attributes;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    public class Region : Auxiliary
    {

        public Guid Warehouse { get; set; }

        public Region()
        {
        }

        public Region(InfraTable a)
            : base(a)
        {
        }

        /// <summary>
        /// Only the Warehouse link is copied here; the shared fields are set by the base
        /// constructor.
        /// </summary>
        public Region(Deliveries.Region r)
            : base(r)
        {
            Warehouse = r.Warehouse;
        }
        
    }
    
}
