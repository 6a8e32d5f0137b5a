/*
 * Quality lookup row with no fields of its own; it can be built empty, from an InfraTable, or from
 * a delivered quality.
 */
using AlsaTix.Deliveries;
using AlsaTix.Data.Attributes;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    public class Quality : Auxiliary
    {

        public Quality()
        {
        }

        public Quality(InfraTable a)
            : base(a)
        {
        }

        public Quality(Deliveries.Quality r)
            : base(r)
        {
        }

    }

}
