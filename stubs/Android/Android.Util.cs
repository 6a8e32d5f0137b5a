// Android stand-in: Android.Util (attribute sets, log, sparse arrays).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Util
{
    public interface IAttributeSet : Android.Runtime.IJavaObject
    {
    }

    public enum LogPriority
    {
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
    }

    // Log lines go to standard error, as logcat would show them.
    public sealed class Log : Java.Lang.Object
    {
        public static int WriteLine(LogPriority priority, string tag, string msg)
        {
            var line = priority.ToString()[0] + "/" + tag + ": " + msg;
            Console.Error.WriteLine(line);
            return line.Length;
        }

        public static int Debug(string tag, string msg) => WriteLine(LogPriority.Debug, tag, msg);

        public static int Info(string tag, string msg) => WriteLine(LogPriority.Info, tag, msg);

        public static int Error(string tag, string msg) => WriteLine(LogPriority.Error, tag, msg);

        public static int Error(string tag, string format, params object[] args) => WriteLine(LogPriority.Error, tag, string.Format(format, args));
    }

    public class SparseBooleanArray : Java.Lang.Object
    {
        readonly SortedDictionary<int, bool> map = new SortedDictionary<int, bool>();

        public int Size() => map.Count;

        public int KeyAt(int index) => map.Keys.ElementAt(index);

        public bool ValueAt(int index) => map.Values.ElementAt(index);

        internal bool Get(int key) => map.TryGetValue(key, out var v) && v;

        internal void Put(int key, bool value) => map[key] = value;

        internal void Clear() => map.Clear();
    }
}
