/*
 * Carries calls to the printer service across a binder. AsInterface picks either the local
 * implementation or a Proxy around a remote binder. Each Proxy method packs its arguments into a
 * Parcel behind the interface token, sends it with that method's transaction code and blocks until
 * the reply arrives. The reply is checked for a remote exception before any return value is read
 * from it. The stub registers itself under the descriptor in its constructor, and that
 * registration is what lets AsInterface find a service in the same process. The codes and the
 * argument order of every method must agree with the service's side.
 */
using System;
using Android.Runtime;

namespace Woyou.Aidlservice.Jiuiv5 {
    /// <summary>
    /// The printer interface's binder: a printer service in the same process derives from it, and
    /// the app turns the binder it is given into an IWoyouService with AsInterface.
    /// </summary>
    public abstract class IWoyouServiceStub : Android.OS.Binder, Android.OS.IInterface, Android.Runtime.IJavaObject, System.IDisposable, Java.Interop.IJavaPeerable, IWoyouService {
        /// <summary>
        /// Must match the interface token the remote side writes, or EnforceInterface rejects the
        /// call.
        /// </summary>
        const string descriptor = "woyou.aidlservice.jiuiv5.IWoyouService";
        /// <summary>
        /// One code per method, in the order of IWoyouService.
        /// </summary>
        internal const int TransactionUpdateFirmware = 1;
        /// <summary>
        /// Each value here is passed as the first argument of Transact. The service dispatches on
        /// the number alone, so a code that differs from the service's numbering calls a different
        /// method with misread arguments.
        /// </summary>
        internal const int TransactionGetFirmwareStatus = 2;
        internal const int TransactionGetServiceVersion = 3;
        internal const int TransactionPrinterInit = 4;
        internal const int TransactionPrinterSelfChecking = 5;
        internal const int TransactionGetPrinterSerialNo = 6;
        internal const int TransactionGetPrinterVersion = 7;
        internal const int TransactionGetPrinterModal = 8;
        internal const int TransactionGetPrintedLength = 9;
        internal const int TransactionLineWrap = 10;
        internal const int TransactionSendRAWData = 11;
        internal const int TransactionSetAlignment = 12;
        internal const int TransactionSetFontName = 13;
        internal const int TransactionSetFontSize = 14;
        internal const int TransactionPrintText = 15;
        internal const int TransactionPrintTextWithFont = 16;
        internal const int TransactionPrintColumnsText = 17;
        internal const int TransactionPrintBitmap = 18;
        internal const int TransactionPrintBarCode = 19;
        internal const int TransactionPrintQRCode = 20;
        internal const int TransactionPrintOriginalText = 21;

        /// <summary>
        /// Registering under the descriptor makes QueryLocalInterface on this binder return it, so
        /// AsInterface skips the Proxy within the same process.
        /// </summary>
        public IWoyouServiceStub () {
            AttachInterface (this, descriptor);
        }

        /// <summary>
        /// A binder of this process (the service itself) is used directly; any other binder is
        /// wrapped in a Proxy. Null in gives null out.
        /// </summary>
        public static Woyou.Aidlservice.Jiuiv5.IWoyouService? AsInterface (Android.OS.IBinder? obj) {
            if (obj == null)
                return null;
            // QueryLocalInterface returns an object only for a binder that lives in this process;
            // for a remote binder it gives null, and the Proxy path follows.
            var iin = obj.QueryLocalInterface (descriptor);
            // A local object that does not implement IWoyouService falls through to a Proxy around
            // the same binder.
            if (iin is Woyou.Aidlservice.Jiuiv5.IWoyouService res)
                return res;
            return new Woyou.Aidlservice.Jiuiv5.IWoyouServiceStub.Proxy (obj);
        }

        /// <summary>
        /// The stub is its own binder, so handing it out gives the service object itself.
        /// </summary>
        public new Android.OS.IBinder AsBinder () {
            return this;
        }

