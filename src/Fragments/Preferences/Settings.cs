/*
 * Main settings screen, built from Resource.Xml.Settings. On start it fills read-only summaries
 * with the app version, the Android ID, Helper.DeviceInfo.MachineID and the OS version. Clicks on
 * sub-screen entries are routed through the Root activity, which loads the matching preference
 * fragment. The change listener is registered in OnResume and removed in OnPause, so a theme
 * change is applied only while the screen is visible. When "Theme" changes, SetTheme stores the
 * chosen value and its label, and night mode is then set from that value.
 */
using System;

using Android;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;

using AndroidX.AppCompat.App;
using AndroidX.Preference;

using AlsaTix.Activities;
using AlsaTix.Data.Tables;
using AlsaTix.Library;
using AlsaTix.Services;

using Xamarin.Essentials;

namespace AlsaTix.Fragments.Preferences {
    public class Settings : PreferenceFragmentCompat, ISharedPreferencesOnSharedPreferenceChangeListener {
        private static readonly int RC_REQUEST_LOCATION_PERMISSION = 1000;
        private static readonly string[] REQUIRED_PERMISSIONS = new string[] {
            Manifest.Permission.BluetoothScan,
            Manifest.Permission.BluetoothConnect,
        };

        private string NewVal;

        /// <summary>
        /// With readAgain false, SetDefaultValues writes the XML defaults only if defaults have not
        /// been applied before, so existing user values are kept.
        /// </summary>
        public override void OnCreate(Android.OS.Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            try {
                PreferenceManager.SetDefaultValues(Activity, Resource.Xml.Settings, false);
            } catch (Exception ex) {
                Helper.ErrorMessage("", ex.Message, false);
            }

        }

        /// <summary>
        /// rootKey is ignored, so the whole Settings resource is always inflated.
        /// </summary>
        public override void OnCreatePreferences(Android.OS.Bundle savedInstanceState, string rootKey) {
            try {
                AddPreferencesFromResource(Resource.Xml.Settings);
            } catch (Exception ex) {
                Helper.ErrorMessage("", ex.Message, false);
            }
        }

        /// <summary>
        /// The summaries are refilled on every start. If any key is missing from the XML,
        /// FindPreference returns null, the rest are skipped and the error is shown.
        /// </summary>
        public override void OnStart() {
            base.OnStart();
            try {
                string versionName = Context.PackageManager.GetPackageInfo(Context.PackageName, 0).VersionName;
                // The Android ID is read from Settings.Secure through the application context.
                string deviceID = Android.Provider.Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
                FindPreference("Version").Summary = versionName;
                FindPreference("DeviceID").Summary = deviceID;
                FindPreference("MachineID").Summary = Helper.DeviceInfo.MachineID;
                FindPreference("DeviceVersion").Summary = Xamarin.Essentials.DeviceInfo.VersionString;
            } catch (Exception ex) {
                Helper.ErrorMessage("", ex.Message, false);
            }
        }

        /// <summary>
        /// Paired with the registration in OnResume, so changes made while paused are not handled
        /// here.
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
        /// Only "Theme" is handled; every other key is ignored.
        /// </summary>
        public void OnSharedPreferenceChanged(Android.Content.ISharedPreferences sharedPreferences, string key) {
            switch (key) {
                case "Theme":
                    SetTheme();
                    _ = ((AppCompatActivity)Activity).Intent;
                    // This reads the value that SetTheme has just stored, so SetTheme has to run
                    // first. "0" forces light mode and "1" forces dark mode; any other value
                    // leaves DefaultNightMode unchanged.
                    switch (Library.Settings.Theme) {
                        case "0":
                            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
                            return;
                        case "1":
                            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightYes;
                            return;
                    }
                    break;
            }
        }

