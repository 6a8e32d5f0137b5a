/*
 * Branch lookup row that adds a Company Guid and two icon byte arrays to Auxiliary.
 */
using System;
using AlsaTix.Deliveries;
using AlsaTix.Data.Attributes;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    public class Branch : Auxiliary
    {

        public Guid Company { get; set; }
        public byte[] Icon { get; set; }
        public byte[] Icon_wcd { get; set; }
        
        public Branch()
        {
        }

        public Branch(InfraTable a)
            : base(a)
        {
        }

        /// <summary>
        /// Copies both icons from the delivered record, but Company keeps its default here.
        /// </summary>
        public Branch(Deliveries.Branch r)
            : base(r)
        {
            Icon = r.ICON;
            Icon_wcd = r.Icon_wcd;
        }
        
    }
    
}
