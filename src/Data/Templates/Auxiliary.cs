using System;
using AlsaTix.Deliveries;

namespace AlsaTix.Data.Templates
{
    /// <summary>
    /// Base of the reference tables: a code, a description and an enabled flag over GuidBase.
    /// </summary>
    public class Auxiliary : GuidBase
    {

        public string CODE { get; set; }
        public string DESCRIPTION { get; set; }
        public bool ENABLED { get; set; }

        public Auxiliary()
        {
        }

        /// <summary>
        /// Copies the common fields of a row downloaded from the server.
        /// </summary>
        public Auxiliary(InfraTable a)
        {
            OID = a.OID;
            CODE = a.Code;
            DESCRIPTION = a.Description;
            ENABLED = a.Enabled;
            Sort = a.Sort;
            Created = a.Created;
            Updated = a.Updated;
        }

    }

}
