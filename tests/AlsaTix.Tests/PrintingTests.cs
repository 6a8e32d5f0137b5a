using System;
using System.Linq;
using AlsaTix.Library;
using AlsaTix.Library.Printing;
using Host.Devices;
using StandIn;
using Xunit;
using Tables = AlsaTix.Data.Tables;

namespace AlsaTix.Tests
{
    [Collection("App")]
    public class PrintingTests
    {
        [Fact]
        public void TheDailyRouteReportPrintsARowPerAppointmentOfTodayAndTheTotals()
        {
            var printer = SunmiPrinter.Install();
            var db = Helper.dbHelper.db;
            Helper.dbHelper.CleanApps();
            var truck = new Tables.Truck { OID = Guid.NewGuid(), DESCRIPTION = "ΦΟΡΤΗΓΟ ΔΟΚΙΜΗΣ", ENABLED = true, Plate = "ΤΕΣ-9999" };
            var service = new Tables.Service { OID = Guid.NewGuid(), CODE = "ΠΛ", DESCRIPTION = "ΠΛΥΣΙΜΟ", ENABLED = true };
            var customer = new Tables.Customer { OID = Guid.NewGuid(), LastName = "ΠΑΠΑΔΟΠΟΥΛΟΣ" };
            var kept = new Tables.Appointment { OID = Guid.NewGuid(), DoDate = DateTime.Today, Customer = customer.OID, MainService = service.OID, Number = 42, Keeping = true, Additional = true };
            var plain = new Tables.Appointment { OID = Guid.NewGuid(), DoDate = DateTime.Today, Customer = customer.OID, MainService = service.OID, Number = 7 };
            var tomorrow = new Tables.Appointment { OID = Guid.NewGuid(), DoDate = DateTime.Today.AddDays(1), Customer = customer.OID, MainService = service.OID, Number = 8 };
            db.InsertAll(new object[] { truck, service, customer, kept, plain, tomorrow });
            db.InsertAll(new[] { new Tables.Incoming { Appointment = kept.OID, Repairs = "" }, new Tables.Incoming { Appointment = kept.OID } });
            Settings.Truck = truck.OID.ToString();
            int before = printer.Paper.Count;
            try
            {
                var sunmi = Sunmi.getInstance();
                Assert.True(Device.WaitIdle());
                sunmi.PrintRouteDetails();
                Assert.True(Device.WaitIdle());
            }
            finally
            {
                db.Delete(truck);
                db.Delete(service);
                Helper.dbHelper.CleanApps();
            }

            var page = printer.Paper.Skip(before).Select(l => l.TrimEnd()).ToList();
            Assert.Equal(new string('-', 38), page[0]);
            Assert.Equal("ΗΜΕΡΗΣΙΑ ΚΑΤΑΣΤΑΣΗ", page[1]);
            Assert.Equal("ΤΕΣ-9999", page[3]);
            Assert.Single(page, l => l.StartsWith("00042   2 ") && l.EndsWith(" ΠΛ * * +"));
            Assert.Single(page, l => l.StartsWith("00007   0 ") && l.EndsWith(" ΠΛ"));
            Assert.DoesNotContain(page, l => l.StartsWith("00008"));
            Assert.Single(page, l => l.StartsWith("    2   2 "));
            Assert.Equal("ΥΠΟΓΡΑΦΗ", page[page.Count - 6]);
        }
    }
}
