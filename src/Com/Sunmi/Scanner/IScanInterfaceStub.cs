/*
 * Carries scanner commands across Android Binder IPC in both directions. A service subclasses the
 * stub and implements the four abstract operations. Incoming calls arrive in OnTransact, which
 * checks the interface token, reads any arguments from the parcel, calls the matching abstract
 * method and writes the reply header. Clients call AsInterface on a binder they received. They get
 * the object itself when it is local, or a Proxy that packs each call into a parcel and sends it
 * under the matching transaction code. Both sides must agree on the descriptor string and the
 * numeric codes, so renumbering or reordering them breaks existing peers.
 */
using System;
using Android.Runtime;

namespace Com.Sunmi.Scanner {
    public abstract class IScanInterfaceStub : Android.OS.Binder, Android.OS.IInterface, Android.Runtime.IJavaObject, System.IDisposable, Java.Interop.IJavaPeerable, IScanInterface {
        /// <summary>
        /// Interface token written at the head of every request parcel and checked by
        /// EnforceInterface on receipt; it is also the key that QueryLocalInterface matches against
        /// the AttachInterface registration in the constructor.
        /// </summary>
        const string descriptor = "com.sunmi.scanner.IScanInterface";
        /// <summary>
        /// Transaction codes that identify each method on the wire: the proxy sends them and
        /// OnTransact switches on them, so each value must match the peer's numbering.
        /// </summary>
        internal const int TransactionSendKeyEvent = 1;
        internal const int TransactionScan = 2;
        internal const int TransactionStop = 3;
        internal const int TransactionGetScannerModel = 4;

        /// <summary>
        /// Registering this object under the descriptor lets QueryLocalInterface on the same binder
        /// return it, so callers of AsInterface in the same process skip parceling entirely.
        /// </summary>
        public IScanInterfaceStub () {
            AttachInterface (this, descriptor);
        }

        /// <summary>
        /// Returns null for a null binder, the object itself when the binder is local and
        /// implements the interface, and otherwise a new Proxy wrapping the binder; each remote
        /// lookup builds a fresh proxy.
        /// </summary>
        public static Com.Sunmi.Scanner.IScanInterface? AsInterface (Android.OS.IBinder? obj) {
            if (obj == null)
                return null;
            var iin = obj.QueryLocalInterface (descriptor);
            if (iin is Com.Sunmi.Scanner.IScanInterface res)
                return res;
            return new Com.Sunmi.Scanner.IScanInterfaceStub.Proxy (obj);
        }

        /// <summary>
        /// Hides the inherited member so the stub hands itself out as the binder passed to other
        /// processes.
        /// </summary>
        public new Android.OS.IBinder AsBinder () {
            return this;
        }

        /// <summary>
        /// Returns true for each code handled here; any other code falls through to the base Binder
        /// implementation.
        /// </summary>
        protected override bool OnTransact (int code, Android.OS.Parcel data, Android.OS.Parcel? reply, Android.OS.TransactionFlags flags)
        {
            switch (code) {
                case TransactionSendKeyEvent:
                {
                    data.EnforceInterface (descriptor);
                    Android.Views.KeyEvent? key;
                    // A leading int flags whether a KeyEvent follows: nonzero means the parcelable
                    // was written, zero means null, mirroring the order the proxy's SendKeyEvent
                    // writes them.
                    if ((data.ReadInt ()) != 0) {
                        key = (Android.Views.KeyEvent?) Android.Views.KeyEvent.Creator.CreateFromParcel (data);
                    } else {
                        key = null;
                    }
                    SendKeyEvent (key);
                    // The reply parcel may be null, hence the conditional write; the no-exception
                    // header is what the proxy's ReadException expects to find first.
                    reply?.WriteNoException ();
                    return true;
                }
                case TransactionScan:
                {
                    data.EnforceInterface (descriptor);
                    Scan ();
                    reply?.WriteNoException ();
                    return true;
                }
                case TransactionStop:
                {
                    data.EnforceInterface (descriptor);
                    Stop ();
                    reply?.WriteNoException ();
                    return true;
                }
                case TransactionGetScannerModel:
                {
                    data.EnforceInterface (descriptor);
                    int __result = GetScannerModel ();
                    reply?.WriteNoException ();
                    // The result follows the no-exception header, the same order in which the
                    // proxy reads them back.
                    reply?.WriteInt (__result);
                    return true;
                }
                case Android.OS.IBinder.InterfaceTransaction:
                {
                    // Answers the descriptor query with the interface token.
                    reply!.WriteString (descriptor);
                    return true;
                }
            }
            return base.OnTransact (code, data, reply, flags);
        }

        public abstract void SendKeyEvent (Android.Views.KeyEvent? key);
        public abstract void Scan ();
        public abstract void Stop ();
        public abstract int GetScannerModel ();
        /// <summary>
        /// Client-side implementation used when the service lives in another process; it holds only
        /// the remote binder and turns each method call into one blocking transaction.
        /// </summary>
        public class Proxy : Java.Lang.Object, Com.Sunmi.Scanner.IScanInterface {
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
                return IScanInterfaceStub.descriptor;
            }

            public void SendKeyEvent (Android.Views.KeyEvent? key)
            {
                // Both parcels come from the Parcel pool and go back in the finally block, even
                // when Transact or ReadException throws.
                Android.OS.Parcel data = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data.WriteInterfaceToken (IScanInterfaceStub.descriptor);
                    // The presence flag goes ahead of the KeyEvent so OnTransact can tell a null
                    // key from a real event.
                    if ((key != null)) {
                        data.WriteInt (1);
                        key.WriteToParcel (data, Android.OS.ParcelableWriteFlags.None);
                    }
                    else {
                        data.WriteInt (0);
                    }
                    // TransactionFlags.None makes this a two-way call that blocks until the service
                    // replies.
                    _ = this.remote.Transact (IScanInterfaceStub.TransactionSendKeyEvent, data, reply, Android.OS.TransactionFlags.None);
                    // Throws locally if the service wrote an exception into the reply instead of
                    // the no-exception header.
                    reply.ReadException ();
                } finally {
                    reply.Recycle ();
                    data.Recycle ();
                }
            }

            public void Scan ()
            {
                Android.OS.Parcel data = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data.WriteInterfaceToken (IScanInterfaceStub.descriptor);
                    _ = this.remote.Transact (IScanInterfaceStub.TransactionScan, data, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    reply.Recycle ();
                    data.Recycle ();
                }
            }

            public void Stop ()
            {
                Android.OS.Parcel data = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data.WriteInterfaceToken (IScanInterfaceStub.descriptor);
                    _ = this.remote.Transact (IScanInterfaceStub.TransactionStop, data, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    reply.Recycle ();
                    data.Recycle ();
                }
            }

            public int GetScannerModel ()
            {
                Android.OS.Parcel data = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                // Starts at 0 so the variable is definitely assigned; if the try block throws, the
                // method exits before returning it.
                int __result = default;
                try {
                    data.WriteInterfaceToken (IScanInterfaceStub.descriptor);
                    _ = this.remote.Transact (IScanInterfaceStub.TransactionGetScannerModel, data, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                    // Read only after ReadException, because the header comes before the int in
                    // the reply.
                    __result = reply.ReadInt ();
                } finally {
                    reply.Recycle ();
                    data.Recycle ();
                }
                return __result;
            }

        }
    }
}
