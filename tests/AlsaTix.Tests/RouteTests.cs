using System.Collections.Generic;
using System.Linq;
using Android.App;
using AlsaTix.Library;
using AlsaTix.Library.Adapters;
using Xunit;
using Appointment = AlsaTix.Library.Data.Appointment;

namespace AlsaTix.Tests
{
    [Collection("App")]
    public class RouteTests
    {
        static List<int> Shown(bool showPrinted)
        {
            var apps = new List<Appointment>
            {
                new Appointment { Status = 2, Group = 0, Sort = 1 },
                new Appointment { Status = 1, Group = 1, Sort = 1 },
                new Appointment { Status = 0, Group = 2, Sort = 1 },
                new Appointment { Status = 0, Group = 0, Sort = 3 },
                new Appointment { Status = 3, Group = 0, Sort = 2 },
            };
            Settings.ShowPrinted = showPrinted;
            var adapter = new RouteAppsAdapter(Application.Context, new List<Appointment>(), null);
            adapter.SetData(apps);
            return Enumerable.Range(0, adapter.ItemCount).Select(i => apps.IndexOf(adapter.item(i))).ToList();
        }

        [Fact]
        public void PrintedAppointmentsAreHiddenUnlessShowPrinted()
        {
            try
            {
                Assert.Equal(new[] { 3, 2, 1 }, Shown(false));
                Assert.Equal(new[] { 0, 4, 3, 1, 2 }, Shown(true));
            }
            finally
            {
                Settings.ShowPrinted = false;
            }
        }
    }
}