        /// <summary>
        /// Each abstract method is one call of the printer service; a service in this process
        /// implements them, while a caller holding a remote binder reaches the service through
        /// Proxy below.
        /// </summary>
        public abstract void UpdateFirmware (byte[]? buffer, long size, string? filename, Woyou.Aidlservice.Jiuiv5.IYmodemSPI? iapInterface);
        public abstract int GetFirmwareStatus ();
        public abstract string? GetServiceVersion ();
        public abstract void PrinterInit (Woyou.Aidlservice.Jiuiv5.ICallback? callback);
        public abstract void PrinterSelfChecking (Woyou.Aidlservice.Jiuiv5.ICallback? callback);
        public abstract string? GetPrinterSerialNo ();
        public abstract string? GetPrinterVersion ();
        public abstract string? GetPrinterModal ();
        public abstract void GetPrintedLength (Woyou.Aidlservice.Jiuiv5.ICallback? callback);
        public abstract void LineWrap (int n, Woyou.Aidlservice.Jiuiv5.ICallback? callback);
        public abstract void SendRAWData (byte[]? data, Woyou.Aidlservice.Jiuiv5.ICallback? callback);
        public abstract void SetAlignment (int alignment, Woyou.Aidlservice.Jiuiv5.ICallback? callback);
        public abstract void SetFontName (string? typeface, Woyou.Aidlservice.Jiuiv5.ICallback? callback);
        public abstract void SetFontSize (float fontsize, Woyou.Aidlservice.Jiuiv5.ICallback? callback);
        public abstract void PrintText (string? text, Woyou.Aidlservice.Jiuiv5.ICallback? callback);
        public abstract void PrintTextWithFont (string? text, string? typeface, float fontsize, Woyou.Aidlservice.Jiuiv5.ICallback? callback);
        public abstract void PrintColumnsText (string[]? colsTextArr, int[]? colsWidthArr, int[]? colsAlign, Woyou.Aidlservice.Jiuiv5.ICallback? callback);
        public abstract void PrintBitmap (Android.Graphics.Bitmap? bitmap, Woyou.Aidlservice.Jiuiv5.ICallback? callback);
        public abstract void PrintBarCode (string? data, int symbology, int height, int width, int textposition, Woyou.Aidlservice.Jiuiv5.ICallback? callback);
        public abstract void PrintQRCode (string? data, int modulesize, int errorlevel, Woyou.Aidlservice.Jiuiv5.ICallback? callback);
        public abstract void PrintOriginalText (string? text, Woyou.Aidlservice.Jiuiv5.ICallback? callback);
        /// <summary>
        /// The caller's side of the interface. Each method marshals its arguments into a Parcel,
        /// sends it to remote and blocks until the reply comes back, because no call uses the
        /// one-way flag.
        /// </summary>
        public class Proxy : Java.Lang.Object, Woyou.Aidlservice.Jiuiv5.IWoyouService {
            /// <summary>
            /// The binder that AsInterface received; every call goes to it.
            /// </summary>
            private Android.OS.IBinder remote;

            public Proxy (Android.OS.IBinder remote)
            {
                this.remote = remote;
            }

            public Android.OS.IBinder AsBinder()
            {
                // Returns the remote binder, not the proxy, so passing this interface on to
                // another call sends the service's own binder.
                return this.remote;
            }

            /// <summary>
            /// Returns the same token that each call writes first, so both sides name the same
            /// interface.
            /// </summary>
            public string GetInterfaceDescriptor ()
            {
                return IWoyouServiceStub.descriptor;
            }

            public void UpdateFirmware (byte[]? buffer, long size, string? filename, Woyou.Aidlservice.Jiuiv5.IYmodemSPI? iapInterface)
            {
                // The parcels come from the system pool, and data_ is handed back in finally.
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    // The token has to be the first write, because the service checks it before it
                    // reads any argument.
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    // The fields follow the parameter order (byte array, size, file name, callback
                    // binder), and the service reads them back in that order; moving a write
                    // shifts every later field.
                    data_.WriteByteArray (buffer);
                    data_.WriteLong (size);
                    data_.WriteString (filename);
                    // A null callback is sent as a null binder, so the call still goes out without
                    // one.
                    data_.WriteStrongBinder (iapInterface?.AsBinder ());
                    // Transact waits for the service. Its bool result is dropped, and an error
                    // thrown by the service reaches this side only through ReadException.
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionUpdateFirmware, data_, reply, Android.OS.TransactionFlags.None);
                    // Rethrows an exception that the service wrote into the reply; a void call
                    // reads nothing more.
                    reply.ReadException ();
                } finally {
                    // Runs even when Transact or ReadException throws, so data_ goes back to the
                    // pool in both cases.
                    data_.Recycle ();
                }
            }

