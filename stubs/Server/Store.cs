// Web-service replacement: its data, the shipped seed plus what clients upload to the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>
    /// One card payment or other print a truck reported; kept one JSON line each in prints.jsonl.
    /// </summary>
    public class PrintRecord
    {
        public DateTime Time;
        public string Truck, OID, Data;
        public short Type;
        public long Number;
        public Guid Id;
    }

    public class Store
    {
        /// <summary>The folder for uploads, set by the host before the first request.</summary>
        public static string DataDir;
        static readonly object gate = new object();
        static Store current;

        public Company[] Companies;
        public Branch[] Branches;
        public Warehouse[] Warehouses;
        public Advertisement[] Advertisements;
        public Categorie[] Categories;
        public Quality[] Qualities;
        public Color[] Colors;
        public Size[] Sizes;
        public Service[] Services;
        public CarpetRemark[] CarpetRemarks;
        public Collaborator[] Collaborators;
        public Region[] Regions;
        public TaxOffice[] TaxOffices;
        public Profession[] Professions;
        public Floor[] Floors;
        public Pricelist[] Pricelists;
        public Price[] Prices;
        public PaymentMethod[] PaymentMethods;
        public Truck[] Trucks;
        public DocumentType[] DocumentTypes;
        public DocumentSerie[] DocumentSeries;
        public Route[] Routes;
        public Shelf[] Shelves;
        public Roll[] Rolls;
        public Customer[] Customers;
        public Address[] Addresses;
        public Appointment[] Appointments;
        public Delivery[] Deliveries;
        List<PrintRecord> prints = new List<PrintRecord>();

        public static Store Current
        {
            get
            {
                lock (gate)
                {
                    if (current == null)
                    {
                        string seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");
                        current = JsonConvert.DeserializeObject<Store>(File.ReadAllText(seed));
                        current.Link(DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified));
                    }
                    return current;
                }
            }
        }

        /// <summary>
        /// Dates the seed's rows relative to today, resolves the objects the seed names by OID and
        /// replays the prints stored in the data folder.
        /// </summary>
        void Link(DateTime today)
        {
            Func<long, long> code = c => c < 100000000L ? today.Year * 100000000L + c : c;
            var home = new Address { OID = Guid.Empty, DESCRIPTION = "ΕΔΡΑ ΠΕΛΑΤΗ", Name = "", AreaCode = "00000", Lat = "0", Lon = "0" };
            Addresses = new[] { home }.Concat(Addresses).ToArray();
            foreach (var r in Rolls)
            {
                r.Year = (short)today.Year;
                r.Starts = code(r.Starts);
                r.Ends = code(r.Ends);
            }
            foreach (var a in Appointments)
            {
                a.DoDate = today.AddDays(a.Day);
                a.Start = a.DoDate + a.Start.TimeOfDay;
                a.Finish = a.DoDate + a.Finish.TimeOfDay;
                a.Arrival = a.Start;
                a.Created = a.Updated = today.AddDays(a.Day - 2).AddHours(18);
                a.Customer = Customers.First(c => c.OID == a.Customer.OID);
                a.DeliveryAddress = a.DeliveryAddress == null ? home : Addresses.First(x => x.OID == a.DeliveryAddress.OID);
                Truck t = Trucks.First(x => x.OID == a.Truck);
                a.Type = t.ReceiptType;
                a.Serie = t.Serie;
            }
            foreach (var d in Deliveries)
            {
                Appointment a = Appointments.First(x => x.OID == d.Appointment);
                a.Delivery = d.OID;
                d.DoDate = a.DoDate;
                d.Customer = a.Customer.OID;
                foreach (var o in d.Outgoings)
                {
                    o.Carpet.OID = code(o.Carpet.OID);
                    o.Carpet.Category = Categories.First(c => c.OID == o.Carpet.Category.OID);
                    o.Carpet.Shelf = Shelves.First(s => s.OID == o.Carpet.Shelf.OID);
                }
                foreach (var p in d.Payments)
                {
                    p.Method = PaymentMethods.First(m => m.OID == p.Method.OID);
                }
            }
            string file = DataFile("prints.jsonl");
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file).Where(l => l.Trim() != ""))
                {
                    Apply(JsonConvert.DeserializeObject<PrintRecord>(line));
                }
            }
        }

        /// <summary>
        /// The rows InfraChange on the device takes its latest date from.
        /// </summary>
        public IEnumerable<InfraTable> InfraRows()
        {
            return new InfraTable[][] { Companies, Branches, Advertisements, CarpetRemarks, Categories, Collaborators, Colors, DocumentTypes,
                DocumentSeries, Floors, Professions, Qualities, Regions, Sizes, TaxOffices, Trucks, Warehouses, Prices }.SelectMany(x => x);
        }

        /// <summary>
        /// The rows of one type, by its name, for GetObject.
        /// </summary>
        public IEnumerable<object> Rows(string type)
        {
            switch (type)
            {
                case "Address": return Addresses;
                case "Customer": return Customers;
                case "Appointment": return Appointments;
                case "Delivery": return Deliveries;
                default:
                    return InfraRows().Concat(Services).Concat(Pricelists).Concat(PaymentMethods).Concat(Routes).Concat(Shelves).Concat(Rolls)
                        .Where(r => r.GetType().Name == type);
            }
        }

        public static Guid ToGuid(string s)
        {
            Guid g;
            return Guid.TryParse(s, out g) ? g : Guid.Empty;
        }

        /// <summary>
        /// A coordinate written with either decimal separator (the device sends el-GR, "37,98").
        /// </summary>
        public static double? ToNumber(string s)
        {
            double d;
            return double.TryParse((s ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : (double?)null;
        }

        /// <summary>
        /// Upper case without accents, so a search matches "Παπαδόπουλος" with "ΠΑΠΑΔΟΠΟΥΛΟΣ".
        /// </summary>
        public static string Fold(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in (s ?? "").Replace('ς', 'σ').Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    sb.Append(char.ToUpperInvariant(c));
                }
            }
            return sb.ToString();
        }

        public static string DataFile(params string[] parts)
        {
            string path = Path.Combine(new[] { DataDir }.Concat(parts).ToArray());
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }

        /// <summary>
        /// A name from a client used as a file name: only its last part, "_" when empty.
        /// </summary>
        public static string SafeName(string s)
        {
            string n = Path.GetFileName((s ?? "").Replace('\\', '/'));
            return n == "" || n == "." || n == ".." ? "_" : n;
        }

        public void Append(string file, string line)
        {
            lock (gate)
            {
                File.AppendAllText(DataFile(file), line + "\n");
            }
        }

        /// <summary>
        /// Stores a print under the truck's next document number; a card payment for a delivery
        /// document (or an appointment with one) becomes a payment of that delivery.
        /// </summary>
        public void AddPrint(string oid, string truck, short type, string data)
        {
            lock (gate)
            {
                var p = new PrintRecord { Time = DateTime.Now, Truck = truck, OID = oid, Type = type, Data = data, Id = Guid.NewGuid() };
                p.Number = LastPrint(truck)?.Number + 1 ?? 1;
                Append("prints.jsonl", JsonConvert.SerializeObject(p));
                Apply(p);
            }
        }

        public PrintRecord LastPrint(string truck)
        {
            lock (gate)
            {
                return prints.LastOrDefault(p => p.Truck == truck);
            }
        }

        void Apply(PrintRecord p)
        {
            prints.Add(p);
            Appointment a = Appointments.FirstOrDefault(x => x.OID == ToGuid(p.OID));
            Delivery d = Deliveries.FirstOrDefault(x => x.OID == (a == null ? ToGuid(p.OID) : a.Delivery));
            PaymentMethod card = PaymentMethods.FirstOrDefault(m => m.Method == paymentMethod.paymentMethod_7);
            decimal amount = 0;
            try
            {
                amount = (JObject.Parse(p.Data ?? "")["amount"]?.Value<decimal>() ?? 0) / 100;
            }
            catch (JsonException)
            {
            }
            if (d != null && card != null && amount > 0)
            {
                d.Payments = d.Payments.Concat(new[] { new Payment { OID = p.Id, Method = card, Value = amount } }).ToArray();
            }
        }
    }
}
