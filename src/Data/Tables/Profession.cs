/*
 * Profession lookup row with no fields of its own; it can be built empty, from an InfraTable, or
 * from a delivered profession.
 */
using AlsaTix.Deliveries;
using AlsaTix.Data.Attributes;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    public class Profession : Auxiliary
    {

        public Profession() { }

        public Profession(InfraTable a)
            : base(a)
        { }

        public Profession(Deliveries.Profession r)
            : base(r)
        { }
        
    }
    
}
