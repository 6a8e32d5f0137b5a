/*
 * Roll row for a numbered range running from Starts to Ends, with its year, collaborator,
 * warehouse, truck, branch, received date and Keeping flag.
 */
using System;
using AlsaTix.Deliveries;
using AlsaTix.Data.Attributes;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    internal class Roll : Auxiliary
    {

        /// <summary>
        /// Each property is declared with new, so if Auxiliary has members with these names, a
        /// reference typed as Auxiliary reaches those members instead.
        /// </summary>
        public new Int16 Year { get; set; }
        public new Guid Collaborator { get; set; }
        public new Int64 Starts { get; set; }
        public new Int64 Ends { get; set; }
        public new Guid Warehouse { get; set; }
        public new Guid Truck { get; set; }
        public new bool Keeping { get; set; }
        public new DateTime Received { get; set; }
        public new Guid Branch { get; set; }

        public Roll()
        {
        }

        public Roll(InfraTable a)
            : base(a)
        {
        }

        /// <summary>
        /// Copies all nine of the roll's own properties from the delivered record after the base
        /// constructor has filled the shared fields.
        /// </summary>
        public Roll(Deliveries.Roll r)
            : base(r)
        {

            Year = r.Year;
            Starts = r.Starts;
            Ends = r.Ends;
            Warehouse = r.Warehouse;
            Truck = r.Truck;
            Collaborator = r.Collaborator;
            Received = r.Received;
            Keeping = r.Keeping;
            Branch = r.Branch;

        }

    }

}
