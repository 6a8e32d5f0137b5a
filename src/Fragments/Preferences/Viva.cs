/*
 * Preference screen built from Resource.Xml.VivaSettings, with defaults written once in OnCreate.
 * It registers itself as a shared-preference listener while resumed, but the listener is empty and
 * clicks go straight to the base handler, so changed values are only saved by the preference
 * framework.
 */
using System;

using AndroidX.Preference;

using AlsaTix.Library;

namespace AlsaTix.Fragments.Preferences {
    public class Viva : PreferenceFragmentCompat, ISharedPreferencesOnSharedPreferenceChangeListener {
        public override void OnCreate(Android.OS.Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            try {
                // With readAgain false, defaults are applied only if they have not been applied
                // before, so existing user values are kept.
                PreferenceManager.SetDefaultValues(Activity, Resource.Xml.VivaSettings, false);
            } catch (Exception ex) {
                Helper.ErrorMessage("", ex.Message, false);
            }
        }

        public override void OnCreatePreferences(Android.OS.Bundle savedInstanceState, string rootKey) {
            try {
                AddPreferencesFromResource(Resource.Xml.VivaSettings);
            } catch (Exception ex) {
                Helper.ErrorMessage("", ex.Message, false);
            }
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState) {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        public override void OnStart() {
            base.OnStart();
        }

        /// <summary>
        /// Paired with the registration in OnResume.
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

        /// <summary>
        /// Changes are accepted without any reaction here.
        /// </summary>
        public void OnSharedPreferenceChanged(Android.Content.ISharedPreferences sharedPreferences, string key) {
        }

        /// <summary>
        /// Every click is left to the base handler.
        /// </summary>
        public override bool OnPreferenceTreeClick(Preference preference) {
            _ = preference.Key;
            return base.OnPreferenceTreeClick(preference);
        }
    }
}
