/*
 * Carries callback notifications over Android Binder IPC from the side that produces results to
 * the side that receives them. The receiver subclasses the stub and implements the four abstract
 * handlers. OnTransact checks the token, reads each argument in the order the proxy wrote it and
 * dispatches to the matching handler. The sender gets an ICallback through AsInterface: the local
 * object when in the same process, otherwise a Proxy that writes the token, arguments and code
 * into a parcel and waits for the reply. The descriptor, the codes and the argument order together
 * form the wire contract and must stay identical on both sides.
 */
using System;
using Android.Runtime;

namespace Woyou.Aidlservice.Jiuiv5 {
    public abstract class ICallbackStub : Android.OS.Binder, Android.OS.IInterface, Android.Runtime.IJavaObject, System.IDisposable, Java.Interop.IJavaPeerable, ICallback {
        /// <summary>
        /// Token checked on every incoming call and used by QueryLocalInterface to find an
        /// in-process implementation.
        /// </summary>
        const string descriptor = "woyou.aidlservice.jiuiv5.ICallback";
        /// <summary>
        /// Numbered from 1 in declaration order; the peer must use the same numbers for the same
        /// methods.
        /// </summary>
        internal const int TransactionOnRunResult = 1;
        internal const int TransactionOnReturnString = 2;
        internal const int TransactionOnRaiseException = 3;
        internal const int TransactionOnPrintResult = 4;

        public ICallbackStub () {
            AttachInterface (this, descriptor);
        }

        /// <summary>
        /// A null binder gives null; a binder whose local interface is an ICallback is returned
        /// as-is; any other binder is wrapped in a new Proxy.
        /// </summary>
        public static Woyou.Aidlservice.Jiuiv5.ICallback? AsInterface (Android.OS.IBinder? obj) {
            if (obj == null)
                return null;
            var iin = obj.QueryLocalInterface (descriptor);
            if (iin is Woyou.Aidlservice.Jiuiv5.ICallback res)
                return res;
            return new Woyou.Aidlservice.Jiuiv5.ICallbackStub.Proxy (obj);
        }

        public new Android.OS.IBinder AsBinder () {
            return this;
        }

        protected override bool OnTransact (int code, Android.OS.Parcel data, Android.OS.Parcel? reply, Android.OS.TransactionFlags flags)
        {
            switch (code) {
                case TransactionOnRunResult:
                {
                    data.EnforceInterface (descriptor);
                    bool isSuccess;
                    // Booleans travel as ints: the proxy writes 1 or 0, and any nonzero value
                    // reads back as true.
                    isSuccess = data.ReadInt() != 0;
                    OnRunResult (isSuccess);
                    reply?.WriteNoException ();
                    return true;
                }
                case TransactionOnReturnString:
                {
                    data.EnforceInterface (descriptor);
                    string? result;
                    // ReadString can yield null, so a null string sent through the proxy reaches
                    // OnReturnString as null.
                    result = data.ReadString();
                    OnReturnString (result);
                    reply?.WriteNoException ();
                    return true;
                }
                case TransactionOnRaiseException:
                {
                    data.EnforceInterface (descriptor);
                    // Named with a trailing underscore because the method parameter is already
                    // called code.
                    int code_;
                    // The int is read before the string because the proxy writes them in that
                    // order; reading in any other order would misinterpret the parcel.
                    code_ = data.ReadInt();
                    string? msg;
                    msg = data.ReadString();
                    OnRaiseException (code_, msg);
                    reply?.WriteNoException ();
                    return true;
                }
                case TransactionOnPrintResult:
                {
                    data.EnforceInterface (descriptor);
                    int code_;
                    code_ = data.ReadInt();
                    string? msg;
                    msg = data.ReadString();
                    OnPrintResult (code_, msg);
                    return true;
                }
                case Android.OS.IBinder.InterfaceTransaction:
                {
                    reply!.WriteString (descriptor);
                    return true;
                }
            }
            return base.OnTransact (code, data, reply, flags);
        }

        public abstract void OnRunResult (bool isSuccess);
        public abstract void OnReturnString (string? result);
        public abstract void OnRaiseException (int code, string? msg);
        public abstract void OnPrintResult (int code, string? msg);
        /// <summary>
        /// Client-side implementation for a callback that lives in another process; it keeps only
        /// the remote binder and sends one blocking transaction per call.
        /// </summary>
        public class Proxy : Java.Lang.Object, Woyou.Aidlservice.Jiuiv5.ICallback {
            private Android.OS.IBinder remote;

            public Proxy (Android.OS.IBinder remote)
            {
                this.remote = remote;
            }

            public Android.OS.IBinder AsBinder()
            {
                return this.remote;
            }

            public string GetInterfaceDescriptor ()
            {
                return ICallbackStub.descriptor;
            }

            public void OnRunResult (bool isSuccess)
            {
                // Parcels come from the shared pool and are recycled in finally whether or not the
                // transaction throws.
                Android.OS.Parcel data = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data.WriteInterfaceToken (ICallbackStub.descriptor);
                    // Encodes the flag as 1 or 0 so that the nonzero check in OnTransact restores
                    // it.
                    data.WriteInt (isSuccess ? 1 : 0);
                    _ = this.remote.Transact (ICallbackStub.TransactionOnRunResult, data, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    reply.Recycle ();
                    data.Recycle ();
                }
            }

            public void OnReturnString (string? result)
            {
                Android.OS.Parcel data = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data.WriteInterfaceToken (ICallbackStub.descriptor);
                    data.WriteString (result);
                    _ = this.remote.Transact (ICallbackStub.TransactionOnReturnString, data, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    reply.Recycle ();
                    data.Recycle ();
                }
            }

            public void OnRaiseException (int code, string? msg)
            {
                Android.OS.Parcel data = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data.WriteInterfaceToken (ICallbackStub.descriptor);
                    // Code is written ahead of the message to match the read order in OnTransact.
                    data.WriteInt (code);
                    data.WriteString (msg);
                    _ = this.remote.Transact (ICallbackStub.TransactionOnRaiseException, data, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    reply.Recycle ();
                    data.Recycle ();
                }
            }

            public void OnPrintResult (int code, string? msg)
            {
                Android.OS.Parcel data = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data.WriteInterfaceToken (ICallbackStub.descriptor);
                    data.WriteInt (code);
                    data.WriteString (msg);
                    _ = this.remote.Transact (ICallbackStub.TransactionOnPrintResult, data, reply, Android.OS.TransactionFlags.None);
                    // Rethrows on the caller's side any exception the receiver wrote into the
                    // reply header.
                    reply.ReadException ();
                } finally {
                    reply.Recycle ();
                    data.Recycle ();
                }
            }

        }
    }
}
