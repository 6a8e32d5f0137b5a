/*
 * Receives broadcasts and reads the intent's action into a local, doing nothing further with it.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace AlsaTix.Library.BroadcastReceivers
{
    class ReadBroadcast : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            String action = intent.Action;
        }
    }
}
