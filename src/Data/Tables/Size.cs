/*
 * Size lookup row with no fields of its own; it can be built empty, from an InfraTable, or from a
 * delivered size.
 */
using AlsaTix.Deliveries;
using AlsaTix.Data.Attributes;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    public class Size : Auxiliary
    {

        public Size()
        {
        }

        public Size(InfraTable a)
            : base(a)
        {
        }

        public Size(Deliveries.Size r)
            : base(r)
        {
        }

    }

}
