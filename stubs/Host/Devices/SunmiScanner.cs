// Host device stand-in: the Sunmi scanner service (bound as com.sunmi.scanner.IScanInterface); a scan broadcasts the code read.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Com.Sunmi.Scanner;

namespace Host.Devices
{
    public sealed class SunmiScanner : IScanInterfaceStub
    {
        public const string Action = "com.sunmi.scanner.IScanInterface";

        /// <summary>The codes in front of the scanner: a scan the app asks for reads the next one.</summary>
        public Queue<string> Codes { get; } = new Queue<string>();

        /// <summary>The scan key with a code in front of the scanner: the service broadcasts what it read.</summary>
        public void Read(string code) => Application.Context.SendBroadcast(new Intent("com.sunmi.scanner.ACTION_DATA_CODE_RECEIVED").PutExtra("data", code));

        public override void Scan()
        {
            if (Codes.Count > 0)
            {
                Read(Codes.Dequeue());
            }
        }

        public override void Stop()
        {
        }

        public override void SendKeyEvent(KeyEvent key)
        {
        }

        public override int GetScannerModel() => 2;
    }
}
