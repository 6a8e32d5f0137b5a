/*
 * Shows the connection settings screen and keeps the summaries of the server, local server and
 * port in step with Library.Settings. OnStart fills the summaries when the screen becomes visible.
 * OnResume registers the fragment as a shared-preference listener and OnPause removes it, so while
 * the screen is in front an edit refreshes the matching summary and calls Helper.ResetApi. Every
 * lifecycle step wraps its work in a try and hands any exception message to Helper.ErrorMessage.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Preference;
using System;

namespace AlsaTix.Fragments.Preferences
{
    public class Communication : PreferenceFragmentCompat, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        /// <summary>
        /// With readAgain false, defaults from the communication XML are written only when the
        /// default-values flag has not been set before, so values already saved are not
        /// overwritten.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                PreferenceManager.SetDefaultValues(Activity, Resource.Xml.root_prefs_communication, false);
            }
            catch(Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message, false);
            }
        }

        public override void OnCreatePreferences(Bundle savedInstanceState, string rootKey)
        {
            try {
                AddPreferencesFromResource(Resource.Xml.root_prefs_communication);
            }
            catch (Exception ex) {
                Library.Helper.ErrorMessage("", ex.Message, false);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        public override void OnStart()
        {
            base.OnStart();
            try {
                // Summaries are read from Library.Settings rather than from the changed
                // preference, so each shows whatever that class returns for its key; if one lookup
                // fails, the remaining summaries are skipped and the catch reports the error.
                FindPreference("Server").Summary = Library.Settings.Server;
                FindPreference("LocalServer").Summary = Library.Settings.LocalServer;
                FindPreference("ServerPort").Summary = Library.Settings.ServerPort;
            }
            catch (Exception ex) {
                Library.Helper.ErrorMessage("", ex.Message, false);
            }
        }
        public override void OnPause()
        {
            base.OnPause();
            try {
                // This pairs with the registration in OnResume, so OnSharedPreferenceChanged fires
                // only while the fragment is resumed.
                PreferenceManager.SharedPreferences.UnregisterOnSharedPreferenceChangeListener(this);
            }
            catch (Exception ex) {
                Library.Helper.ErrorMessage("", ex.Message, false);
            }
        }
        public override void OnResume()
        {
            base.OnResume();
            try {
                PreferenceManager.SharedPreferences.RegisterOnSharedPreferenceChangeListener(this);
            }
            catch (Exception ex) {
                Library.Helper.ErrorMessage("", ex.Message, false);
            }
        }
        public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
        {
            // Keys not listed below are ignored, and their summaries are left as they are.
            switch(key)
            {
                case "Server":
                    FindPreference("Server").Summary = Library.Settings.Server;
                    Library.Helper.ResetApi();
                    break;
                case "LocalServer":
                    FindPreference("LocalServer").Summary = Library.Settings.LocalServer;
                    Library.Helper.ResetApi();
                    break;
                case "ServerPort":
                    FindPreference("ServerPort").Summary = Library.Settings.ServerPort;
                    Library.Helper.ResetApi();
                    break;
                // UseLocalConnection has no summary to refresh, so its change only resets the API.
                case "UseLocalConnection":
                    Library.Helper.ResetApi();
                    break;
            }
        }
        
        public override bool OnPreferenceTreeClick(Preference preference)
        {
            // The switch has no cases, so every click goes straight to the base handler.
            switch (preference.Key)
            {

            }
            return base.OnPreferenceTreeClick(preference);
        }
    }
}
