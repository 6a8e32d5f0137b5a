using System;
using SQLite;

namespace AlsaTix.Data.Templates
{
    /// <summary>
    /// Base of the local tables: a Guid key, the times the row was created and updated, a counter
    /// and a sort order.
    /// </summary>
    public class GuidBase
    {

        [PrimaryKey]
        public Guid OID { get; set; }
        public DateTime Created { get; set; }
        public DateTime Updated { get; set; }
        public int Counter { get; set; }
        public int Sort { get; set; }

        public GuidBase()
        {
        }

    }

}
