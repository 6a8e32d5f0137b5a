/*
 * Shows the route settings from the PreferencesRoute XML, mainly which truck the device serves and
 * which app type is allowed. The truck is picked in a single-choice dialog built from the enabled
 * trucks for Library.Helper.DID. The chosen truck is saved to the local database table, and its
 * OID goes into Library.Settings.Truck. OnStart and change events refresh the Truck and
 * AllowedApps summaries from the database. Changes to StayOpen and SendLocation act on the host
 * window and on tracking. The change listener runs only between OnResume and OnPause.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Preference;

namespace AlsaTix.Fragments.Preferences
{
    public class Route : PreferenceFragmentCompat, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            try
            {
                PreferenceManager.SetDefaultValues(Activity, Resource.Xml.PreferencesRoute, false);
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
                AddPreferencesFromResource(Resource.Xml.PreferencesRoute);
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

        /// <summary>
        /// Rebuilds both summaries from the stored settings whenever the screen becomes visible.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            try
            {
                SetTruck();
                SetAppType();
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message);
            }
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
                PreferenceManager.SharedPreferences.RegisterOnSharedPreferenceChangeListener(this);
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message);
            }
        }

        /// <summary>
        /// Keys without a case fall through to default and are ignored.
        /// </summary>
        public void OnSharedPreferenceChanged(Android.Content.ISharedPreferences sharedPreferences, string key)
        {
            switch (key)
            {
                case "Truck":
                    SetTruck();
                    break;
                case "AllowedApps":
                    SetAppType();
                    break;
                case "StayOpen":
                    // KeepScreenOn is set on the host window, so it applies to the whole activity
                    // until it is cleared.
                    if (Library.Settings.StayOpen)
                    {
                        Activity.Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
                    }
                    else
                    {
                        Activity.Window.ClearFlags(WindowManagerFlags.KeepScreenOn);
                    }
                    break;
                case "SendLocation":
                    // The cast to Activities.Root is outside any try block, so another host
                    // activity makes this listener throw.
                    if (Library.Settings.SendLocation)
                    {
                        ((Activities.Root)Activity).EnableTracking();
                    }
                    else
                    {
                        ((Activities.Root)Activity).DisableTracking();
                    }
                    break;
                default:
                    break;
            }
        }

        public override bool OnPreferenceTreeClick(Preference preference)
        {
            // The cast runs on every click and outside any try block, so the host must be
            // Activities.Root.
            var rt = (Activities.Root)Activity;

            switch (preference.Key)
            {
                case "Truck":
                    try
                    {
                        Preference TrPref = FindPreference("Truck");

                        // Trucks, tn and tv are matched by index: dialog row i is name tn[i], key
                        // tv[i] and record Trucks[i]. For example, if the server lists A enabled,
                        // B disabled and C enabled, the dialog shows A and C, and index 1 means C.
                        var Trucks = Library.Helper.Deliveries.Trucks(Library.Helper.DID).Where(x => x.Enabled == true).ToArray();
                        string[] tn = Trucks.Select(i => i.Description).ToArray();
                        string[] tv = Trucks.Select(i => i.OID.ToString()).ToArray();

                        // Runs when a dialog button is pressed, and only the positive button acts.
                        // CheckedItemPosition is -1 when no row is checked, and then nothing
                        // changes.
                        EventHandler<DialogClickEventArgs> positiveButtonHandler = delegate (object sender, DialogClickEventArgs args)
                        {
                            if (args.Which == (int)DialogButtonType.Positive)
                            {
                                int i = ((AlertDialog)sender).ListView.CheckedItemPosition;
                                if (i < 0)
                                {
                                    return;
                                }

                                // Keeps a local copy of the chosen truck. If no row exists under
                                // that key, a new one is inserted from the server record;
                                // otherwise the existing row's fields are overwritten with the
                                // server values.
                                Data.Tables.Truck r = Library.Helper.dbHelper.db.Find<Data.Tables.Truck>(tv[i]);
                                if (Equals(r, null))
                                {
                                    Deliveries.Truck tk = Trucks[i];
                                    r = new Data.Tables.Truck
                                    {
                                        OID = Guid.Parse(tv[i]),
                                        DESCRIPTION = tn[i],
                                        Plate = tk.Plate,
                                        Created = tk.Created,
                                        Updated = tk.Updated
                                    };
                                    Library.Helper.dbHelper.db.Insert(r);
                                }
                                else
                                {
                                    Deliveries.Truck tk = Trucks[i];
                                    r.DESCRIPTION = tk.Description;
                                    r.Plate = tk.Plate;
                                    r.Created = tk.Created;
                                    r.Updated = tk.Updated;
                                    Library.Helper.dbHelper.db.Update(r);
                                }

                                // The setting is written only after the database row exists, so
                                // SetTruck can then find a row for the saved key.
                                Library.Settings.Truck = tv[i];
                                TrPref.Summary = r.DESCRIPTION;
                            }
                        };

                        // If the saved truck is not among the enabled trucks, tx is null and
                        // IndexOf returns -1, so the dialog opens with no row checked.
                        string tx = tv.Where(i => i == Library.Settings.Truck).FirstOrDefault();
                        int ti = tv.ToList().IndexOf(tx);
                        new AlertDialog.Builder(Context)
                             .SetTitle(Resource.String.MsgCarSelect)
                             .SetPositiveButton("Εντάξει", positiveButtonHandler)
                             .SetNegativeButton("Ακυρο", delegate { })
                             .SetSingleChoiceItems(tn, ti, delegate { })
                             .Show();
                    }
                    catch (Exception ex)
                    {
                        // Any failure while fetching trucks or building the dialog is shown in its
                        // own alert with the exception message, not through ErrorMessage.
                        var d = new AlertDialog.Builder(Activity);
                        d.SetNegativeButton("Εντάξει", delegate { });
                        var e = d.Create();
                        e.SetTitle("Λήψη δεδομένων από διακομιστή");
                        e.SetMessage(ex.Message);
                        e.Show();
                    }
                    break;
                default:
                    break;
            }

            return base.OnPreferenceTreeClick(preference);

        }

        /// <summary>
        /// Looks up the saved truck in the local table. If there is no row for it, the summary
        /// comes from a fallback row. If that row is missing too, the null access throws and the
        /// error is reported.
        /// </summary>
        private void SetTruck()
        {
            try
            {
                Preference TrPref = FindPreference("Truck");
                var guid = Library.Settings.Truck;
                var r = Library.Helper.dbHelper.db.Find<Data.Tables.Truck>(guid);
                if (!Equals(r, null))
                {
                    TrPref.Summary = r.DESCRIPTION;
                }
                else
                {
                    var rv = Library.Helper.dbHelper.db.Find<Data.Tables.Truck>(Guid.Empty);
                    TrPref.Summary = rv.DESCRIPTION;
                }
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message);
            }
        }

        /// <summary>
        /// Library.Settings.AllowedApps is used directly as an index into dbHelper.AppTypes, so the
        /// stored number must match a position there. A failed lookup is caught and reported.
        /// </summary>
        private void SetAppType()
        {
            try
            {
                ListPreference p = (ListPreference)FindPreference("AllowedApps");
                int i = Library.Settings.AllowedApps;
                string desc = Library.Helper.dbHelper.AppTypes[i].DESCRIPTION;
                p.Summary = desc;
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message);
            }
        }
    }
}
