/*
 * SQLite row that records one print: Guid references, separate Day and Time values, a series, an
 * Int64 number and a Carpets text.
 */
using System;
using SQLite;

namespace AlsaTix.Data.Tables
{
    public class PrintLog
    {

        [PrimaryKey, AutoIncrement]
        public System.Guid OID { get; set; }
        public System.Guid AID { get; set; }
        public System.Guid DID { get; set; }
        public System.Guid CID { get; set; }
        public System.DateTime Day { get; set; }
        public System.DateTime Time { get; set; }
        public System.Guid Truck { get; set; }
        public System.Guid Type { get; set; }
        public System.Guid Serie { get; set; }
        public Int64 Num { get; set; }
        public string Carpets { get; set; }
        /// <summary>
        /// UDATE is a separate timestamp column and is not tied to Day or Time here.
        /// </summary>
        public System.DateTime UDATE { get; set; }

    }

}
