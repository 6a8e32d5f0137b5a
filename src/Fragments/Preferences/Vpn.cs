/*
 * Connection settings screen built from Resource.Xml.VpnSettings. On start it shows the current
 * Server, LocalServer and ServerPort values as summaries. While resumed it listens for changes:
 * each change to those keys updates its summary and calls Helper.ResetApi, and a change to
 * UseLocalConnection only calls Helper.ResetApi.
 */
using System;

using AndroidX.Preference;

using AlsaTix.Library;

namespace AlsaTix.Fragments.Preferences {
    public class Vpn : PreferenceFragmentCompat, ISharedPreferencesOnSharedPreferenceChangeListener {
        public override void OnCreate(Android.OS.Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            try {
                // With readAgain false, defaults are applied only if they have not been applied
                // before, so existing user values are kept.
                PreferenceManager.SetDefaultValues(Activity, Resource.Xml.VpnSettings, false);
            } catch (Exception ex) {
                Helper.ErrorMessage("", ex.Message, false);
            }
        }

        public override void OnCreatePreferences(Android.OS.Bundle savedInstanceState, string rootKey) {
            try {
                AddPreferencesFromResource(Resource.Xml.VpnSettings);
            } catch (Exception ex) {
                Helper.ErrorMessage("", ex.Message, false);
            }
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState) {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        /// <summary>
        /// The summaries come from Library.Settings rather than from the preferences themselves. A
        /// missing key or a preference that is not an EditTextPreference throws, and the error is
        /// caught and shown.
        /// </summary>
        public override void OnStart() {
            base.OnStart();
            try {
                EditTextPreference server = (EditTextPreference)FindPreference("Server");
                EditTextPreference localserver = (EditTextPreference)FindPreference("LocalServer");
                EditTextPreference port = (EditTextPreference)FindPreference("ServerPort");

                server.Summary = Library.Settings.Server;
                localserver.Summary = Library.Settings.LocalServer;
                port.Summary = Library.Settings.ServerPort;
            } catch (Exception ex) {
                Helper.ErrorMessage("", ex.Message, false);
            }
        }

        /// <summary>
        /// Paired with the registration in OnResume, so edits made while paused do not trigger
        /// Helper.ResetApi.
        /// </summary>
        public override void OnPause() {
            base.OnPause();
            try {
                PreferenceManager.SharedPreferences.UnregisterOnSharedPreferenceChangeListener(this);
            } catch (Exception ex) {
                Helper.ErrorMessage("", ex.Message, false);
            }
        }

        public override void OnResume() {
            base.OnResume();
            try {
                PreferenceManager.SharedPreferences.RegisterOnSharedPreferenceChangeListener(this);
            } catch (Exception ex) {
                Helper.ErrorMessage("", ex.Message, false);
            }
        }

        public void OnSharedPreferenceChanged(Android.Content.ISharedPreferences sharedPreferences, string key) {
            switch (key) {
                case "Server":
                    EditTextPreference server = (EditTextPreference)FindPreference("Server");
                    // The summary is refreshed before Helper.ResetApi is called; the same order is
                    // used for the other two keys.
                    server.Summary = Library.Settings.Server;
                    Helper.ResetApi();
                    break;
                case "LocalServer":
                    EditTextPreference localserver = (EditTextPreference)FindPreference("LocalServer");
                    localserver.Summary = Library.Settings.LocalServer;
                    Helper.ResetApi();
                    break;
                case "ServerPort":
                    EditTextPreference port = (EditTextPreference)FindPreference("ServerPort");
                    port.Summary = Library.Settings.ServerPort;
                    Helper.ResetApi();
                    break;
                // This key has no summary to refresh, so only Helper.ResetApi is called.
                case "UseLocalConnection":
                    Helper.ResetApi();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Every click is left to the base handler.
        /// </summary>
        public override bool OnPreferenceTreeClick(Preference preference) {
            string key = preference.Key;
            return base.OnPreferenceTreeClick(preference);
        }
    }
}
