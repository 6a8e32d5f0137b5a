// Android stand-in: Java.Lang, Java.Interop, Java.IO, Java.Nio, Java.Util and Java.Util.Concurrent.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Java.Interop
{
    public interface IJavaPeerable : IDisposable
    {
    }
}

namespace Java.Lang
{
    public class Object : IJavaObject, Java.Interop.IJavaPeerable
    {
        /// <summary>
        /// Does nothing here; Xamarin's Java.Lang.Object.Dispose releases the object's Java peer.
        /// </summary>
        public virtual void Dispose()
        {
        }

        public static implicit operator Object(int value) => new Integer(value);

        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static explicit operator int(Object value) => ((Integer)value).Value;
    }

    public interface ICharSequence : IJavaObject, Java.Interop.IJavaPeerable
    {
    }

    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public abstract class Number : Object
    {
    }

    public sealed class Integer : Number
    {
        internal readonly int Value;

        public Integer(int v)
        {
            Value = v;
        }

        public override string ToString() => Value.ToString();

        public override bool Equals(object o) => o is Integer i && i.Value == Value;

        public override int GetHashCode() => Value;
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;

        public String(string s)
        {
            value = s ?? "";
        }

        public override string ToString() => value;

        public override bool Equals(object o) => o is String s && s.value == value;

        public override int GetHashCode() => value.GetHashCode();
    }

    public class Runnable : Object, IRunnable
    {
        readonly Action handler;

        public Runnable(Action handler)
        {
            this.handler = handler;
        }

        public void Run() => handler();
    }

    public sealed class Runtime : Object
    {
        public static Runtime GetRuntime() => new Runtime();

        public int AvailableProcessors() => Environment.ProcessorCount;
    }

    public class Thread : Object, IRunnable
    {
        public virtual void Run()
        {
        }

        /// <summary>
        /// Runs on a .NET background thread, which process exit does not wait for, unlike a
        /// non-daemon Java thread.
        /// </summary>
        public void Start() => new System.Threading.Thread(Run) { IsBackground = true }.Start();
    }

    public class ClassCastException : InvalidCastException
    {
        public ClassCastException(string message) : base(message)
        {
        }
    }

    public class SecurityException : Exception
    {
        public SecurityException(string message) : base(message)
        {
        }
    }
}

namespace Java.IO
{
    public interface ISerializable : IJavaObject
    {
    }

    public class IOException : Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }

    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            Path = path;
        }

        public File(File parent, string child) : this(System.IO.Path.Combine(parent.Path, child))
        {
        }

        public string Path { get; }

        public string Name => System.IO.Path.GetFileName(Path);

        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);

        public bool Mkdirs()
        {
            if (Exists())
            {
                return false;
            }
            System.IO.Directory.CreateDirectory(Path);
            return true;
        }

        /// <summary>
        /// Entries come sorted ordinally here; Java's listFiles guarantees no order.
        /// </summary>
        public File[] ListFiles() => System.IO.Directory.Exists(Path)
            ? System.IO.Directory.GetFileSystemEntries(Path).OrderBy(p => p, StringComparer.Ordinal).Select(p => new File(p)).ToArray()
            : null;

        public bool Delete()
        {
            if (System.IO.File.Exists(Path))
            {
                System.IO.File.Delete(Path);
                return true;
            }
            if (System.IO.Directory.Exists(Path) && !System.IO.Directory.EnumerateFileSystemEntries(Path).Any())
            {
                System.IO.Directory.Delete(Path);
                return true;
            }
            return false;
        }

        public override string ToString() => Path;
    }
}

namespace Java.Nio
{
    public abstract class Buffer : Java.Lang.Object
    {
        public abstract int Remaining();
    }

    public abstract class ByteBuffer : Buffer
    {
        public abstract ByteBuffer Get(byte[] dst, int offset, int length);
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object, Java.IO.ISerializable
    {
        readonly string tag;

        public Locale(string tag)
        {
            this.tag = tag;
        }

        public static Locale Default { get; set; } = new Locale(System.Globalization.CultureInfo.CurrentCulture.Name.Replace('-', '_'));

        public override string ToString() => tag;
    }
}

namespace Java.Util.Concurrent
{
    public interface IExecutor : IJavaObject
    {
        void Execute(Java.Lang.IRunnable command);
    }

    public interface IExecutorService : IExecutor
    {
    }

    public static class Executors
    {
        /// <summary>
        /// Java throws IllegalArgumentException for n below 1; here 0 makes every command wait
        /// forever.
        /// </summary>
        public static IExecutorService NewFixedThreadPool(int n) => new PoolExecutor(n);

        sealed class PoolExecutor : Java.Lang.Object, IExecutorService
        {
            readonly System.Threading.SemaphoreSlim slots;

            public PoolExecutor(int n)
            {
                slots = new System.Threading.SemaphoreSlim(n);
            }

            /// <summary>
            /// Each command holds a .NET pool thread while it waits for one of n slots; unlike
            /// Java's fixed pool, waiting commands need not start in submission order.
            /// </summary>
            public void Execute(Java.Lang.IRunnable command) => System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                slots.Wait();
                try
                {
                    command.Run();
                }
                finally
                {
                    slots.Release();
                }
            });
        }
    }
}