            public int GetFirmwareStatus ()
            {
                // Each call obtains its own pair of parcels, so calls made at the same time share
                // no buffer.
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionGetFirmwareStatus, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                    // The reply starts with the exception header, so the int can be read only
                    // after ReadException has consumed that header.
                    return reply.ReadInt ();
                } finally {
                    data_.Recycle ();
                }
            }

            public string? GetServiceVersion ()
            {
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionGetServiceVersion, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                    // Read as a string, which can be null if the service wrote none.
                    return reply.ReadString ();
                } finally {
                    data_.Recycle ();
                }
            }

            public void PrinterInit (Woyou.Aidlservice.Jiuiv5.ICallback? callback)
            {
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    // Only the callback goes out, and nothing is read from the reply past its
                    // exception header.
                    data_.WriteStrongBinder (callback?.AsBinder ());
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionPrinterInit, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    data_.Recycle ();
                }
            }

            public void PrinterSelfChecking (Woyou.Aidlservice.Jiuiv5.ICallback? callback)
            {
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    // Same parcel layout as PrinterInit; only the transaction code differs.
                    data_.WriteStrongBinder (callback?.AsBinder ());
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionPrinterSelfChecking, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    data_.Recycle ();
                }
            }

            /// <summary>
            /// The three string getters share one pattern: the token alone goes out, and the string
            /// is read after the exception header.
            /// </summary>
            public string? GetPrinterSerialNo ()
            {
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionGetPrinterSerialNo, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                    return reply.ReadString ();
                } finally {
                    data_.Recycle ();
                }
            }

            /// <summary>
            /// Works like the serial-number getter; only the transaction code, and with it the
            /// field the service returns, differs.
            /// </summary>
            public string? GetPrinterVersion ()
            {
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionGetPrinterVersion, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                    return reply.ReadString ();
                } finally {
                    data_.Recycle ();
                }
            }

            public string? GetPrinterModal ()
            {
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionGetPrinterModal, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                    return reply.ReadString ();
                } finally {
                    data_.Recycle ();
                }
            }

            /// <summary>
            /// The method returns nothing itself, and the reply is read only for an exception.
            /// </summary>
            public void GetPrintedLength (Woyou.Aidlservice.Jiuiv5.ICallback? callback)
            {
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    data_.WriteStrongBinder (callback?.AsBinder ());
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionGetPrintedLength, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    data_.Recycle ();
                }
            }

            public void LineWrap (int n, Woyou.Aidlservice.Jiuiv5.ICallback? callback)
            {
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    // n is written before the callback, matching the order in which the service
                    // unpacks the parameters.
                    data_.WriteInt (n);
                    data_.WriteStrongBinder (callback?.AsBinder ());
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionLineWrap, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    data_.Recycle ();
                }
            }

            public void SendRAWData (byte[]? data, Woyou.Aidlservice.Jiuiv5.ICallback? callback)
            {
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    // A null array is written with a length of -1, so the service can tell null
                    // from empty.
                    data_.WriteByteArray (data);
                    data_.WriteStrongBinder (callback?.AsBinder ());
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionSendRAWData, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    data_.Recycle ();
                }
            }

            public void SetAlignment (int alignment, Woyou.Aidlservice.Jiuiv5.ICallback? callback)
            {
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    // The alignment number goes out unchecked; which values are valid is up to the
                    // service.
                    data_.WriteInt (alignment);
                    data_.WriteStrongBinder (callback?.AsBinder ());
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionSetAlignment, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    data_.Recycle ();
                }
            }

            public void SetFontName (string? typeface, Woyou.Aidlservice.Jiuiv5.ICallback? callback)
            {
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    // A null typeface is written as a null string, not skipped, so the callback
                    // binder stays where the service expects it.
                    data_.WriteString (typeface);
                    data_.WriteStrongBinder (callback?.AsBinder ());
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionSetFontName, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    data_.Recycle ();
                }
            }

            public void SetFontSize (float fontsize, Woyou.Aidlservice.Jiuiv5.ICallback? callback)
            {
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    // The value has to be read back as a float, because writing another type here
                    // would shift the callback binder that follows it.
                    data_.WriteFloat (fontsize);
                    data_.WriteStrongBinder (callback?.AsBinder ());
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionSetFontSize, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    data_.Recycle ();
                }
            }

            public void PrintText (string? text, Woyou.Aidlservice.Jiuiv5.ICallback? callback)
            {
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    // The text is the only argument before the callback; the printing itself
                    // happens on the service's side, and this call only delivers the text and
                    // waits for the reply.
                    data_.WriteString (text);
                    data_.WriteStrongBinder (callback?.AsBinder ());
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionPrintText, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    data_.Recycle ();
                }
            }

            /// <summary>
            /// Sends the text together with a font name and size in a single transaction.
            /// </summary>
            public void PrintTextWithFont (string? text, string? typeface, float fontsize, Woyou.Aidlservice.Jiuiv5.ICallback? callback)
            {
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    data_.WriteString (text);
                    // Text, font name and size go in parameter order, ahead of the callback.
                    data_.WriteString (typeface);
                    data_.WriteFloat (fontsize);
                    data_.WriteStrongBinder (callback?.AsBinder ());
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionPrintTextWithFont, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    data_.Recycle ();
                }
            }

            public void PrintColumnsText (string[]? colsTextArr, int[]? colsWidthArr, int[]? colsAlign, Woyou.Aidlservice.Jiuiv5.ICallback? callback)
            {
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    // Each array is written with its own length, so the three are sent
                    // independently, and the proxy does not compare their lengths.
                    data_.WriteStringArray (colsTextArr);
                    data_.WriteIntArray (colsWidthArr);
                    data_.WriteIntArray (colsAlign);
                    data_.WriteStrongBinder (callback?.AsBinder ());
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionPrintColumnsText, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    data_.Recycle ();
                }
            }

            public void PrintBitmap (Android.Graphics.Bitmap? bitmap, Woyou.Aidlservice.Jiuiv5.ICallback? callback)
            {
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    // A flag of 1 or 0 marks whether a bitmap follows, so the service can tell a
                    // missing bitmap from one whose data begins at that point in the parcel.
                    if (bitmap != null) {
                        data_.WriteInt (1);
                        // The bitmap is flattened into the parcel itself, so the parcel grows with
                        // the bitmap's size.
                        bitmap.WriteToParcel (data_, Android.OS.ParcelableWriteFlags.None);
                    } else {
                        // For a null bitmap only the flag is written, so the callback binder
                        // follows it directly.
                        data_.WriteInt (0);
                    }
                    data_.WriteStrongBinder (callback?.AsBinder ());
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionPrintBitmap, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    data_.Recycle ();
                }
            }

            /// <summary>
            /// The barcode content and its format settings reach the service unchanged; the proxy
            /// does no checks of its own.
            /// </summary>
            public void PrintBarCode (string? data, int symbology, int height, int width, int textposition, Woyou.Aidlservice.Jiuiv5.ICallback? callback)
            {
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    // The data string comes first, then the four ints (symbology, height, width
                    // and text position), then the callback.
                    data_.WriteString (data);
                    data_.WriteInt (symbology);
                    data_.WriteInt (height);
                    data_.WriteInt (width);
                    data_.WriteInt (textposition);
                    data_.WriteStrongBinder (callback?.AsBinder ());
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionPrintBarCode, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    data_.Recycle ();
                }
            }

            public void PrintQRCode (string? data, int modulesize, int errorlevel, Woyou.Aidlservice.Jiuiv5.ICallback? callback)
            {
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    // Module size and error level follow the data as plain ints, and the service
                    // gives them their meaning.
                    data_.WriteString (data);
                    data_.WriteInt (modulesize);
                    data_.WriteInt (errorlevel);
                    data_.WriteStrongBinder (callback?.AsBinder ());
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionPrintQRCode, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    data_.Recycle ();
                }
            }

            /// <summary>
            /// Same parcel layout as PrintText; only the transaction code selects this method on
            /// the service.
            /// </summary>
            public void PrintOriginalText (string? text, Woyou.Aidlservice.Jiuiv5.ICallback? callback)
            {
                Android.OS.Parcel data_ = Android.OS.Parcel.Obtain ();
                Android.OS.Parcel reply = Android.OS.Parcel.Obtain ();
                try {
                    data_.WriteInterfaceToken (IWoyouServiceStub.descriptor);
                    data_.WriteString (text);
                    data_.WriteStrongBinder (callback?.AsBinder ());
                    _ = this.remote.Transact (IWoyouServiceStub.TransactionPrintOriginalText, data_, reply, Android.OS.TransactionFlags.None);
                    reply.ReadException ();
                } finally {
                    data_.Recycle ();
                }
            }
        }
    }
}
