using System;

namespace AlsaTix.Library.Data
{
    /// <summary>
    /// A type of appointment: its key and the name the settings show.
    /// </summary>
    public class AppTypes
    {

        public short OID { get; set; }
        public string DESCRIPTION { get; set; }

    }

}
