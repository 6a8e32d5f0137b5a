/*
 * Holds the Woyou printer service interface while the Android service is bound, clearing it to
 * null when the connection drops.
 */
using Android.Content;
using Android.OS;
using Woyou.Aidlservice.Jiuiv5;

namespace AlsaTix.Library.Printing
{
    public class WoyouServiceConnection : Java.Lang.Object, IServiceConnection
    {
        public IWoyouService Service { get; private set; }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            Service = IWoyouServiceStub.AsInterface(service);
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            Service = null;
        }
    }
}
