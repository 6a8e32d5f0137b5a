/*
 * Java-bound callback for the firmware download that receives a progress percentage, a finish
 * count, and a final success flag with a message.
 */
using Android.OS;
using Android.Runtime;
using Java.Interop;
using System;

namespace Woyou.Aidlservice.Jiuiv5
{
    public interface IYmodemSPI : global::Android.OS.IInterface, global::Android.Runtime.IJavaObject, global::System.IDisposable, IJavaPeerable
    {
        void SendPercent(float percent);
        void SendFinish(int count);
        void OnFinishYmodemDownload(bool flag, string msg);
    }
}
