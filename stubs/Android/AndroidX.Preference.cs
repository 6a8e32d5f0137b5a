// Android stand-in: AndroidX.Preference (the default shared preferences and preference screens read from the app's xml).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace AndroidX.Preference
{
    public class PreferenceManager : Java.Lang.Object
    {
        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public ISharedPreferences SharedPreferences => StandIn.Device.DefaultPreferences;

        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => StandIn.Device.DefaultPreferences;

        // Writes the screen's default values for the keys that hold no value yet, typed as the preference class implies.
        public static void SetDefaultValues(Context context, int resId, bool readAgain)
        {
            var prefs = StandIn.Device.DefaultPreferences;
            var editor = prefs.Edit();
            foreach (var e in Screen(resId).Descendants())
            {
                var key = (string)e.Attribute(AndroidNs + "key");
                var value = (string)e.Attribute(AndroidNs + "defaultValue");
                if (key == null || value == null || prefs.Contains(key))
                {
                    continue;
                }
                if (IsBoolean(e))
                {
                    editor.PutBoolean(key, value == "true");
                }
                else if (e.Name.LocalName.StartsWith("SeekBar"))
                {
                    editor.PutInt(key, int.Parse(value));
                }
                else
                {
                    editor.PutString(key, StandIn.Res.Text(value));
                }
            }
            editor.Commit();
        }

        internal static XElement Screen(int resId) => XDocument.Load(StandIn.Res.File(resId)).Root;

        internal static bool IsBoolean(XElement e) => e.Name.LocalName.Contains("Switch") || e.Name.LocalName.Contains("CheckBox");
    }

    public class Preference : Java.Lang.Object
    {
        public string Key { get; set; }

        public string Title { get; set; }

        public string Summary { get; set; }

        public void SetSummary(int summaryResId) => Summary = StandIn.Res.String(summaryResId);

        public override string ToString() => Title + (Summary != null ? " (" + Summary + ")" : "");
    }

    public class DialogPreference : Preference
    {
    }

    public class ListPreference : DialogPreference
    {
        string[] entries = new string[0], entryValues = new string[0];

        public void SetEntries(string[] entries) => this.entries = entries ?? new string[0];

        public void SetEntryValues(string[] entryValues) => this.entryValues = entryValues ?? new string[0];

        public string Value
        {
            get => StandIn.Device.DefaultPreferences.GetString(Key, null);
            set => StandIn.Device.DefaultPreferences.Edit().PutString(Key, value).Commit();
        }

        public string Entry
        {
            get
            {
                var i = Array.IndexOf(entryValues, Value);
                return i >= 0 && i < entries.Length ? entries[i] : null;
            }
        }
    }

    public class EditTextPreference : DialogPreference
    {
        public event EventHandler<BindEditTextEventArgs> BindEditText;

        public class BindEditTextEventArgs : EventArgs
        {
            public BindEditTextEventArgs(EditText p0)
            {
                P0 = p0;
            }

            public EditText P0 { get; }
        }
    }

    public abstract class PreferenceFragmentCompat : AndroidX.Fragment.App.Fragment
    {
        readonly List<Preference> preferences = new List<Preference>();

        public PreferenceManager PreferenceManager { get; } = new PreferenceManager();

        public abstract void OnCreatePreferences(Bundle savedInstanceState, string rootKey);

        public virtual bool OnPreferenceTreeClick(Preference p) => false;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            OnCreatePreferences(savedInstanceState, null);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new LinearLayout(Context) { Orientation = Orientation.Vertical };

        public void AddPreferencesFromResource(int preferencesResId)
        {
            foreach (var e in PreferenceManager.Screen(preferencesResId).Descendants().Where(e => e.Attribute(PreferenceManager.AndroidNs + "key") != null))
            {
                var p = e.Name.LocalName == "ListPreference" ? new ListPreference()
                    : e.Name.LocalName == "EditTextPreference" ? new EditTextPreference()
                    : new Preference();
                p.Key = (string)e.Attribute(PreferenceManager.AndroidNs + "key");
                p.Title = StandIn.Res.Text((string)e.Attribute(PreferenceManager.AndroidNs + "title"));
                p.Summary = StandIn.Res.Text((string)e.Attribute(PreferenceManager.AndroidNs + "summary"));
                if (p is ListPreference list)
                {
                    list.SetEntries(Strings(e, "entries"));
                    list.SetEntryValues(Strings(e, "entryValues"));
                }
                preferences.Add(p);
            }
        }

        static string[] Strings(XElement e, string name)
        {
            var v = (string)e.Attribute(PreferenceManager.AndroidNs + name);
            return v == null ? null : StandIn.Res.Array(StandIn.Res.Id(v));
        }

        public Preference FindPreference(string key) => preferences.FirstOrDefault(p => p.Key == key);
    }
}
