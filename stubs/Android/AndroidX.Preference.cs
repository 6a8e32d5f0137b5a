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
        internal PreferenceFragmentCompat Fragment;

        public string Key { get; set; }

        public string Title { get; set; }

        string summary;

        // With app:useSimpleSummaryProvider the summary is the value shown, as AndroidX's SimpleSummaryProvider gives it.
        internal bool SimpleSummary;

        public string Summary
        {
            get => SimpleSummary ? (string.IsNullOrEmpty(Simple) ? "Δεν έχει οριστεί" : Simple) : summary;
            set => summary = value;
        }

        internal virtual string Simple => null;

        public void SetSummary(int summaryResId) => Summary = StandIn.Res.String(summaryResId);

        internal static ISharedPreferences Prefs => StandIn.Device.DefaultPreferences;

        // A tap on the row: the widget first (toggle, dialog), then the screen's OnPreferenceTreeClick, as AndroidX does.
        internal void PerformClick()
        {
            OnClick();
            Fragment?.OnPreferenceTreeClick(this);
        }

        internal virtual void OnClick()
        {
        }

        // The value the row's widget shows, if it has one.
        internal virtual string Shown => null;

        // A preference dialog shows on the next turn of the queue, after the tree click, as a dialog fragment would.
        internal void ShowDialog(Action<StandIn.Alert> prepare) => StandIn.Device.Post(() =>
        {
            var alert = new StandIn.Alert { Title = Title };
            prepare(alert);
            alert.SetButton(DialogButtonType.Negative, "Άκυρο", null);
            new Android.App.AlertDialog(Fragment.Activity, alert).Show();
        });

        public override string ToString() => Title + (Summary != null ? " (" + Summary + ")" : "") + Shown;
    }

    // SwitchPreferenceCompat and CheckBoxPreference: a tap toggles the stored boolean.
    internal sealed class TwoStatePreference : Preference
    {
        internal bool Default;

        internal bool Checked => Prefs.GetBoolean(Key, Default);

        internal override void OnClick() => Prefs.Edit().PutBoolean(Key, !Checked).Commit();

        internal override string Shown => Checked ? " [x]" : " [ ]";
    }

    // SeekBarPreference: the stored int, kept between its min and max.
    internal sealed class SeekBarPreference : Preference
    {
        internal int Min, Max = 100, Default;

        internal void Set(int value) => Prefs.Edit().PutInt(Key, Math.Max(Min, Math.Min(Max, value))).Commit();

        internal override string Shown => " = " + Prefs.GetInt(Key, Default);
    }

    public class DialogPreference : Preference
    {
    }

    // A tap opens a single-choice dialog of the entries; picking one stores its entry value as a string. The value is
    // kept by the preference (read when it joins the screen, the default stored if there is none), as AndroidX does.
    public class ListPreference : DialogPreference
    {
        string[] entries = new string[0], entryValues = new string[0];
        string value;

        public void SetEntries(string[] entries) => this.entries = entries ?? new string[0];

        public void SetEntryValues(string[] entryValues) => this.entryValues = entryValues ?? new string[0];

        public string Value
        {
            get => value;
            set
            {
                this.value = value;
                Prefs.Edit().PutString(Key, value).Commit();
            }
        }

        internal void SetInitialValue(string defaultValue)
        {
            if (Prefs.Contains(Key) || defaultValue != null)
            {
                Value = Prefs.GetString(Key, defaultValue);
            }
        }

        public string Entry
        {
            get
            {
                var i = Array.IndexOf(entryValues, Value);
                return i >= 0 && i < entries.Length ? entries[i] : null;
            }
        }

        internal override void OnClick() => ShowDialog(alert => alert.SetItems(entries, AbsListView.ChoiceSingle, i => i == Array.IndexOf(entryValues, Value), (d, i, c) =>
        {
            ((IDialogInterface)d).Dismiss();
            if (i < entryValues.Length)
            {
                Value = entryValues[i];
            }
        }));

        internal override string Shown => " = " + Entry;
    }

    // A tap opens a dialog with the stored string in an edit field (android:id/edit); OK stores the text.
    public class EditTextPreference : DialogPreference
    {
        public event EventHandler<BindEditTextEventArgs> BindEditText;

        internal override void OnClick() => ShowDialog(alert =>
        {
            var edit = new AndroidX.AppCompat.Widget.AppCompatEditText(Fragment.Activity) { Id = StandIn.Res.EditId, Text = Prefs.GetString(Key, "") };
            alert.View = edit;
            BindEditText?.Invoke(this, new BindEditTextEventArgs(edit));
            alert.SetButton(DialogButtonType.Positive, "OK", (s, e) => Prefs.Edit().PutString(Key, edit.Text).Commit());
        });

        internal override string Shown => " = " + Prefs.GetString(Key, "");

        internal override string Simple => Prefs.GetString(Key, null);

        public class BindEditTextEventArgs : EventArgs
        {
            public BindEditTextEventArgs(EditText p0)
            {
                P0 = p0;
            }

            public EditText P0 { get; }
        }
    }

    // The screen lists its preferences as rows, one view per preference, in the order of the XML.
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

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var list = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            foreach (var p in preferences)
            {
                list.AddView(new StandIn.PreferenceView(Context, p));
            }
            return list;
        }

        public void AddPreferencesFromResource(int preferencesResId)
        {
            foreach (var e in PreferenceManager.Screen(preferencesResId).Descendants().Where(e => e.Attribute(PreferenceManager.AndroidNs + "key") != null))
            {
                var kind = e.Name.LocalName;
                int Int(string name, int otherwise) => int.TryParse((string)e.Attributes().FirstOrDefault(a => a.Name.LocalName == name), out var v) ? v : otherwise;
                var p = kind == "ListPreference" ? new ListPreference()
                    : kind == "EditTextPreference" ? new EditTextPreference()
                    : PreferenceManager.IsBoolean(e) ? new TwoStatePreference { Default = (string)e.Attribute(PreferenceManager.AndroidNs + "defaultValue") == "true" }
                    : kind == "SeekBarPreference" ? new SeekBarPreference { Min = Int("min", 0), Max = Int("max", 100), Default = Int("defaultValue", 0) }
                    : new Preference();
                p.Fragment = this;
                p.Key = (string)e.Attribute(PreferenceManager.AndroidNs + "key");
                p.Title = StandIn.Res.Text((string)e.Attribute(PreferenceManager.AndroidNs + "title"));
                p.Summary = StandIn.Res.Text((string)e.Attribute(PreferenceManager.AndroidNs + "summary"));
                p.SimpleSummary = (string)e.Attributes().FirstOrDefault(a => a.Name.LocalName == "useSimpleSummaryProvider") == "true";
                if (p is ListPreference list)
                {
                    list.SetEntries(Strings(e, "entries"));
                    list.SetEntryValues(Strings(e, "entryValues"));
                    list.SetInitialValue(StandIn.Res.Text((string)e.Attribute(PreferenceManager.AndroidNs + "defaultValue")));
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

namespace StandIn
{
    // The row of one preference on its screen: title, summary and the widget's value; a tap goes to the preference.
    internal sealed class PreferenceView : Android.Views.View
    {
        internal readonly AndroidX.Preference.Preference Preference;

        internal PreferenceView(Android.Content.Context context, AndroidX.Preference.Preference preference) : base(context)
        {
            Preference = preference;
            Click += (s, e) => preference.PerformClick();
        }

        public override string ToString() => "Preference " + Preference.Key + ": " + Preference;
    }
}
