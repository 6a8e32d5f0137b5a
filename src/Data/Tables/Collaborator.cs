using System;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    /// <summary>
    /// A collaborator with the colour its customers are shown in and two logos.
    /// </summary>
    public class Collaborator : Auxiliary
    {

        public string COLOR { get; set; }
        public byte[] Icon { get; set; }
        public byte[] Icon_wcd { get; set; }

        public Collaborator()
        {
        }

        public Collaborator(Deliveries.Collaborator r)
            : base(r)
        {
            COLOR = r.COLOR;
            Icon = r.ICON;
            Icon_wcd = r.Icon_wcd;
        }

    }

}
