/*
 * Shows the app version on a splash screen, waits three seconds off the UI thread, then on the UI
 * thread routes to the login screen if the user is not logged in, to a truck-choice table if the
 * settings ask for one, or else to the dashboard. Each resume starts a new run with its own
 * cancellation source, and OnPause cancels the latest one, so a run whose fragment was paused
 * returns without navigating. The truck choice handler sets up the drawers, toolbar and drawer
 * toggle before opening the calendar. The toolbar is hidden while the splash is shown.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.DrawerLayout.Widget;

using AlsaTix.Activities;

namespace AlsaTix.Fragments
{
    public class Splash : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Source of the most recent startup run; OnPause cancels it.
        /// </summary>
        System.Threading.CancellationTokenSource running;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ((Root)Activity).mToolbar.Visibility = ViewStates.Invisible;
        }
        /// <summary>
        /// Inflates the splash layout and fills the version text from the package info.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var v = new Babel.Licensing.BabelServiceConfiguration(); // needed for Licensing

            View view = inflater.Inflate(Resource.Layout.main, container, false);
            string version = Context.PackageManager.GetPackageInfo(Context.PackageName, 0).VersionName;
            // The version code is shown after the name, e.g. "1.4 - 27".
            int versionNum = Context.PackageManager.GetPackageInfo(Context.PackageName, 0).VersionCode;
            view.FindViewById<TextView>(Resource.Id.version).Text = string.Format("{0} - {1}", version, versionNum);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Startup runs off the UI thread so the delay doesn't block drawing. Each resume
            // starts another run, and the pause before it cancels the one running.
            var run = running = new System.Threading.CancellationTokenSource();
            new System.Threading.Tasks.Task(() => { SimulateStartup(run.Token); }).Start();
        }

        public override void OnPause()
        {
            base.OnPause();
            // Cancelling only sets the flag that the UI callback checks; the three-second delay
            // itself keeps running.
            running.Cancel();
        }

        /// <summary>
        /// Runs on a task-pool thread; the delay is not passed the token, so a cancelled run still
        /// wakes up and then stops at the check.
        /// </summary>
        async void SimulateStartup(System.Threading.CancellationToken cancel)
        {
            await System.Threading.Tasks.Task.Delay(3000);
            // Activity is read after the delay, so it is null if the fragment was detached during
            // the wait; a detached fragment was paused first, so its run is cancelled.
            Root act = (Root)Activity;
            act?.RunOnUiThread(() =>
            {
                // Checked on the UI thread just before navigating, so a pause during the wait
                // keeps this run from replacing fragments.
                if (cancel.IsCancellationRequested)
                {
                    return;
                }
                if (Library.Helper.IsLoged == false)
                {
                    // The login fragment becomes the activity's current fragment and replaces the
                    // container under the tag "login".
                    act.mCurrentFragment = new login();
                    act.SupportFragmentManager.BeginTransaction()
                             .SetCustomAnimations(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out, Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_out_bottom)
                            .Replace(Resource.Id.fragment_container, act.mCurrentFragment, "login")
                            .Commit();
                    // Enables the first drawer item and sets the title of a nested submenu item to
                    // the logout string.
                    act.mLeftDrawer.Menu.GetItem(0).SetEnabled(true);
                    act.mLeftDrawer.Menu.GetItem(2).SubMenu.GetItem(2).SetTitle(Resource.String.choice_logout);
                }
                else
                {
                    if (Library.Settings.ChooseTruck == true)
                    {
                        // The truck list is shown through the shared Table fragment with "Trucks"
                        // as its argument.
                        Table truck = new Table("Trucks");
                        // Picking a row stores that truck's OID as the chosen truck, then sets up
                        // the drawers, action bar and toggle and opens the calendar.
                        truck.Adapter.ItemClick += (s, e) =>
                        {
                            Library.Settings.Truck = ((TableAdapter)s).items[e.Position].OID.ToString();
                            // The activity is read from the table fragment when the row is
                            // clicked, not taken from the splash run.
                            Root root = (Root)truck.Activity;
                            root.mDrawerLayout.SetDrawerLockMode(DrawerLayout.LockModeUndefined);
                            root.mLeftDrawer.Tag = new Java.Lang.Integer(0);
                            root.mRightDrawer.Tag = new Java.Lang.Integer(1);
                            root.SetSupportActionBar(root.mToolbar);
                            root.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                            // The toggle must be added as a drawer listener and synced so its icon
                            // matches the drawer's state.
                            root.mDrawerToggle = new AlsaTix.Library.UltraActionBarDrawerToggle(root, root.mDrawerLayout, Resource.String.drawer_open, Resource.String.drawer_close);
                            root.mDrawerLayout.AddDrawerListener(root.mDrawerToggle);
                            root.mDrawerToggle.SyncState();
                            root.mLeftDrawer.NavigationItemSelected += root.MLeftDrawer_NavigationItemSelected;
                            // The bar colour is set from the current network access.
                            root.ChangeBarColor(Xamarin.Essentials.Connectivity.NetworkAccess);

                            root.SupportFragmentManager.BeginTransaction()
                                     .SetCustomAnimations(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out, Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_out_bottom)
                                    .Replace(Resource.Id.fragment_container, new Appointments.Calendar(), "Dashboard")
                                    .Commit();
                        };
                        // Shows the truck table; navigation goes on only when the user picks a
                        // row.
                        act.SupportFragmentManager.BeginTransaction()
                                 .SetCustomAnimations(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out, Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_out_bottom)
                                .Replace(Resource.Id.fragment_container, truck, "Επιλογή οχήματος")
                                .Commit();
                    }
                    else
                    {
                        ((Root)Activity).LoadFragment(new Dashboard(), Resource.String.choice_dashboard, "Dashboard",
                                         Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                    }
                }
            });
        }

        /// <summary>
        /// Writes an info log entry whose tag and message are both empty.
        /// </summary>
        void Truck_ItemClick(object sender, TableAdapterClickEventArgs e)
        {
            Log.WriteLine(LogPriority.Info, "", "");
        }
    }
}
