/*
 * Shelf lookup row that can only be built empty or from an InfraTable.
 */
using AlsaTix.Deliveries;
using AlsaTix.Data.Attributes;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    public class Shelf : Auxiliary
    {

        public Shelf()
        {
        }

        public Shelf(InfraTable a)
            : base(a)
        {
        }

    }
    
}
