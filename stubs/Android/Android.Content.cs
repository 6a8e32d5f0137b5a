// Android stand-in: Android.Content, Android.Content.PM and Android.Content.Res (contexts, intents, preferences, resources).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";

        public Context ApplicationContext => Android.App.Application.Context;

        public Resources Resources => Resources.Instance;

        public AssetManager Assets => Resources.Assets;

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public PackageManager PackageManager => PackageManager.Instance;

        public string PackageName => PackageManager.Instance.Package;

        public string GetString(int resId) => Resources.GetString(resId);

        public Drawable GetDrawable(int id) => Resources.GetDrawable(id);

        public Java.IO.File GetExternalFilesDir(string type)
        {
            var dir = Path.Combine(StandIn.Device.DataDir, "files", type ?? "");
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }

        /// <summary>
        /// Only the layout inflater service is known; any other name gives null here, where Android
        /// returns the matching system service.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == LayoutInflaterService ? Android.Views.LayoutInflater.From(this) : null;

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => new TypedArray(set as StandIn.AttributeSet, attrs);

        /// <summary>
        /// Empty body: the theme is ignored, unlike Android, which applies it to the context.
        /// </summary>
        public virtual void SetTheme(int resid)
        {
        }

        public Permission CheckSelfPermission(string permission) => StandIn.Device.Denied.Contains(permission) ? Permission.Denied : Permission.Granted;

        public virtual void StartActivity(Intent intent) => StandIn.Device.Launch(intent, this as Android.App.Activity, -1, null);

        public ComponentName StartService(Intent service) => StandIn.Device.FindService(service) != null ? new ComponentName(service.Package, service.Action) : null;

        // Binding succeeds for a service the host registered (StandIn.Device.Services); the connection arrives on the UI thread.
        public bool BindService(Intent service, IServiceConnection conn, Bind flags)
        {
            var binder = StandIn.Device.FindService(service);
            if (binder == null)
            {
                return false;
            }
            StandIn.Device.Post(() => conn.OnServiceConnected(new ComponentName(service.Package, service.Action), binder));
            return true;
        }

        /// <summary>
        /// Does nothing in this stub, unlike Android, which releases the binding and throws
        /// IllegalArgumentException for a connection that is not bound.
        /// </summary>
        public void UnbindService(IServiceConnection conn)
        {
        }

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Receivers)
            {
                Receivers.Add(new KeyValuePair<BroadcastReceiver, KeyValuePair<Context, IntentFilter>>(receiver, new KeyValuePair<Context, IntentFilter>(this, filter)));
            }
            // Always null: this stub keeps no sticky broadcasts, while Android returns the current
            // sticky intent that matches the filter.
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Receivers)
            {
                if (Receivers.RemoveAll(r => r.Key == receiver) == 0)
                {
                    // Android reports an unregistered receiver with Java's
                    // IllegalArgumentException; this stub throws System.ArgumentException instead,
                    // so a catch written for the Java type won't match it.
                    throw new ArgumentException("Receiver not registered: " + receiver);
                }
            }
        }

        // Every receiver whose filter has the intent's action gets it on the UI thread.
        public void SendBroadcast(Intent intent)
        {
            KeyValuePair<BroadcastReceiver, KeyValuePair<Context, IntentFilter>>[] targets;
            lock (Receivers)
            {
                // A filter matches on its action alone, as this IntentFilter holds only actions;
                // Android also matches categories and data.
                targets = Receivers.Where(r => r.Value.Value.Actions.Contains(intent.Action)).ToArray();
            }
            StandIn.Device.RunOrPost(() =>
            {
                foreach (var r in targets)
                {
                    r.Key.OnReceive(r.Value.Key, intent);
                }
            });
        }

        static readonly List<KeyValuePair<BroadcastReceiver, KeyValuePair<Context, IntentFilter>>> Receivers = new List<KeyValuePair<BroadcastReceiver, KeyValuePair<Context, IntentFilter>>>();
    }

    public class IntentFilter : Java.Lang.Object
    {
        internal readonly List<string> Actions = new List<string>();

        public IntentFilter(string action)
        {
            Actions.Add(action);
        }
    }

    public class ContextWrapper : Context
    {
        internal Context Base;

        public Context BaseContext => Base;
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        readonly string name;

        internal ComponentName(string pkg, string cls)
        {
            name = pkg + "/" + cls;
        }

        public override string ToString() => name;
    }

    public class ContentResolver : Java.Lang.Object
    {
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public enum Bind
    {
        AutoCreate = 1,
    }

    public interface IServiceConnection : Android.Runtime.IJavaObject, Java.Interop.IJavaPeerable
    {
        void OnServiceConnected(ComponentName name, IBinder service);

        void OnServiceDisconnected(ComponentName name);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
    }

    public interface IDialogInterface : Android.Runtime.IJavaObject
    {
        void Dismiss();
    }

    public enum DialogButtonType
    {
        Negative = -2,
        Positive = -1,
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public class DialogMultiChoiceClickEventArgs : EventArgs
    {
        public DialogMultiChoiceClickEventArgs(int which, bool isChecked)
        {
            Which = which;
            IsChecked = isChecked;
        }

        public int Which { get; }

        public bool IsChecked { get; }
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";

        Bundle extras;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        // The activity class of an explicit intent.
        internal Type Component { get; }

        internal string Package { get; private set; }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public Bundle Extras => extras;

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        Intent Put(string name, object value)
        {
            (extras = extras ?? new Bundle()).Map[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, Java.IO.ISerializable value) => Put(name, value);

        public Intent PutStringArrayListExtra(string name, IList<string> value) => Put(name, value);

        public string GetStringExtra(string name) => extras?.Get<string>(name);

        public IList<string> GetStringArrayListExtra(string name) => extras?.Get<IList<string>>(name);

        public override string ToString() => "Intent { " + Action + " " + Data + " " + Component?.Name + " }";
    }

    public interface ISharedPreferencesOnSharedPreferenceChangeListener : Android.Runtime.IJavaObject, Java.Interop.IJavaPeerable
    {
        void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
    }

    public interface ISharedPreferences : Android.Runtime.IJavaObject, Java.Interop.IJavaPeerable
    {
        ISharedPreferencesEditor Edit();

        bool Contains(string key);

        bool GetBoolean(string key, bool defValue);

        int GetInt(string key, int defValue);

        long GetLong(string key, long defValue);

        float GetFloat(string key, float defValue);

        string GetString(string key, string defValue);

        ICollection<string> GetStringSet(string key, ICollection<string> defValues);

        void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);

        void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject, Java.Interop.IJavaPeerable
    {
        bool Commit();

        void Apply();

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutLong(string key, long value);

        ISharedPreferencesEditor PutFloat(string key, float value);

        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);

        ISharedPreferencesEditor Remove(string key);
    }

    // A preference file of the data folder, in Android's XML form; a value read with another type than
    // it was written with throws ClassCastException, as on Android.
    internal sealed class PreferenceFile : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<Type, string> Tags = new Dictionary<Type, string>
        {
            [typeof(string)] = "string", [typeof(bool)] = "boolean", [typeof(int)] = "int", [typeof(long)] = "long",
            [typeof(float)] = "float", [typeof(HashSet<string>)] = "set",
        };
        readonly string path;
        readonly Dictionary<string, object> map = new Dictionary<string, object>();
        readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();

        internal PreferenceFile(string path)
        {
            this.path = path;
            if (!File.Exists(path))
            {
                return;
            }
            foreach (var e in XDocument.Load(path).Root.Elements())
            {
                var v = (string)e.Attribute("value");
                var c = System.Globalization.CultureInfo.InvariantCulture;
                map[(string)e.Attribute("name")] = e.Name.LocalName == "string" ? e.Value
                    : e.Name.LocalName == "boolean" ? bool.Parse(v)
                    : e.Name.LocalName == "int" ? int.Parse(v, c)
                    : e.Name.LocalName == "long" ? long.Parse(v, c)
                    : e.Name.LocalName == "float" ? float.Parse(v, c)
                    : (object)new HashSet<string>(e.Elements().Select(s => s.Value));
            }
        }

        T Get<T>(string key, T defValue)
        {
            lock (map)
            {
                if (!map.TryGetValue(key, out var v))
                {
                    return defValue;
                }
                if (v is T t)
                {
                    return t;
                }
                throw new Java.Lang.ClassCastException(v.GetType().Name + " cannot be cast to " + typeof(T).Name + " (key " + key + ")");
            }
        }

        public bool Contains(string key)
        {
            lock (map)
            {
                return map.ContainsKey(key);
            }
        }

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);

        public int GetInt(string key, int defValue) => Get(key, defValue);

        public long GetLong(string key, long defValue) => Get(key, defValue);

        public float GetFloat(string key, float defValue) => Get(key, defValue);

        public string GetString(string key, string defValue) => Get(key, defValue);

        public ICollection<string> GetStringSet(string key, ICollection<string> defValues) => Get<HashSet<string>>(key, null) ?? defValues;

        public ISharedPreferencesEditor Edit() => new Editor(this);

        /// <summary>
        /// Listeners are held by strong reference here, while Android keeps them only weakly, so a
        /// listener that is never unregistered stays alive here.
        /// </summary>
        public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (listeners)
            {
                if (!listeners.Contains(listener))
                {
                    listeners.Add(listener);
                }
            }
        }

        public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (listeners)
            {
                listeners.Remove(listener);
            }
        }

        void Commit(Dictionary<string, object> changes)
        {
            var changed = new List<string>();
            lock (map)
            {
                foreach (var c in changes)
                {
                    var had = map.TryGetValue(c.Key, out var old);
                    // A string set always counts as changed, even when equal to the old one, while
                    // Android skips the listener call for a value equal to the stored one;
                    // removing a key counts only if it was present, as on Android.
                    if (c.Value == null ? had : !had || !Equals(old, c.Value) || old is HashSet<string>)
                    {
                        changed.Add(c.Key);
                    }
                    if (c.Value == null)
                    {
                        map.Remove(c.Key);
                    }
                    else
                    {
                        map[c.Key] = c.Value;
                    }
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                new XElement("map", map.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => Element(p.Key, p.Value))).Save(path);
            }
            if (changed.Count == 0)
            {
                return;
            }
            ISharedPreferencesOnSharedPreferenceChangeListener[] targets;
            lock (listeners)
            {
                targets = listeners.ToArray();
            }
            StandIn.Device.RunOrPost(() =>
            {
                foreach (var key in changed)
                {
                    foreach (var l in targets)
                    {
                        l.OnSharedPreferenceChanged(this, key);
                    }
                }
            });
        }

        static XElement Element(string key, object value)
        {
            var e = new XElement(Tags[value.GetType()], new XAttribute("name", key));
            if (value is string s)
            {
                e.Value = s;
            }
            else if (value is HashSet<string> set)
            {
                e.Add(set.Select(i => new XElement("string", i)));
            }
            else
            {
                e.Add(new XAttribute("value", Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture).ToLowerInvariant()));
            }
            return e;
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly PreferenceFile file;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();

            internal Editor(PreferenceFile file)
            {
                this.file = file;
            }

            ISharedPreferencesEditor Put(string key, object value)
            {
                changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);

            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);

            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => Put(key, values == null ? null : new HashSet<string>(values));

            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            /// <summary>
            /// The pending changes are not cleared after a commit, unlike Android, so calling
            /// Commit or Apply again on the same editor writes them a second time and notifies
            /// listeners again.
            /// </summary>
            public bool Commit()
            {
                file.Commit(changes);
                return true;
            }

            /// <summary>
            /// The file is written synchronously here, while Android's Apply updates memory at once
            /// and writes to disk in the background.
            /// </summary>
            public void Apply() => file.Commit(changes);
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        None = 0,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }

        public int VersionCode { get; set; }
    }

    // Package name and version come from the AndroidManifest.xml copied next to the app.
    public class PackageManager : Java.Lang.Object
    {
        internal static PackageManager Instance;
        internal readonly string Package;
        readonly XElement manifest;

        internal PackageManager(string manifestFile)
        {
            manifest = XDocument.Load(manifestFile).Root;
            Package = (string)manifest.Attribute("package");
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Package)
            {
                // Android throws PackageManager.NameNotFoundException for an unknown package; this
                // stub throws InvalidOperationException with that name in its message.
                throw new InvalidOperationException("NameNotFoundException: " + packageName);
            }
            XNamespace android = "http://schemas.android.com/apk/res/android";
            return new PackageInfo { VersionName = (string)manifest.Attribute(android + "versionName"), VersionCode = (int?)manifest.Attribute(android + "versionCode") ?? 0 };
        }
    }
}

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(StandIn.Res.AppDir, "Assets", fileName));
    }

    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        public AssetManager Assets { get; } = new AssetManager();

        public string GetString(int id) => StandIn.Res.String(id);

        public string[] GetStringArray(int id) => StandIn.Res.Array(id);

        public float GetDimension(int id) => StandIn.Res.Dimension(id);

        public Drawable GetDrawable(int id) => new ResourceDrawable(id);

        public sealed class Theme : Java.Lang.Object
        {
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }

    // The styled attributes a custom view reads from its layout element.
    public class TypedArray : Java.Lang.Object
    {
        readonly StandIn.AttributeSet set;
        readonly int[] attrs;

        internal TypedArray(StandIn.AttributeSet set, int[] attrs)
        {
            this.set = set;
            this.attrs = attrs;
        }

        public string GetString(int index) => set?.Text(StandIn.Res.Name(attrs[index]));
    }
}
