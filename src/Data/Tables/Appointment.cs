/*
 * Holds one appointment: a truck's visit to a customer, its times, keys, flags and print state.
 * The copying constructor takes most fields from a downloaded Deliveries.Appointment. Status comes
 * from the caller instead. Number, PrintDate, Locked, Additional and the three print flags are
 * never copied, so a fresh copy has Number 0, PrintDate at DateTime.MinValue and those flags
 * false. Receipt.PrintDocument later fills in Number, Printed and PrintDate.
 */
using System;
using AlsaTix.Data.Templates;
using AlsaTix.Library;

namespace AlsaTix.Data.Tables
{
    /// <summary>
    /// A visit of a truck to a customer on a day: the pick-up receipt and the delivery it carries,
    /// its times, status and print state.
    /// </summary>
    public class Appointment : GuidBase
    {

        public DateTime DoDate { get; set; }
        public DateTime Start { get; set; }
        public DateTime Finish { get; set; }
        public DateTime Arrival { get; set; }
        /// <summary>
        /// Duration and ExtraTime are kept as DateTime, like the other times, and copied unchanged.
        /// </summary>
        public DateTime Duration { get; set; }
        public DateTime ExtraTime { get; set; }
        public DateTime PrintDate { get; set; }
        public Guid Customer { get; set; }
        public Guid DeliveryAddress { get; set; }
        public Guid Truck { get; set; }
        public Guid Route { get; set; }
        public Guid Receipt { get; set; }
        public Guid Delivery { get; set; }
        public Guid Type { get; set; }
        public Guid Serie { get; set; }
        public Guid Pricelist { get; set; }
        public Guid MainService { get; set; }
        /// <summary>
        /// Holds an AppStatus as its int value.
        /// </summary>
        public int Status { get; set; }
        public short Group { get; set; }
        /// <summary>
        /// new hides the base class's Sort with a short of the same name; code that reads the row
        /// through the base type gets the base member, not this one.
        /// </summary>
        public new short Sort { get; set; }
        /// <summary>
        /// 0 means unnumbered. Receipt.PrintDocument then assigns LastDocuNum + 1 when
        /// AutoNumbering is on; for example, LastDocuNum 41 gives Number 42.
        /// </summary>
        public int Number { get; set; }
        public short Month { get; set; }
        public double Advance { get; set; }
        public int Discount { get; set; }
        public decimal Distance { get; set; }
        public bool Keeping { get; set; }
        public bool CallBefore { get; set; }
        public bool ExtraWork { get; set; }
        public bool UseSpare { get; set; }
        public bool Additional { get; set; }
        public bool Locked { get; set; }
        public bool Printed { get; set; }
        public bool IsDeliveryPrinted { get; set; }
        public bool SecondCopyPrinted { get; set; }
        public string Description { get; set; }
        public string Tasks { get; set; }

        public Appointment()
        {
        }

        /// <summary>
        /// Copies an appointment downloaded from the server with the status given.
        /// </summary>
        public Appointment(Deliveries.Appointment r, AppStatus status)
        {
            OID = r.OID;
            DoDate = r.DoDate;
            Start = r.Start;
            Finish = r.Finish;
            Arrival = r.Arrival;
            Duration = r.Duration;
            ExtraTime = r.ExtraTime;
            // Only the OIDs of the nested customer and delivery address are kept. If either object
            // is null, this line throws NullReferenceException.
            Customer = r.Customer.OID;
            DeliveryAddress = r.DeliveryAddress.OID;
            Truck = r.Truck;
            Route = r.Route;
            Receipt = r.Receipt;
            Delivery = r.Delivery;
            Type = r.Type;
            Serie = r.Serie;
            Pricelist = r.Pricelist;
            Group = r.Group;
            Sort = r.Sort;
            Distance = r.Distance;
            CallBefore = r.CallBefore;
            ExtraWork = r.ExtraWork;
            UseSpare = r.UseSpare;
            Description = r.Description;
            Tasks = r.Tasks;
            Created = r.Created;
            Updated = r.Updated;
            MainService = r.MainService;
            Keeping = r.Keeping;
            Advance = r.Advance;
            Discount = r.Discount;
            Month = r.Month;
            Counter = r.Counter;
            // The status is the argument's, not anything from the download.
            Status = (int)status;
        }

    }

}
