/*
 * Service lookup row that adds an Int16 Type, declared with new.
 */
using System;
using AlsaTix.Deliveries;
using AlsaTix.Data.Attributes;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    public class Service : Auxiliary
    {

        public new Int16 Type { get; set; }

        public Service()
        {
        }

        public Service(InfraTable a)
            : base(a)
        {
        }

        public Service(Deliveries.Service r)
            : base(r)
        {

            // Only Type is copied here; everything else comes from the Auxiliary base constructor.
            Type = r.Type;

        }
        
    }
    
}
