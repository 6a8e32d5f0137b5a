/*
 * Delivers a byte-array result over Android Binder IPC through a one-method interface. A receiver
 * subclasses the stub and implements OnDataResult. OnTransact verifies the token, rebuilds the
 * array from the parcel and passes it on. A sender calls AsInterface to get either the in-process
 * object or a Proxy that writes the array into a parcel under the same transaction code.
 */
using System;
using Android.Runtime;

namespace Woyou.Aidlservice.Jiuiv5 {
    public abstract class ITaxStub : Android.OS.Binder, Android.OS.IInterface, Android.Runtime.IJavaObject, System.IDisposable, Java.Interop.IJavaPeerable, ITax {
        const string descriptor = "woyou.aidlservice.jiuiv5.ITax";
        /// <summary>
        /// The single method code; OnTransact passes any other code to the base Binder.
        /// </summary>
        internal const int TransactionOnDataResult = 1;

        public ITaxStub () {
            AttachInterface (this, descriptor);
        }

        /// <summary>
        /// Returns null for a null binder, the local ITax when one is registered under the
        /// descriptor, and otherwise a new Proxy around the binder.
        /// </summary>
        public static Woyou.Aidlservice.Jiuiv5.ITax? AsInterface (Android.OS.IBinder? obj) {
            if (obj == null)
                return null;
            var iin = obj.QueryLocalInterface (descriptor);
            if (iin is Woyou.Aidlservice.Jiuiv5.ITax res)
                return res;
            return new Woyou.Aidlservice.Jiuiv5.ITaxStub.Proxy (obj);
        }

        public new Android.OS.IBinder AsBinder () {
            return this;
        }

        protected override bool OnTransact (int code, Android.OS.Parcel data, Android.OS.Parcel? reply, Android.OS.TransactionFlags flags)
        {
            switch (code) {
                case TransactionOnDataResult:
                {
                    data.EnforceInterface (descriptor);
                    // Named with a trailing underscore because the incoming parcel parameter is
                    // already called data.
                    byte[]? data_;
                    // CreateByteArray reads back the length-prefixed array that WriteByteArray
                    // produced, so a null array sent by the proxy arrives as null.
                    data_ = data.CreateByteArray();
                    OnDataResult (data_);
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

        public abstract void OnDataResult (byte[]? data);
        public class Proxy : Java.Lang.Object, Woyou.Aidlservice.Jiuiv5.ITax {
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
                return ITaxStub.descriptor;
            }

            public void OnDataResult (byte[]? data)
            {
                // Named data_ because data is the payload parameter; both pooled parcels are
                // recycled in finally.
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (ITaxStub.descriptor);
                    // The array is the only argument and goes after the token, matching the single
                    // read in OnTransact.
                    data_.WriteByteArray (data);
                    _ = this.remote.Transact (ITaxStub.TransactionOnDataResult, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    reply.Recycle ();
                    data_.Recycle ();
                }
            }

        }
    }
}
