/*
 * Two preference screens are built the same way, each from its own XML resource: Calendar from
 * pref_calendar and MyPos from pref_pos. OnCreate writes the XML defaults into shared preferences,
 * and OnCreatePreferences builds the screen from the same resource. Each fragment registers itself
 * as a shared-preference change listener in OnResume and unregisters in OnPause, so it is
 * subscribed only while it is on screen. Any exception from these steps is passed as its message
 * to Helper.ErrorMessage instead of being rethrown.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using AlsaTix.Library;

namespace AlsaTix.Fragments.Preferences
{
    /// <summary>
    /// Settings screen for the calendar preferences, driven entirely by the pref_calendar resource.
    /// </summary>
    public class Calendar : AndroidX.Preference.PreferenceFragmentCompat, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                // With readAgain set to false, the library applies the XML defaults only once, so
                // values the user has already changed are not overwritten.
                AndroidX.Preference.PreferenceManager.SetDefaultValues(Activity, Resource.Xml.pref_calendar, false);                
            }
            catch (Exception ex)
            {
                Helper.ErrorMessage("", ex.Message);
            }
        }
        public override void OnCreatePreferences(Bundle savedInstanceState, string rootKey)
        {
            try
            {
                // Must load the same resource as the defaults above, or keys shown here would have
                // no stored default.
                AddPreferencesFromResource(Resource.Xml.pref_calendar);
            }
            catch (Exception ex)
            {
                Helper.ErrorMessage("", ex.Message);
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
            // The base call runs before unregistering, and the unregister is paired with the
            // register in OnResume.
            base.OnPause();
            try
            {
                // Without this, the listener would stay registered on the shared preferences after
                // the fragment leaves the screen.
                PreferenceManager.SharedPreferences.UnregisterOnSharedPreferenceChangeListener(this);
            }
            catch (Exception ex)
            {
                Helper.ErrorMessage("", ex.Message);
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            try
            {
                // Registered here rather than in OnCreate so that it matches the unregister in
                // OnPause on every pause and resume.
                PreferenceManager.SharedPreferences.RegisterOnSharedPreferenceChangeListener(this);
            }
            catch (Exception ex)
            {
                Helper.ErrorMessage("", ex.Message);
            }
        }

        /// <summary>
        /// Required by the listener interface; the body is empty, so changes are saved by the
        /// preference library but nothing else reacts to them.
        /// </summary>
        public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
        {
        }

        public override bool OnPreferenceTreeClick(AndroidX.Preference.Preference preference)
        {
            // The key is read but not used; the base class decides how the click is handled.
            string key = preference.Key;
            return base.OnPreferenceTreeClick(preference);
        }
    }

    /// <summary>
    /// Same structure and lifecycle as Calendar, but for the pref_pos resource.
    /// </summary>
    public class MyPos : AndroidX.Preference.PreferenceFragmentCompat, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                // Defaults come from pref_pos and are applied only the first time, because
                // readAgain is false.
                AndroidX.Preference.PreferenceManager.SetDefaultValues(Activity, Resource.Xml.pref_pos, false);                
            }
            catch (Exception ex)
            {
                Helper.ErrorMessage("", ex.Message);
            }
        }
        public override void OnCreatePreferences(Bundle savedInstanceState, string rootKey)
        {
            try
            {
                AddPreferencesFromResource(Resource.Xml.pref_pos);
            }
            catch (Exception ex)
            {
                Helper.ErrorMessage("", ex.Message);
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
                PreferenceManager.SharedPreferences.UnregisterOnSharedPreferenceChangeListener(this);
            }
            catch (Exception ex)
            {
                Helper.ErrorMessage("", ex.Message);
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            try
            {
                // Subscribed only while resumed; OnPause removes the subscription.
                PreferenceManager.SharedPreferences.RegisterOnSharedPreferenceChangeListener(this);
            }
            catch (Exception ex)
            {
                Helper.ErrorMessage("", ex.Message);
            }
        }

        public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
        {
        }

        public override bool OnPreferenceTreeClick(AndroidX.Preference.Preference preference)
        {
            string key = preference.Key;
            return base.OnPreferenceTreeClick(preference);
        }
    }

}
