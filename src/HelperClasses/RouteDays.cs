using System;

namespace AlsaTix.HelperClasses
{
    /// <summary>
    /// One route day: its date and how many appointments it has.
    /// </summary>
    public class RouteDays
    {
        public DateTime DoDate { get; set; }
        public int Apps { get; set; }
    }
}
