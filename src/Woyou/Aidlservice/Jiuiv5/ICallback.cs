/*
 * Java-bound callback passed to the printer service methods, reporting a success flag, a returned
 * string, or a code with a message.
 */
using Android.OS;
using Android.Runtime;
using Java.Interop;
using System;

namespace Woyou.Aidlservice.Jiuiv5
{
    public interface ICallback : global::Android.OS.IInterface, global::Android.Runtime.IJavaObject, global::System.IDisposable, IJavaPeerable
    {
        void OnRunResult(bool isSuccess);
        void OnReturnString(string result);
        void OnRaiseException(int code, string msg);
        void OnPrintResult(int code, string msg);
    }
}
