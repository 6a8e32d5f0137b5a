/*
 * Tax office lookup row with no fields of its own; it can be built empty, from an InfraTable, or
 * from a delivered tax office.
 */
using AlsaTix.Deliveries;
using AlsaTix.Data.Attributes;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    public class TaxOffice : Auxiliary
    {

        public TaxOffice()
        {
        }

        public TaxOffice(InfraTable a)
            : base(a)
        {
        }

        public TaxOffice(Deliveries.TaxOffice r)
            : base(r)
        {

            
        }

    }
    
}
