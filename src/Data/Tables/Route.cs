/*
 * Route lookup row with no fields of its own; it can be built empty, from an InfraTable, or from a
 * delivered route.
 */
using AlsaTix.Deliveries;
using AlsaTix.Data.Attributes;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    public class Route : Auxiliary
    {

        public Route()
        {
        }

        public Route(InfraTable a)
            : base(a)
        {
        }

        public Route(Deliveries.Route r)
            : base(r)
        {
        }

    }

}
