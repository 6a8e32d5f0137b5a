using System;

namespace AlsaTix.Library.Adapters
{
    /// <summary>
    /// The counts of one day: appointments, receipts, incoming items, deliveries and outgoing
    /// items.
    /// </summary>
    public class AppSum
    {
        public DateTime Day { get; set; }
        public int Apps { get; set; }
        public int Receipts { get; set; }
        public int Incoming { get; set; }
        public int Deliveries { get; set; }
        public int Outgoings { get; set; }
    }
}