        /// <summary>
        /// The cast requires the host activity to be Root; any other activity throws before a key
        /// is checked. Each navigation case turns off the drawer indicator, loads a new fragment
        /// into content_frame_settings tagged "Settings" and then returns the base result.
        /// </summary>
        public override bool OnPreferenceTreeClick(Preference preference) {
            Root root = (Root)Activity;
            switch (preference.Key) {
                case "Tables":
                    return base.OnPreferenceTreeClick(preference);
                // Rolls is the only entry that goes into content_frame_rolls with its own tag.
                case "Rolls":
                    root.mDrawerToggle.DrawerIndicatorEnabled = false;
                    root.LoadFragment(new Rolls(), Resource.Id.content_frame_rolls, "Rolls", Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
                    return base.OnPreferenceTreeClick(preference);
                case "button_document_setting_route":
                    root.mDrawerToggle.DrawerIndicatorEnabled = false;
                    root.LoadFragment(new Route(), Resource.Id.content_frame_settings, "Settings", Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
                    return base.OnPreferenceTreeClick(preference);
                case "button_document_setting_key_communication":
                    root.mDrawerToggle.DrawerIndicatorEnabled = false;
                    root.LoadFragment(new Preferences.Communication(), Resource.Id.content_frame_settings, "Settings", Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
                    return base.OnPreferenceTreeClick(preference);
                case "button_document_setting_key_vpn":
                    root.mDrawerToggle.DrawerIndicatorEnabled = false;
                    root.LoadFragment(new Preferences.Communication(), Resource.Id.content_frame_settings, "Settings", Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
                    return base.OnPreferenceTreeClick(preference);
                case "button_document_setting_key_general":
                    root.mDrawerToggle.DrawerIndicatorEnabled = false;
                    root.LoadFragment(new GeneralOptions(), Resource.Id.content_frame_settings, "Settings", Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
                    return base.OnPreferenceTreeClick(preference);
                case "button_document_setting_key_calendar":
                    root.mDrawerToggle.DrawerIndicatorEnabled = false;
                    root.LoadFragment(new Preferences.Calendar(), Resource.Id.content_frame_settings, "Settings", Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
                    return base.OnPreferenceTreeClick(preference);
                case "button_document_setting_key_storage":
                    root.mDrawerToggle.DrawerIndicatorEnabled = false;
                    root.LoadFragment(new Storage(), Resource.Id.content_frame_settings, "Settings", Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
                    return base.OnPreferenceTreeClick(preference);
                case "button_document_setting_key_peripherals":
                    // Only this load is guarded: a failure shows a titled error and the click
                    // still falls through to the base handler.
                    try {
                        root.mDrawerToggle.DrawerIndicatorEnabled = false;
                        root.LoadFragment(new Preferences.Peripherals(), Resource.Id.content_frame_settings, "Settings", Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
                    } catch (Exception ex) {
                        Helper.ErrorMessage("Φόρτωση ρυθμίσεων περιφερειακών", ex.Message, false);
                    }
                    return base.OnPreferenceTreeClick(preference);
                case "button_document_setting_key_document":
                    root.mDrawerToggle.DrawerIndicatorEnabled = false;
                    root.LoadFragment(new Preferences.DocumentLines(), Resource.Id.content_frame_settings, "Settings", Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
                    return base.OnPreferenceTreeClick(preference);
                case "button_document_setting_key_database":
                    root.mDrawerToggle.DrawerIndicatorEnabled = false;
                    root.LoadFragment(new dbTools(), Resource.Id.content_frame_settings, "Settings", Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
                    return base.OnPreferenceTreeClick(preference);
                case "button_document_setting_key_payments":
                    root.mDrawerToggle.DrawerIndicatorEnabled = false;
                    root.LoadFragment(new Preferences.Payments(), Resource.Id.content_frame_settings, "Settings", Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
                    return base.OnPreferenceTreeClick(preference);
                // Unknown keys return true without calling the base handler, so the click counts
                // as handled.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Entry is the display label of the selected value, so the summary shows the label while
        /// Library.Settings.Theme keeps the raw value.
        /// </summary>
        private void SetTheme() {
            try {
                ListPreference list = (ListPreference)FindPreference("Theme");
                Library.Settings.Theme = list.Value;
                list.Summary = list.Entry;
            } catch (Exception ex) {
                Helper.ErrorMessage("", ex.Message, false);
            }
        }
    }
}
