/*
 * Java-bound callback that receives a single byte array of result data.
 */
using Android.OS;
using Android.Runtime;
using Java.Interop;
using System;

namespace Woyou.Aidlservice.Jiuiv5
{
    public interface ITax : global::Android.OS.IInterface, global::Android.Runtime.IJavaObject, global::System.IDisposable, IJavaPeerable
    {
        void OnDataResult(byte[] data);
    }
}
