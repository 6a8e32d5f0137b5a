/*
 * Shows the general app settings screen built from the PreferencesApp XML and reacts to its
 * changes while the screen is visible. OnCreate writes the XML defaults into shared preferences,
 * and OnCreatePreferences builds the screen. OnResume adds this fragment as a change listener and
 * OnPause removes it, so OnSharedPreferenceChanged runs only between those two calls. Changes act
 * on the host: the keep-screen-on window flag, location tracking on the Activities.Root host, and
 * the Accuracy summary. Failures are caught and passed to Library.Helper.ErrorMessage rather than
 * thrown.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using AndroidX.Preference;
using Xamarin.Essentials;

namespace AlsaTix.Fragments.Preferences
{
    public class GeneralOptions : PreferenceFragmentCompat, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            try
            {
                // With readAgain set to false, AndroidX writes the XML defaults only the first
                // time, so values the user has already saved are kept.
                PreferenceManager.SetDefaultValues(Activity, Resource.Xml.PreferencesApp, false);
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message);
            }
        }

        public override void OnCreatePreferences(Bundle savedInstanceState, string rootKey)
        {
            try
            {
                AddPreferencesFromResource(Resource.Xml.PreferencesApp);
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnPause()
        {
            base.OnPause();

            try
            {
                // This pairs with the registration in OnResume, so changes are handled only while
                // this screen is in the foreground.
                PreferenceManager.SharedPreferences.UnregisterOnSharedPreferenceChangeListener(this);
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message);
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
                Library.Helper.ErrorMessage("", ex.Message);
            }
        }

        /// <summary>
        /// New values are read through Library.Settings, not from sharedPreferences, so those
        /// properties must read the same store to see the value just written. Keys without a case
        /// of their own fall through to default and do nothing.
        /// </summary>
        public void OnSharedPreferenceChanged(Android.Content.ISharedPreferences sharedPreferences, string key)
        {
            switch (key)
            {
                case "StayOpen":
                    if (Library.Settings.StayOpen)
                    {
                        // KeepScreenOn is a window flag, so it applies to the whole host activity
                        // until it is cleared, not just to this screen.
                        Activity.Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
                    }
                    else
                    {
                        Activity.Window.ClearFlags(WindowManagerFlags.KeepScreenOn);
                    }
                    break;
                case "SendLocation":
                    // The cast requires the host activity to be Activities.Root. This case has no
                    // try block, so any other host makes the listener throw.
                    if (Library.Settings.SendLocation)
                    {
                        ((Activities.Root)Activity).EnableTracking();
                    }
                    else
                    {
                        ((Activities.Root)Activity).DisableTracking();
                    }
                    break;
                case "SendLocationInterval":
                    break;
                case "SendLocationDistance":
                    break;
                case "Accuracy":
                    try
                    {
                        ListPreference a = (ListPreference)FindPreference("Accuracy");
                        // Entry is the label that belongs to the current Value, so the summary
                        // shows the readable choice rather than the stored value.
                        a.Summary = a.Entry;
                    }
                    catch (Exception ex)
                    {
                        Library.Helper.ErrorMessage("", ex.Message);
                    }
                    break;
                case "Payments":

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs on every preference click and always ends by returning the base handler's result.
        /// </summary>
        public override bool OnPreferenceTreeClick(Preference preference)
        {
            switch (preference.Key)
            {
                case "Accuracy":
                    try
                    {
                        ListPreference accuracyPref = (ListPreference)FindPreference("Accuracy");
                        // Labels and values are paired by position: entry i is stored as value i.
                        // The two resource arrays must therefore have the same length and order.
                        string[] accuracyTypes = Application.Context.Resources.GetStringArray(Resource.Array.accuracyTypes);
                        string[] accuracyValues = Application.Context.Resources.GetStringArray(Resource.Array.accuracyValues);
                        accuracyPref.SetEntries(accuracyTypes);
                        accuracyPref.SetEntryValues(accuracyValues);
                    }
                    catch (Exception ex)
                    {
                        Library.Helper.ErrorMessage("Ακρίβεια GPS", ex.Message);
                    }
                    break;
                default:
                    break;
            }

            return base.OnPreferenceTreeClick(preference);
        }

        /// <summary>
        /// Casts the stored Library.Settings.Accuracy integer to GeolocationAccuracy and sets the
        /// Accuracy list summary to the string resource picked for that value. A value outside the
        /// listed cases leaves the summary as it was.
        /// </summary>
        private void SetAccuracy()
        {
            ListPreference GpsAccuracyPref = (ListPreference)FindPreference("Accuracy");

            try
            {
                switch ((GeolocationAccuracy)Library.Settings.Accuracy)
                {
                    case GeolocationAccuracy.Default:
                        GpsAccuracyPref.SetSummary(Resource.String.sum_GpsAccuracy_Lowest);
                        break;
                    case GeolocationAccuracy.Lowest:
                        GpsAccuracyPref.SetSummary(Resource.String.sum_GpsAccuracy_Low);
                        break;
                    case GeolocationAccuracy.Low:
                        GpsAccuracyPref.SetSummary(Resource.String.sum_GpsAccuracy_Medium);
                        break;
                    case GeolocationAccuracy.Medium:
                        GpsAccuracyPref.SetSummary(Resource.String.sum_GpsAccuracy_High);
                        break;
                    case GeolocationAccuracy.High:
                        GpsAccuracyPref.SetSummary(Resource.String.sum_GpsAccuracy_Best);
                        break;
                    case GeolocationAccuracy.Best:
                        GpsAccuracyPref.SetSummary(Resource.String.sum_GpsAccuracy_BestForNavigation);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("Ακρίβεια GPS", ex.Message);
            }
        }
    }
}
