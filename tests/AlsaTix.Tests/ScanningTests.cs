using System;
using Android.App;
using Android.Content;
using AlsaTix.Library.BroadcastReceivers;
using Xunit;

namespace AlsaTix.Tests
{
    [Collection("App")]
    public class ScanningTests
    {
        /// <summary>Hands the scanner's broadcast to the receiver; the code it decodes.</summary>
        static string Scan(string data)
        {
            string code = null;
            var receiver = new SunmiReceiver();
            receiver.ScanReceived += (s, e) => code = e.res.Text;
            receiver.OnReceive(Application.Context, new Intent(SunmiReceiver.ACTION_DATA_CODE_RECEIVED).PutExtra("data", data));
            return code;
        }

        // {0} is this year: a short code is the current year's, of collaborator 000. A code may
        // come with the symbology prefix of the scanner (a V2s): Code39, Code128 of nine digits
        // (year, collaborator, number), EAN-13.
        [Theory]
        [InlineData("123", "{0}00000123")]
        [InlineData("1234567", "{0}01234567")]
        [InlineData("2023001234565", "202300123456")]
        [InlineData("]ZB123", "{0}00000123")]
        [InlineData("]ZD240912345", "202400912345")]
        [InlineData("]ZA2023001234565", "202300123456")]
        public void AScannedCodeBecomesTheTwelveDigitItemCode(string scanned, string code)
        {
            Assert.Equal(string.Format(code, DateTime.Today.Year), Scan(scanned));
        }
    }
}
