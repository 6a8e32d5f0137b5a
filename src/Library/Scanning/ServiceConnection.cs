/*
 * Holds the scanner service interface while the Android binding is live. OnServiceConnected wraps
 * the binder as IScanInterface and OnServiceDisconnected clears it, so callers must check Service
 * for null.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Com.Sunmi.Scanner;

namespace AlsaTix.Library.Scanning
{
    public class ServiceConnection : Java.Lang.Object, IServiceConnection
    {
        public IScanInterface Service { get; private set; }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            Service = IScanInterfaceStub.AsInterface(service) ;
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            Service = null;
        }
    }

}
