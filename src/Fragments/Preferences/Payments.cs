/*
 * Shows the payment settings from the PreferencesPayments XML and opens a separate settings screen
 * for each of two payment terminals. OnCreate writes the defaults and OnCreatePreferences builds
 * the screen. The change listener is registered in OnResume and removed in OnPause, but its
 * handler has an empty body. Clicking either of two button keys replaces the content of
 * root_fragment on the Activities.Root host with the Viva or the MyPos preferences fragment.
 */
using System;
using Android.OS;
using Android.Views;
using AndroidX.Preference;
using AlsaTix.Activities;

namespace AlsaTix.Fragments.Preferences
{
    public class Payments : PreferenceFragmentCompat, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            try
            {
                // With readAgain false, the XML defaults are applied only once and saved values
                // are left as they are.
                PreferenceManager.SetDefaultValues(Activity, Resource.Xml.PreferencesPayments, false);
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
                AddPreferencesFromResource(Resource.Xml.PreferencesPayments);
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
                // This registration lasts only while the fragment is resumed; OnPause removes it
                // again.
                PreferenceManager.SharedPreferences.RegisterOnSharedPreferenceChangeListener(this);
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message);
            }
        }

        /// <summary>
        /// The body is empty, so a change on this screen triggers nothing beyond the value the
        /// preference stores itself.
        /// </summary>
        public void OnSharedPreferenceChanged(Android.Content.ISharedPreferences sharedPreferences, string key)
        {

        }

        public override bool OnPreferenceTreeClick(Preference preference)
        {
            // The cast runs on every click and outside any try block, so this screen must be
            // hosted by Activities.Root or any click throws.
            Root rt = (Root)Activity;

            switch (preference.Key)
            {
                case "button_document_setting_Viva":
                    try
                    {
                        // The drawer indicator is turned off before the sub-screen loads.
                        // LoadFragment is given the "Settings" tag and the enter and exit
                        // animations.
                        rt.mDrawerToggle.DrawerIndicatorEnabled = false;
                        rt.LoadFragment(new Preferences.Viva(), Resource.Id.root_fragment, "Settings", Resource.Animation.AnimationEnter, Resource.Animation.AnimationExit);
                    }
                    catch (Exception ex)
                    {
                        Library.Helper.ErrorMessage("Φόρτωση ρυθμίσεων περιφερειακών", ex.Message);
                    }
                    break;
                case "button_document_setting_MyPos":
                    try
                    {
                        rt.mDrawerToggle.DrawerIndicatorEnabled = false;
                        rt.LoadFragment(new Preferences.MyPos(), Resource.Id.root_fragment, "Settings", Resource.Animation.AnimationEnter, Resource.Animation.AnimationExit);
                    }
                    catch (Exception ex)
                    {
                        Library.Helper.ErrorMessage("Φόρτωση ρυθμίσεων περιφερειακών", ex.Message);
                    }
                    break;
                default:
                    break;
            }

            // After loading a terminal screen, both keys still fall through to the base handler.
            return base.OnPreferenceTreeClick(preference);
        }
    }
}
