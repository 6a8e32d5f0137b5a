// Android stand-in: Android.Runtime (binding helpers), plus the Task member net48 lacks.
using System;
using System.Linq;
using Java.Lang;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
    }

    public static class CharSequence
    {
        public static ICharSequence[] ArrayFromStringArray(string[] val) => val?.Select(s => (ICharSequence)new Java.Lang.String(s)).ToArray();
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Only a C# cast; Xamarin's JavaCast checks the Java type and may return a new wrapper.
        /// </summary>
        public static T JavaCast<T>(this IJavaObject instance) where T : class, IJavaObject => (T)instance;
    }
}

namespace System.Threading.Tasks
{
    public static class StandInTaskExtensions
    {
        extension(Task t)
        {
            public bool IsCompletedSuccessfully => t.Status == TaskStatus.RanToCompletion;
        }
    }
}
