// Android stand-in: Android.Net (URIs with their query parameters).
using System;
using System.Linq;

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString) => new StringUri(uriString);

        /// <summary>
        /// The path goes in as given, neither made absolute nor percent-encoded as Android's
        /// fromFile does.
        /// </summary>
        public static Uri FromFile(Java.IO.File file) => Parse("file://" + file.Path);

        public string Scheme => text.Contains(":") ? text.Substring(0, text.IndexOf(':')) : null;

        public string Host
        {
            get
            {
                var rest = text.Substring(Scheme?.Length + 1 ?? 0);
                if (!rest.StartsWith("//"))
                {
                    return null;
                }
                rest = rest.Substring(2);
                // User info before '@' is not removed, unlike Android's getHost, so "user@host"
                // comes back whole.
                var end = rest.IndexOfAny(new[] { '/', '?', '#', ':' });
                return end < 0 ? rest : rest.Substring(0, end);
            }
        }

        // The first value of the key in the query, decoded ('+' is a space); null when absent.
        public string GetQueryParameter(string key)
        {
            var q = text.IndexOf('?');
            if (q < 0)
            {
                return null;
            }
            var query = text.Substring(q + 1).Split('#')[0];
            foreach (var pair in query.Split('&'))
            {
                var eq = pair.IndexOf('=');
                var name = Decode(eq < 0 ? pair : pair.Substring(0, eq));
                if (name == key)
                {
                    return eq < 0 ? "" : Decode(pair.Substring(eq + 1));
                }
            }
            return null;
        }

        static string Decode(string s) => System.Uri.UnescapeDataString(s.Replace('+', ' '));

        public override string ToString() => text;

        public override bool Equals(object o) => o is Uri u && u.text == text;

        public override int GetHashCode() => text.GetHashCode();

        sealed class StringUri : Uri
        {
            internal StringUri(string text) : base(text)
            {
            }
        }
    }
}
