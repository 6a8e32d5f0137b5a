/*
 * Warehouse lookup row that adds a Color text and a Collaborator Guid to Auxiliary.
 */
using System;
using AlsaTix.Deliveries;
using AlsaTix.Data.Attributes;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    public class Warehouse : Auxiliary
    {

        public string Color { get; set; }
        public Guid Collaborator { get; set; }

        public Warehouse()
        {
        }

        public Warehouse(InfraTable a)
            : base(a)
        {
        }

        /// <summary>
        /// Copies Color and Collaborator from the delivered warehouse; the shared fields come from
        /// the Auxiliary base constructor.
        /// </summary>
        public Warehouse(Deliveries.Warehouse r)
            : base(r)
        {
            Color = r.Color;
            Collaborator = r.Collaborator;
        }

    }
    
}
