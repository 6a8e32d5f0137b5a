/*
 * Runs the printer settings screen: logo height and width, last document number, last document day
 * and logo source. OnStart writes each summary from Library.Settings. It also hooks BindEditText
 * handlers that choose the keyboard type when an edit dialog opens. The shared-preference listener
 * is live between OnResume and OnPause and refreshes the number, day and logo source summaries
 * when they change. A click on the logo source reloads its entries and values from resources
 * before the base class opens the list. Clicks on any other preference are reported as handled and
 * go no further.
 */
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.Preference;
using System;
using AlsaTix.Library;

namespace AlsaTix.Fragments.Preferences
{

    public class DocumentLines : PreferenceFragmentCompat, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        /// <summary>
        /// Defaults come from the same printer XML that OnCreatePreferences loads. With readAgain
        /// false they do not overwrite values already stored.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                PreferenceManager.SetDefaultValues(Activity, Resource.Xml.root_prefs_printer, false);
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message, false);
            }
        }

        public override void OnCreatePreferences(Bundle savedInstanceState, string rootKey)
        {
            try
            {
                AddPreferencesFromResource(Resource.Xml.root_prefs_printer);
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message, false);
            }
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
        {
            switch (key)
            {
                // The number and day summaries are rebuilt from Library.Settings. The day is
                // formatted with ToShortDateString, so its text follows the device culture.
                case "LastDocuNum":
                    FindPreference("LastDocuNum").Summary = Library.Settings.LastDocuNum.ToString();
                    break;
                case "LastDay":
                    FindPreference("LastDay").Summary = Library.Settings.LastDay.ToShortDateString();
                    break;
                // The summary takes the list's Entry, the display text paired with the stored
                // value. A failed cast or lookup is reported through Helper.ErrorMessage instead
                // of being thrown.
                case "LogoSource":
                    try
                    {
                        var L = (ListPreference)FindPreference("LogoSource");

                        L.Summary = L.Entry;
                    }
                    catch (Exception ex)
                    {
                        Library.Helper.ErrorMessage("", ex.Message, false);
                    }
                    break;
            }
        }
        /// <summary>
        /// Casts the stored LogoSource number to the LogoSource enum and sets one of the logo
        /// summary strings. A number that matches none of the four cases leaves the summary
        /// unchanged.
        /// </summary>
        private void SetLogoSource()
        {
            var L = (ListPreference)FindPreference("LogoSource");
            switch ((LogoSource)Library.Settings.LogoSource)
            {
                case LogoSource.Company:
                    L.SetSummary(Resource.String.printer_logo_1);
                    break;
                case LogoSource.Branch:
                    L.SetSummary(Resource.String.printer_logo_3);
                    break;
                case LogoSource.Collaborator:
                    L.SetSummary(Resource.String.printer_logo_2);
                    break;
                case LogoSource.Advertisement:
                    L.SetSummary(Resource.String.printer_logo_3);
                    break;
            }
        }
        public override void OnStart()
        {
            base.OnStart();
            try
            {
                // Height and width summaries come from Library.Settings. The handlers attached
                // below run each time the edit dialog binds its text box.
                FindPreference("LogoHeigth").Summary = Library.Settings.LogoHeigth.ToString();
                FindPreference("LogoWidth").Summary = Library.Settings.LogoWidth.ToString();

                ((EditTextPreference)FindPreference("LogoHeigth")).BindEditText += LogoHeigth_BindEditText;
                ((EditTextPreference)FindPreference("LogoWidth")).BindEditText += LogoWidth_BindEditText;

                FindPreference("LastDocuNum").Summary = Library.Settings.LastDocuNum.ToString();
                ((EditTextPreference)FindPreference("LastDocuNum")).BindEditText += LastDocuNum_BindEditText;

                FindPreference("LastDay").Summary = Library.Settings.LastDay.ToShortDateString();
                ((EditTextPreference)FindPreference("LastDay")).BindEditText += LastDay_BindEditText;

                // SetLogoSource has no try of its own and relies on the catch below, so a missing
                // LogoSource preference is reported here.
                SetLogoSource();
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message, false);
            }
        }

        /// <summary>
        /// The dialog's text box arrives as e.P0. ClassDatetime switches it to the date and time
        /// keyboard, and the typed text is not checked here.
        /// </summary>
        private void LastDay_BindEditText(object sender, EditTextPreference.BindEditTextEventArgs e)
        {
            ((AppCompatEditText)e.P0).InputType = InputTypes.ClassDatetime;
        }

        /// <summary>
        /// ClassNumber limits the keyboard to digits, the same input type given below to logo
        /// height and width.
        /// </summary>
        private void LastDocuNum_BindEditText(object sender, EditTextPreference.BindEditTextEventArgs e)
        {
            ((AppCompatEditText)e.P0).InputType = InputTypes.ClassNumber;
        }

        private void LogoHeigth_BindEditText(object sender, EditTextPreference.BindEditTextEventArgs e)
        {
            ((AppCompatEditText)e.P0).InputType = InputTypes.ClassNumber;
        }
        private void LogoWidth_BindEditText(object sender, EditTextPreference.BindEditTextEventArgs e)
        {
            ((AppCompatEditText)e.P0).InputType = InputTypes.ClassNumber;
        }

        public override void OnStop()
        {
            base.OnStop();

        }

        public override void OnPause()
        {
            base.OnPause();
            try
            {
                // Removing the listener matches the registration in OnResume, so summaries do not
                // update while the fragment is paused.
                PreferenceManager.SharedPreferences.UnregisterOnSharedPreferenceChangeListener(this);
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message, false);
            }
        }
        public override void OnResume()
        {
            base.OnResume();
            try
            {
                PreferenceManager.SharedPreferences.RegisterOnSharedPreferenceChangeListener(this);
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message, false);
            }
        }

        public override bool OnPreferenceTreeClick(Preference preference)
        {
            // Entries and values are set from two resource arrays matched by index, before
            // base.OnPreferenceTreeClick shows the list.
            if (preference.Key == "LogoSource")
            {
                try
                {
                    var L = (ListPreference)FindPreference("LogoSource");
                    var Entries = Android.App.Application.Context.Resources.GetStringArray(Resource.Array.printer_logo_entries);
                    var Values = Android.App.Application.Context.Resources.GetStringArray(Resource.Array.printer_logo_values);
                    L.SetEntries(Entries);
                    L.SetEntryValues(Values);
                }
                catch (Exception ex)
                {
                    Library.Helper.ErrorMessage("Λογότυπο", ex.Message, false);
                }
            }
            else
            {
                // Any other key returns true, which marks the click as handled without calling the
                // base handler.
                return true;
            }
            return base.OnPreferenceTreeClick(preference);
        }
    }
}
