using System;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    /// <summary>
    /// One item received with a pick-up appointment: its code, category, quality, size, service,
    /// colours, repairs and remarks.
    /// </summary>
    public class Incoming : GuidBase
    {

        public Guid Appointment { get; set; }
        public long Carpet { get; set; }
        public Guid Category { get; set; }
        public Guid Quality { get; set; }
        public Guid Size { get; set; }
        public Guid Service { get; set; }
        public Guid Color { get; set; }
        public string Colors { get; set; }
        public string Repairs { get; set; }
        public string CarpetRemarks { get; set; }
        /// <summary>
        /// -1 keeps what the appointment says, 0 no, 1 yes.
        /// </summary>
        public short Keeping { get; set; }
        public bool Canceled { get; set; }
        public string Remarks { get; set; }
        public string Description { get; set; }

        public Incoming()
        {
            // Items are inserted without a key, so each new instance gets its own.
            OID = Guid.NewGuid();
        }

    }

}
