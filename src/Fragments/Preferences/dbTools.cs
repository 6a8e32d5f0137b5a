/*
 * The click handler dispatches on the preference key. Each of the three clean keys opens a
 * confirmation dialog whose positive button calls the matching Helper.dbHelper method and shows a
 * success or error toast based on its boolean result. GetAll hands the screen to the dbTables
 * fragment inside the Root activity, and dbCleaning reloads its list choices from resources.
 * SetDbCleaning sets the cleaning schedule summary on OnStart, and again whenever the listener,
 * active between OnResume and OnPause, sees dbCleaning change.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Preference;
using Google.Android.Material.Dialog;
using System;
using AlsaTix.Library;
using AlsaTix.Activities;

namespace AlsaTix.Fragments.Preferences
{

    /// <summary>
    /// Settings screen for database maintenance: three destructive clean actions behind a
    /// confirmation dialog, a table browser, the cleaning schedule list, and the switches of the
    /// route pull's clean and check.
    /// </summary>
    internal class dbTools : PreferenceFragmentCompat, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        /// <summary>
        /// With readAgain false, the dbTools XML defaults only fill keys when the default-values
        /// flag has not been set before.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                PreferenceManager.SetDefaultValues(Activity, Resource.Xml.root_prefs_dbTools, false);
            }
            catch (Exception ex)
            {
                Helper.ErrorMessage("", ex.Message, false);
            }
        }
        public override void OnCreatePreferences(Bundle savedInstanceState, string rootKey)
        {
            try
            {
                AddPreferencesFromResource(Resource.Xml.root_prefs_dbTools);
            }
            catch (Exception ex)
            {
                Helper.ErrorMessage("", ex.Message, false);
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
            // SetDbCleaning catches its own errors, so OnStart calls it without a try.
            SetDbCleaning();
        }
        public override void OnPause()
        {
            base.OnPause();
            try
            {
                // This pairs with the registration in OnResume, so the listener is active only
                // while the fragment is resumed.
                PreferenceManager.SharedPreferences.UnregisterOnSharedPreferenceChangeListener(this);
            }
            catch (Exception ex)
            {
                Helper.ErrorMessage("", ex.Message, false);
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
                Helper.ErrorMessage("", ex.Message, false);
            }
        }
        public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
        {
            // Only dbCleaning has a summary that depends on its value, so other keys are ignored.
            if (key == "dbCleaning")
            {
                SetDbCleaning();
            }
        }
        public override bool OnPreferenceTreeClick(Preference preference)
        {
            switch (preference.Key)
            {
                case "CleanApps":
                    // CleanApps uses the rounded Material dialog style, while the other two clean
                    // actions use the AppCompat builder with the same flow. The clean call runs
                    // inside the positive-button callback, and its boolean result chooses the
                    // toast.
                    new MaterialAlertDialogBuilder(Activity, Resource.Style.MaterialAlertDialog_rounded).SetTitle("Καθαρισμός ραντεβού").SetMessage("Θέλετε να καθαρίσετε τα ραντεβού ? Η εργασία δεν μπορεί να αναιρεθεί").SetPositiveButton("Εντάξει", delegate (object sender, DialogClickEventArgs e)
                    {
                        if (Helper.dbHelper.CleanApps())
                        {
                            // RunOnUiThread posts the toast to the UI thread once the clean call
                            // has returned.
                            Activity.RunOnUiThread(() =>
                            {
                                Android.Widget.Toast.MakeText(Activity, "Επιτυχής καθαρισμός ραντεβού", Android.Widget.ToastLength.Short).Show();
                            });
                        }
                        else
                        {
                            Activity.RunOnUiThread(() =>
                            {
                                Android.Widget.Toast.MakeText(Activity, "ΣΦΑΛΜΑ ΚΑΘΑΡΙΣΜΟΥ ΡΑΝΤΕΒΟΥ", Android.Widget.ToastLength.Short).Show();
                            });
                        }
                    }).SetNegativeButton("Ακυρο", delegate (object sender, DialogClickEventArgs e)
                    {
                    }).Show();
                    break;
                case "CleanDatabase":
                    new AndroidX.AppCompat.App.AlertDialog.Builder(Activity).SetTitle("Καθαρισμός βάσης").SetMessage("Θέλετε να καθαρίσετε την βάση δεδομένων ? Η εργασία δεν μπορεί να αναιρεθεί").SetPositiveButton("Εντάξει", delegate (
                        object sender, DialogClickEventArgs e)
                    {
                        // Clean runs only after the user confirms. A false result shows the error
                        // toast, and nothing is retried.
                        if (Helper.dbHelper.Clean())
                        {
                            Activity.RunOnUiThread(() =>
                            {
                                Android.Widget.Toast.MakeText(Activity, "Επιτυχής καθαρισμός βάσης δεδομένων", Android.Widget.ToastLength.Short).Show();
                            });
                        }
                        else
                        {
                            Activity.RunOnUiThread(() =>
                            {
                                Android.Widget.Toast.MakeText(Activity, "ΣΦΑΛΜΑ ΚΑΘΑΡΙΣΜΟΥ ΒΑΣΗΣ ΔΕΔΟΜΕΝΩΝ", Android.Widget.ToastLength.Short).Show();
                            });
                        }
                    }).SetNegativeButton("Ακυρο", delegate (object sender, DialogClickEventArgs e)
                    {
                    }).Show();
                    break;
                case "CleanLogs":
                    new AndroidX.AppCompat.App.AlertDialog.Builder(Activity).SetTitle("Καθαρισμός βάσης").SetMessage("Θέλετε να καθαρίσετε τα αρχεία καταγραφής ? Η εργασία δεν μπορεί να αναιρεθεί").SetPositiveButton("Εντάξει", delegate (
                        object sender, DialogClickEventArgs e)
                    {
                        // CleanLogs follows the same confirm, call and toast pattern as the two
                        // actions above.
                        if (Helper.dbHelper.CleanLogs())
                        {
                            Activity.RunOnUiThread(() =>
                            {
                                Android.Widget.Toast.MakeText(Activity, "Επιτυχής καθαρισμός αρχείων καταγραφής", Android.Widget.ToastLength.Short).Show();
                            });
                        }
                        else
                        {
                            Activity.RunOnUiThread(() =>
                            {
                                Android.Widget.Toast.MakeText(Activity, "ΣΦΑΛΜΑ ΚΑΘΑΡΙΣΜΟΥ ΒΑΣΗΣ ΔΕΔΟΜΕΝΩΝ", Android.Widget.ToastLength.Short).Show();
                            });
                        }
                    }).SetNegativeButton("Ακυρο", delegate (object sender, DialogClickEventArgs e)
                    {
                    }).Show();
                    break;
                case "GetAll":
                    // The hosting activity must be Root, or this cast throws. The drawer indicator
                    // is switched off before dbTables is loaded into the frame container under the
                    // tag dbTables, with its open and close animations.
                    var root = (Root)Activity;
                    root.mDrawerToggle.DrawerIndicatorEnabled = false;
                    root.LoadFragment(new Fragments.dbTables(), Resource.Id.frame, "dbTables", Resource.Animation.frag_open_enter,
                        Resource.Animation.frag_close_exit);
                    
                    break;
                case "dbCleaning":
                    try
                    {
                        // Entries and values are reset from two resource arrays matched by index,
                        // before the base handler opens the list.
                        var cleaningList = (ListPreference)FindPreference("dbCleaning");
                        var entries = Android.App.Application.Context.Resources.GetStringArray(Resource.Array.dbCleaning_entries);
                        var values = Android.App.Application.Context.Resources.GetStringArray(Resource.Array.dbCleaning_values);
                        cleaningList.SetEntries(entries);
                        cleaningList.SetEntryValues(values);
                    }
                    catch (Exception ex)
                    {
                        Helper.ErrorMessage("", ex.Message, false);
                    }
                    break;
            }
            // Every key, including the clean actions, still reaches the base handler once its
            // dialog has been shown.
            return base.OnPreferenceTreeClick(preference);
        }

        /// <summary>
        /// Casts the stored schedule number to dbCleaning and picks one of four summary strings for
        /// Dayly, Weekly, Monthly and Yearly. Any other value leaves the summary unchanged. A
        /// missing preference fails at SetSummary inside the try and is reported.
        /// </summary>
        private void SetDbCleaning()
        {
            var list = (ListPreference)FindPreference("dbCleaning");
            try
            {
                switch ((dbCleaning)Library.Settings.dbCleaning)
                {
                    case dbCleaning.Dayly:
                        list.SetSummary(Resource.String.pref_dbCleaning_1);
                        break;
                    case dbCleaning.Weekly:
                        list.SetSummary(Resource.String.pref_dbCleaning_2);
                        break;
                    case dbCleaning.Monthly:
                        list.SetSummary(Resource.String.pref_dbCleaning_3);
                        break;
                    case dbCleaning.Yearly:
                        list.SetSummary(Resource.String.pref_dbCleaning_4);
                        break;
                }
            }
            catch(Exception ex)
            {
                Helper.ErrorMessage("Εκτυπωτής", ex.Message, false);
            }
        }
    }

}
