using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AlsaTix.Library.BroadcastReceivers;
using StandIn;
using Xunit;

namespace AlsaTix.Tests
{
    [Collection("App")]
    public class ScanningTests
    {
        /// <summary>A plain screen for the messages to show on.</summary>
        public class Screen : Activity
        {
        }

        /// <summary>Hands the scanner's broadcast to the receiver; the code it decodes, if any.</summary>
        static string Scan(string data)
        {
            string code = null;
            var receiver = new SunmiReceiver();
            receiver.ScanReceived += (s, e) => code = e.res.Text;
            receiver.OnReceive(Application.Context, new Intent(SunmiReceiver.ACTION_DATA_CODE_RECEIVED).PutExtra("data", data));
            return code;
        }

        static IEnumerable<string> Texts(View view) => view is TextView text ? new[] { text.Text }
            : view is ViewGroup group ? Enumerable.Range(0, group.ChildCount).SelectMany(i => Texts(group.GetChildAt(i))) : new string[0];

        // {0} is this year: a short code is the current year's, of collaborator 000.
        [Theory]
        [InlineData("123", "{0}00000123")]
        [InlineData("1234567", "{0}01234567")]
        [InlineData("2023001234565", "202300123456")]
        public void AScannedCodeBecomesTheTwelveDigitItemCode(string scanned, string code)
        {
            Assert.Equal(string.Format(code, DateTime.Today.Year), Scan(scanned));
        }

        [Fact]
        public void ACodeThatIsNotANumberIsRefusedWithAMessage()
        {
            Device.Run(() => Application.Context.StartActivity(new Intent(Application.Context, typeof(Screen))));
            Assert.True(Device.WaitIdle());
            var screen = Device.CurrentActivity;
            try
            {
                Assert.Null(Scan("12A45"));
                Assert.True(Device.WaitIdle());

                var dialog = Device.Dialogs.Last();
                Assert.Equal("Αναζήτηση είδους", dialog.ToString());
                Assert.Contains("Δεν είναι αριθμός ! 12A45", Texts(dialog.Window.DecorView));
                Device.Back();
            }
            finally
            {
                Device.Run(screen.Finish);
                Device.WaitIdle();
            }
        }
    }
}
