/*
 * Series lookup row with no fields of its own; its third constructor takes a delivered
 * DocumentSerie.
 */
using AlsaTix.Deliveries;
using AlsaTix.Data.Attributes;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    internal class Serie : Auxiliary
    {

        public Serie()
        {
        }

        public Serie(InfraTable a)
            : base(a)
        {
        }

        public Serie(Deliveries.DocumentSerie r)
            : base(r)
        {
        }
        
    }

}
