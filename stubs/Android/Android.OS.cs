// Android stand-in: Android.OS (bundles, binder and parcels, the main looper, handlers, folders).
using System;
using System.Collections.Generic;

namespace Android.OS
{
    public interface IParcelable : Android.Runtime.IJavaObject, Java.Interop.IJavaPeerable
    {
    }

    public interface IParcelableCreator : Android.Runtime.IJavaObject
    {
        Java.Lang.Object CreateFromParcel(Parcel source);
    }

    [Flags]
    public enum ParcelableWriteFlags
    {
        None = 0,
    }

    [Flags]
    public enum TransactionFlags
    {
        None = 0,
        Oneway = 1,
    }

    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();

        public Java.Lang.Object GetParcelable(string key) => Get<Java.Lang.Object>(key);

        public string GetString(string key) => Get<string>(key);

        /// <summary>
        /// A key present with null or a non-string value gives null here; Android's getString gives
        /// the default in both cases.
        /// </summary>
        public string GetString(string key, string defaultValue) => Map.ContainsKey(key) ? Get<string>(key) : defaultValue;

        public void PutParcelable(string key, IParcelable value) => Map[key] = value;

        public void PutString(string key, string value) => Map[key] = value;

        internal T Get<T>(string key) => Map.TryGetValue(key, out var v) && v is T t ? t : default(T);
    }

    public interface IInterface : Android.Runtime.IJavaObject, Java.Interop.IJavaPeerable
    {
        IBinder AsBinder();
    }

    // A class rather than an interface: net48 allows no constant in an interface, and the app switches on InterfaceTransaction.
    public abstract class IBinder : Java.Lang.Object
    {
        public const int InterfaceTransaction = 1598968902;

        public abstract IInterface QueryLocalInterface(string descriptor);

        public abstract bool Transact(int code, Parcel data, Parcel reply, TransactionFlags flags);
    }

    public class Binder : IBinder
    {
        IInterface owner;
        string descriptor;

        public void AttachInterface(IInterface owner, string descriptor)
        {
            this.owner = owner;
            this.descriptor = descriptor;
        }

        public override IInterface QueryLocalInterface(string descriptor) => descriptor == this.descriptor ? owner : null;

        public override bool Transact(int code, Parcel data, Parcel reply, TransactionFlags flags)
        {
            data.Rewind();
            var handled = OnTransact(code, data, reply, flags);
            reply?.Rewind();
            return handled;
        }

        protected virtual bool OnTransact(int code, Parcel data, Parcel reply, TransactionFlags flags)
        {
            if (code != IBinder.InterfaceTransaction)
            {
                return false;
            }
            reply.WriteString(descriptor);
            return true;
        }
    }

    // In-process parcel: a sequence of typed values with a read cursor.
    public sealed class Parcel : Java.Lang.Object
    {
        readonly List<object> values = new List<object>();
        int position;

        public static Parcel Obtain() => new Parcel();

        public void Recycle()
        {
            values.Clear();
            position = 0;
        }

        internal void Rewind() => position = 0;

        internal void Write(object value) => values.Add(value);

        internal T Read<T>()
        {
            if (position >= values.Count)
            {
                return default(T);
            }
            var v = values[position++];
            // A read of the wrong type throws, whereas an Android parcel reads the raw bytes as
            // the asked type.
            if (v != null && !(v is T))
            {
                throw new InvalidOperationException("Parcel: read " + typeof(T).Name + " where " + v.GetType().Name + " was written");
            }
            return (T)v;
        }

        public void WriteInt(int val) => Write(val);

        public int ReadInt() => Read<int>();

        public void WriteString(string val) => Write(val);

        public string ReadString() => Read<string>();

        public void WriteByteArray(byte[] b) => Write(b);

        public byte[] CreateByteArray() => Read<byte[]>();

        public void WriteLong(long val) => Write(val);

        public long ReadLong() => Read<long>();

        public void WriteFloat(float val) => Write(val);

        public float ReadFloat() => Read<float>();

        public void WriteStringArray(string[] val) => Write(val);

        public string[] CreateStringArray() => Read<string[]>();

        public void WriteIntArray(int[] val) => Write(val);

        public int[] CreateIntArray() => Read<int[]>();

        public void WriteStrongBinder(IBinder val) => Write(val);

        public IBinder ReadStrongBinder() => Read<IBinder>();

        public void WriteInterfaceToken(string interfaceName) => Write(interfaceName);

        public void EnforceInterface(string interfaceName)
        {
            if (Read<string>() != interfaceName)
            {
                throw new System.Security.SecurityException("Binder invocation to an incorrect interface");
            }
        }

        public void WriteNoException() => Write(0);

        public void ReadException()
        {
            if (Read<int>() != 0)
            {
                // Any nonzero code throws InvalidOperationException with the next string, where
                // Android maps the code to a matching exception type.
                throw new InvalidOperationException(Read<string>());
            }
        }
    }

    // The device runs Android 9, as Xamarin.Essentials.DeviceInfo.Version says.
    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public enum BuildVersionCodes
    {
        P = 28,
        S = 31,
    }

    public static class Environment
    {
        public static string DirectoryDcim => "DCIM";
    }

    public sealed class StrictMode : Java.Lang.Object
    {
        /// <summary>
        /// The policy is ignored; Android installs it for the process.
        /// </summary>
        public static void SetVmPolicy(VmPolicy policy)
        {
        }

        public sealed class VmPolicy : Java.Lang.Object
        {
            public sealed class Builder : Java.Lang.Object
            {
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }

    // The app's UI thread: one message queue served by one thread.
    public sealed class Looper : Java.Lang.Object
    {
        internal readonly StandIn.UiLoop Loop;

        internal Looper(StandIn.UiLoop loop)
        {
            Loop = loop;
        }

        public static Looper MainLooper { get; internal set; }
    }

    public class Handler : Java.Lang.Object
    {
        readonly Looper looper;

        /// <summary>
        /// Uses the main looper from any thread, whereas Android's no-argument Handler takes the
        /// calling thread's looper and throws when it has none.
        /// </summary>
        public Handler() : this(Looper.MainLooper)
        {
        }

        public Handler(Looper looper)
        {
            this.looper = looper;
        }

        public bool Post(Action action)
        {
            looper.Loop.Enqueue(action);
            return true;
        }
    }
}
