/*
 * Holds one advertisement row. The copying constructor lets the Auxiliary base copy the shared
 * fields first, then copies the two header lines, the PrintHeaders flag and both logos.
 */
using System;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    /// <summary>
    /// An advertisement printed on the receipts: two header lines and two logos.
    /// </summary>
    public class Advertisement : Auxiliary
    {

        public string Header1 { get; set; }
        public string Header2 { get; set; }
        public bool PrintHeaders { get; set; }
        public byte[] Icon { get; set; }
        public byte[] Icon_wcd { get; set; }

        public Advertisement()
        {
        }

        public Advertisement(Deliveries.Advertisement r)
            : base(r)
        {
            Header1 = r.Header1;
            Header2 = r.Header2;
            PrintHeaders = r.PrintHeaders;
            // The source names this logo ICON; Icon_wcd keeps its name.
            Icon = r.ICON;
            Icon_wcd = r.Icon_wcd;
        }

    }

}
