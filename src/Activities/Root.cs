/*
 * Hosts the main screen: a toolbar, a left navigation drawer and a right list drawer around one
 * fragment container, where LoadFragment swaps screens and records the current one so the toolbar
 * Home button can step back to its parent screen. OnCreate applies the theme from Settings, may
 * keep the screen on and start location tracking, wires the drawers only when ChooseTruck is off,
 * and shows a Splash fragment. Drawer items either load a fragment or run Download, Backup or
 * UpdatePhotos, which call Library.Helper.Deliveries and report through snackbars. A lazily
 * created timer sends the device position on each tick while internet access is available, and
 * connectivity changes recolor the action bar.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.App;
using Babel.Licensing;
using Google.Android.Material.Navigation;
using Google.Android.Material.Snackbar;
using System;
using System.Threading;
using System.Threading.Tasks;
using AlsaTix.Fragments;
using AlsaTix.Fragments.Preferences;
using AlsaTix.Library;
using Xamarin.Essentials;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using System.Text;
using Android.Text;
using Android.Locations;
using System.Linq;

namespace AlsaTix.Activities
{
    /// <summary>
    /// Launcher activity locked to portrait. SingleInstance launch mode keeps at most one instance,
    /// in its own task. The attribute theme applies until OnCreate sets the theme from Settings.
    /// </summary>
    [Activity(Label = "Διακίνηση", MainLauncher = true, Icon = "@drawable/icon", Theme = "@style/UltraClean", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleInstance)]
    public class Root : AppCompatActivity, ActivityCompat.IOnRequestPermissionsResultCallback
    {
        /// <summary>
        /// Log tag used by the debug message in OnDestroy.
        /// </summary>
        string TAG = "OBS";

        #region UI Variables
        /// <summary>
        /// Set in OnCreate to the activity being created, so it refers to the most recently created
        /// instance.
        /// </summary>
        public static Root Instance;
        private static readonly int RC_REQUEST_LOCATION_PERMISSION = 1000;
        /// <summary>
        /// Requested together under RC_REQUEST_LOCATION_PERMISSION by RequestLocationPermission:
        /// fine location plus the two Bluetooth permissions.
        /// </summary>
        private static readonly string[] REQUIRED_PERMISSIONS = new[] { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.BluetoothScan, Android.Manifest.Permission.BluetoothConnect };

        //Toolbar and Drawer
        public AndroidX.AppCompat.Widget.Toolbar mToolbar;
        public DrawerLayout mDrawerLayout;
        public NavigationView mLeftDrawer;
        public ListView mRightDrawer;
        public FrameLayout fragmentContainer;
        public ActionBarDrawerToggle mDrawerToggle;
        /// <summary>
        /// The drawer item checked last, unchecked when another item is chosen so only one stays
        /// checked.
        /// </summary>
        IMenuItem previousItem = null;
        /// <summary>
        /// Set by LoadFragment and ListItemClicked, and read by OnOptionsItemSelected to pick the
        /// parent screen. The Splash fragment loaded in OnCreate is not recorded, so this is null
        /// until the first LoadFragment or ListItemClicked call.
        /// </summary>
        public AndroidX.Fragment.App.Fragment mCurrentFragment;
        /// <summary>
        /// Count shown by setupBadge.
        /// </summary>
        int mCartItemCount = 10;
        private TextView textCartItemCount;
        #endregion

        #region Location
        private System.Timers.Timer _Timer;
        private Xamarin.Essentials.Location ll;
        private Xamarin.Essentials.Location _PrevLoc;
        private Xamarin.Essentials.Location _CurLoc;
        #endregion

        /// <summary>
        /// Order matters here: Xamarin.Essentials is initialised before Connectivity or Geolocation
        /// is used, the theme is set before the layout is inflated, and the views are looked up
        /// only after SetContentView.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Xamarin.Essentials needs the activity and bundle before its APIs, including the
            // permission handling forwarded in OnRequestPermissionsResult, can be used.
            Platform.Init(this, bundle);

            Instance = this;

            // A setting of "1" (Σκούρο) selects the dark style. Any other value falls back to
            // UltraClean. The theme is set before the content view, which is inflated with it.
            if (AlsaTix.Library.Settings.Theme == "1")
            {
                Instance.SetTheme(Resource.Style.dark_style);
            }
            else
            {
                Instance.SetTheme(Resource.Style.UltraClean);
            }
            SetContentView(Resource.Layout.ann_root);

            //Connectivity
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            // KeepScreenOn keeps the display on only while this window is visible.
            if (AlsaTix.Library.Settings.StayOpen)
            {
                Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
            }

            // Starting tracking here does not need the views; the timer first fires one interval
            // later.
            if (AlsaTix.Library.Settings.SendLocation)
            {
                EnableTracking();
            }

            //Initialize Widgets
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.tool_bar);
            mDrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            mLeftDrawer = FindViewById<NavigationView>(Resource.Id.left_drawer);
            mRightDrawer = FindViewById<ListView>(Resource.Id.right_drawer);

            fragmentContainer = FindViewById<FrameLayout>(Resource.Id.fragment_container);

            #region Widget Events

            // Only in this branch does the toolbar become the support action bar and the drawer
            // toggle get created. With ChooseTruck on, SupportActionBar and mDrawerToggle stay
            // null, while LoadFragment, ListItemClicked and OnOptionsItemSelected use them without
            // null checks.
            if (!AlsaTix.Library.Settings.ChooseTruck)
            {
                mDrawerLayout.SetDrawerLockMode(DrawerLayout.LockModeUndefined);
                mLeftDrawer.Tag = 0;
                mRightDrawer.Tag = 1;

                SetSupportActionBar(mToolbar);

                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                mDrawerToggle = new UltraActionBarDrawerToggle(this, mDrawerLayout, Resource.String.open_drawer, Resource.String.close_drawer);
                mDrawerLayout.AddDrawerListener(mDrawerToggle);
                // SyncState makes the toolbar indicator match the drawer's current open or closed
                // state.
                mDrawerToggle.SyncState();

                mLeftDrawer.NavigationItemSelected += MLeftDrawer_NavigationItemSelected;
                
                // Sets the initial color; later changes come from
                // Connectivity_ConnectivityChanged.
                ChangeBarColor(Connectivity.NetworkAccess);
            }
            #endregion

            //License
            BabelLicenseManager.GetLicenseProvider(GetType());
            // Both outcomes commit the same transaction, so a Splash fragment tagged "Splash" is
            // shown either way.
            if (BabelLicenseManager.IsLicensed(GetType()))
            {
                SupportFragmentManager.BeginTransaction().SetCustomAnimations(Resource.Animation.Anim_grow_fade_in_center, Resource.Animation.Anim_shrink_fade_out_center, Resource.Animation.Anim_fade_in, Resource.Animation.Anim_slide_out).Replace(Resource.Id.fragment_container, new Splash(), "Splash").Commit();
            }
            else
            {
                SupportFragmentManager.BeginTransaction().SetCustomAnimations(Resource.Animation.Anim_grow_fade_in_center, Resource.Animation.Anim_shrink_fade_out_center, Resource.Animation.Anim_fade_in, Resource.Animation.Anim_slide_out).Replace(Resource.Id.fragment_container, new Splash(), "Splash").Commit();
            }
        }

        /// <summary>
        /// Recolors the action bar whenever Xamarin.Essentials reports a network change.
        /// </summary>
        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            ChangeBarColor(e.NetworkAccess);
        }


        /// <summary>
        /// The argument is not read; the color comes from the current Connectivity.NetworkAccess.
        /// None or Unknown gives a red bar. Any other state, including Local or
        /// ConstrainedInternet, gives the normal base drawable. The null-conditional calls do
        /// nothing when no support action bar was set.
        /// </summary>
        public void ChangeBarColor(NetworkAccess e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.None || Connectivity.NetworkAccess == NetworkAccess.Unknown)
            {
                SupportActionBar?.SetBackgroundDrawable(new ColorDrawable(Color.Red));
            }
            else
            {
                SupportActionBar?.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.UbvBaseColor));
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
        }


        protected override void OnResume()
        {
            base.OnResume();

        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// The Timer getter creates a timer if none exists, so this Stop call also works after
        /// DisableTracking has cleared _Timer.
        /// </summary>
        protected override void OnDestroy()
        {
            Android.Util.Log.Debug(TAG, "OnDestroy: Location app is becoming inactive");
            base.OnDestroy();
            this.Timer.Stop();
        }

        /// <summary>
        /// The back key always asks for confirmation first. The positive button runs the base back
        /// handling and then finishes the activity. The negative button only closes the dialog.
        /// </summary>
        public override void OnBackPressed()
        {
            new AndroidX.AppCompat.App.AlertDialog.Builder(this).SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon).SetTitle("Τερματισμός εφαρμογής").SetMessage("Θέλετε να τερματίσετε την εφαρμογή").SetPositiveButton("Εντάξει", (s, ev) => { base.OnBackPressed(); Finish(); }).SetNegativeButton("Ακυρο", (a, b) => { }).Show();
        }

        /// <summary>
        /// Adds a cart item with id 9902 that is always shown on the toolbar. Its badge is fixed to
        /// "1" and does not depend on mCartItemCount.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            //Cart Icon
            var cartMenuItem = menu.Add(0, 9902, 0, Resource.String.action_ic_cart);
            cartMenuItem.SetIcon(Resource.Drawable.ic_add_shopping_cart_white_24dp);
            cartMenuItem.SetShowAsAction(ShowAsAction.Always);

            //Cart Count
            BadgeDrawable.SetBadgeText(this, cartMenuItem, "1", Color.Red, Color.White);
            return true;
        }

        /// <summary>
        /// Does nothing when textCartItemCount is null. A count of zero hides the badge. Any other
        /// count shows it, capped at 99. Visibility is changed only when it differs from the wanted
        /// state.
        /// </summary>
        private void setupBadge()
        {
            if (textCartItemCount != null)
            {
                if (mCartItemCount == 0)
                {
                    if (textCartItemCount.Visibility != ViewStates.Gone)
                    {
                        textCartItemCount.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    // Example: a count of 150 gives Math.Min(150, 99) = 99, so the badge shows
                    // "99".
                    textCartItemCount.Text = Convert.ToString(Math.Min(mCartItemCount, 99));
                    if (textCartItemCount.Visibility != ViewStates.Visible)
                    {
                        textCartItemCount.Visibility = ViewStates.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Only the Home button is handled here. While the drawer indicator is on, Home goes to the
        /// drawer toggle. While it is off, the toolbar shows a back arrow and Home loads the parent
        /// of mCurrentFragment.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                if (mDrawerToggle.DrawerIndicatorEnabled == true)
                {
                    // The right drawer is closed before the toggle handles the tap, so both
                    // drawers are never left open together.
                    if (mDrawerLayout.IsDrawerOpen(mLeftDrawer))
                    {
                        mDrawerLayout.CloseDrawer(mRightDrawer);
                        mDrawerToggle.OnOptionsItemSelected(item);
                    }
                    else
                    {
                        mDrawerToggle.OnOptionsItemSelected(item);
                    }
                    return true;
                }
                else
                {
                    // Each branch maps the current screen type to its parent. Nested database
                    // screens keep the indicator off so Home keeps stepping back. For example,
                    // from Table Home loads dbTables, then dbTools, then Settings, where the
                    // indicator comes back on.
                    if (mCurrentFragment is AppNaviBs)
                    {
                        mDrawerToggle.DrawerIndicatorEnabled = true;
                        mDrawerToggle.OnOptionsItemSelected(item);
                        LoadFragment(new Apps(), Resource.String.menu_home, "Route");
                    }
                    else if (mCurrentFragment is VersionHistory)
                    {
                        mDrawerToggle.DrawerIndicatorEnabled = true;
                        mDrawerToggle.OnOptionsItemSelected(item);
                        // From VersionHistory the same screen is loaded again as a new instance.
                        LoadFragment(new VersionHistory(), Resource.String.menu_home, "Version");
                    }
                    else if ((mCurrentFragment is AlsaTix.Fragments.Rolls) ||
                              (mCurrentFragment is DocumentLines) ||
                              (mCurrentFragment is Storage) ||
                              (mCurrentFragment is Communication) ||
                              (mCurrentFragment is GeneralOptions) ||
                              (mCurrentFragment is Calendar) ||
                              (mCurrentFragment is dbTools) ||
                              (mCurrentFragment is Peripherals) ||
                              (mCurrentFragment is Payments) ||
                              (mCurrentFragment is Route))
                    {
                        mDrawerToggle.DrawerIndicatorEnabled = true;
                        mDrawerToggle.OnOptionsItemSelected(item);
                        LoadFragment(new AlsaTix.Fragments.Preferences.Settings(), Resource.String.menu_settings, "Settings", Resource.Animation.Anim_fade_in, Resource.Animation.Anim_slide_out);
                    }
                    else if (mCurrentFragment is dbTables)
                    {
                        mDrawerToggle.DrawerIndicatorEnabled = false;
                        mDrawerToggle.OnOptionsItemSelected(item);
                        LoadFragment(new dbTools(), Resource.String.menu_dbTools, "Settings", Resource.Animation.Anim_fade_in, Resource.Animation.Anim_slide_out);
                    }
                    else if (mCurrentFragment is Table)
                    {
                        mDrawerToggle.DrawerIndicatorEnabled = false;
                        mDrawerToggle.OnOptionsItemSelected(item);
                        LoadFragment(new dbTables(), Resource.String.menu_dbTools, "dbTables", Resource.Animation.Anim_fade_in, Resource.Animation.Anim_slide_out);
                    }
                    else if ((mCurrentFragment is AlsaTix.Fragments.Preferences.Viva) || (mCurrentFragment is MyPos))
                    {
                        mDrawerToggle.DrawerIndicatorEnabled = false;
                        mDrawerToggle.OnOptionsItemSelected(item);
                        LoadFragment(new Payments(), Resource.String.menu_settings, "Settings", Resource.Animation.Anim_fade_in, Resource.Animation.Anim_slide_out);
                    }

                    // Home is reported as handled even when mCurrentFragment matches no branch,
                    // for example while it is still null after the Splash screen.
                    return true;
                }
            }
            return base.OnOptionsItemSelected(item);
        }


        /// <summary>
        /// Any drawer choice turns the drawer indicator back on, checks the chosen item and closes
        /// both drawers before acting on it.
        /// </summary>
        public void MLeftDrawer_NavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            mDrawerToggle.DrawerIndicatorEnabled = true;

            // Unchecking the previous item keeps a single checked entry, including after actions
            // that load no fragment.
            if (previousItem != null)
                previousItem.SetChecked(false);
            mLeftDrawer.SetCheckedItem(e.MenuItem.ItemId);
            previousItem = e.MenuItem;
            mDrawerLayout.CloseDrawers();
            // Ids not listed here close the drawers and do nothing else.
            switch (e.MenuItem.ItemId)
            {
                case Resource.Id.left_drawer_home:
                    LoadFragment(new Dashboard(), Resource.String.menu_dashboard, "Dashboard");
                    break;

                case Resource.Id.left_drawer_apps:
                    LoadFragment(new Apps(), Resource.String.menu_home, "Route");
                    break;

                case Resource.Id.left_drawer_rolls:
                    LoadFragment(new Carpets(), Resource.String.menu_rolls, "Carpets");
                    break;

                // Backup, UpdatePhotos and Download run their work without changing the current
                // screen.
                case Resource.Id.left_drawer_backup:
                    Backup();
                    break;

                case Resource.Id.left_drawer_updatephotos:
                    UpdatePhotos();
                    break;

                case Resource.Id.left_drawer_download:
                    Download();
                    break;

                case Resource.Id.left_drawer_settings:
                    LoadFragment(new AlsaTix.Fragments.Preferences.Settings(), Resource.String.menu_settings, "Settings");
                    break;

                case Resource.Id.left_drawer_Viva:
                    LoadFragment(new AlsaTix.Fragments.Viva(), Resource.String.menu_Viva, "Viva");
                    break;

                case Resource.Id.left_drawer_version:
                    LoadFragment(new VersionHistory(), Resource.String.menu_version, "Version");
                    break;
            }
        }

        /// <summary>
        /// Downloads the reference tables and then the truck's rolls (after the collaborators they
        /// point to) into the local database through the handlers of Data.Helper.OnComplete. Each
        /// handler is detached before it is attached, so a later download stores each answer once.
        /// Each call gets its own state object, as the client refuses a second outstanding call
        /// with the same (or no) state.
        /// </summary>
        private async void Download()
        {
            // The method contains no await. Each Async call only starts a request and returns, and
            // the results are stored later by the Completed handlers, in an order this method does
            // not control.
            Library.Helper.Deliveries.CompaniesCompleted -= Library.Data.Helper.OnComplete.Deliveries_CompaniesCompleted;
            Library.Helper.Deliveries.CompaniesCompleted += Library.Data.Helper.OnComplete.Deliveries_CompaniesCompleted;
            Library.Helper.Deliveries.CompaniesAsync(Library.Helper.DID, new object());
            Library.Helper.Deliveries.BranchesCompleted -= Library.Data.Helper.OnComplete.Deliveries_BranchesCompleted;
            Library.Helper.Deliveries.BranchesCompleted += Library.Data.Helper.OnComplete.Deliveries_BranchesCompleted;
            Library.Helper.Deliveries.BranchesAsync(Library.Helper.DID, new object());
            Library.Helper.Deliveries.WarehousesCompleted -= Library.Data.Helper.OnComplete.Deliveries_WarehousessCompleted;
            Library.Helper.Deliveries.WarehousesCompleted += Library.Data.Helper.OnComplete.Deliveries_WarehousessCompleted;
            Library.Helper.Deliveries.WarehousesAsync(Library.Helper.DID, new object());
            Library.Helper.Deliveries.AdvertisementCompleted -= Library.Data.Helper.OnComplete.Deliveries_AdvertisementCompleted;
            Library.Helper.Deliveries.AdvertisementCompleted += Library.Data.Helper.OnComplete.Deliveries_AdvertisementCompleted;
            Library.Helper.Deliveries.AdvertisementAsync(Library.Helper.DID, new object());
            Library.Helper.Deliveries.CategoriesCompleted -= Library.Data.Helper.OnComplete.Deliveries_CategoriesCompleted;
            Library.Helper.Deliveries.CategoriesCompleted += Library.Data.Helper.OnComplete.Deliveries_CategoriesCompleted;
            Library.Helper.Deliveries.CategoriesAsync(Library.Helper.DID, new object());
            Library.Helper.Deliveries.QualitiesCompleted -= Library.Data.Helper.OnComplete.Deliveries_QualitiesCompleted;
            Library.Helper.Deliveries.QualitiesCompleted += Library.Data.Helper.OnComplete.Deliveries_QualitiesCompleted;
            Library.Helper.Deliveries.QualitiesAsync(Library.Helper.DID, new object());
            Library.Helper.Deliveries.ColorsCompleted -= Library.Data.Helper.OnComplete.Deliveries_ColorsCompleted;
            Library.Helper.Deliveries.ColorsCompleted += Library.Data.Helper.OnComplete.Deliveries_ColorsCompleted;
            Library.Helper.Deliveries.ColorsAsync(Library.Helper.DID, new object());
            Library.Helper.Deliveries.SizesCompleted -= Library.Data.Helper.OnComplete.Deliveries_SizesCompleted;
            Library.Helper.Deliveries.SizesCompleted += Library.Data.Helper.OnComplete.Deliveries_SizesCompleted;
            Library.Helper.Deliveries.SizesAsync(Library.Helper.DID, new object());
            Library.Helper.Deliveries.ServicesCompleted -= Library.Data.Helper.OnComplete.Deliveries_ServicesCompleted;
            Library.Helper.Deliveries.ServicesCompleted += Library.Data.Helper.OnComplete.Deliveries_ServicesCompleted;
            Library.Helper.Deliveries.ServicesAsync(Library.Helper.DID, new object());
            Library.Helper.Deliveries.CarpetRemarksCompleted -= Library.Data.Helper.OnComplete.Deliveries_CarpetRemarksCompleted;
            Library.Helper.Deliveries.CarpetRemarksCompleted += Library.Data.Helper.OnComplete.Deliveries_CarpetRemarksCompleted;
            Library.Helper.Deliveries.CarpetRemarksAsync(Library.Helper.DID, new object());
            Library.Helper.Deliveries.CollaboratorsCompleted -= Library.Data.Helper.OnComplete.Deliveries_CollaboratorsCompleted;
            Library.Helper.Deliveries.CollaboratorsCompleted += Library.Data.Helper.OnComplete.Deliveries_CollaboratorsCompleted;
            Library.Helper.Deliveries.CollaboratorsAsync(Library.Helper.DID, new object());
            Library.Helper.Deliveries.RegionCompleted -= Library.Data.Helper.OnComplete.Deliveries_RegionsCompleted;
            Library.Helper.Deliveries.RegionCompleted += Library.Data.Helper.OnComplete.Deliveries_RegionsCompleted;
            Library.Helper.Deliveries.RegionAsync(Library.Helper.DID, new object());
            Library.Helper.Deliveries.TaxOfficesCompleted -= Library.Data.Helper.OnComplete.Deliveries_TaxOfficesCompleted;
            Library.Helper.Deliveries.TaxOfficesCompleted += Library.Data.Helper.OnComplete.Deliveries_TaxOfficesCompleted;
            Library.Helper.Deliveries.TaxOfficesAsync(Library.Helper.DID, new object());
            Library.Helper.Deliveries.ProffesionsCompleted -= Library.Data.Helper.OnComplete.Deliveries_ProffesionsCompleted;
            Library.Helper.Deliveries.ProffesionsCompleted += Library.Data.Helper.OnComplete.Deliveries_ProffesionsCompleted;
            Library.Helper.Deliveries.ProffesionsAsync(Library.Helper.DID, new object());
            Library.Helper.Deliveries.FloorCompleted -= Library.Data.Helper.OnComplete.Deliveries_FloorsCompleted;
            Library.Helper.Deliveries.FloorCompleted += Library.Data.Helper.OnComplete.Deliveries_FloorsCompleted;
            Library.Helper.Deliveries.FloorAsync(Library.Helper.DID, new object());
            Library.Helper.Deliveries.PricelistCompleted -= Library.Data.Helper.OnComplete.Deliveries_PricelistCompleted;
            Library.Helper.Deliveries.PricelistCompleted += Library.Data.Helper.OnComplete.Deliveries_PricelistCompleted;
            Library.Helper.Deliveries.PricelistAsync(Library.Helper.DID, new object());
            Library.Helper.Deliveries.PriceCompleted -= Library.Data.Helper.OnComplete.Deliveries_PricesCompleted;
            Library.Helper.Deliveries.PriceCompleted += Library.Data.Helper.OnComplete.Deliveries_PricesCompleted;
            Library.Helper.Deliveries.PriceAsync(Library.Helper.DID, new object());
            Library.Helper.Deliveries.TrucksCompleted -= Library.Data.Helper.OnComplete.Deliveries_TrucksCompleted;
            Library.Helper.Deliveries.TrucksCompleted += Library.Data.Helper.OnComplete.Deliveries_TrucksCompleted;
            Library.Helper.Deliveries.TrucksAsync(Library.Helper.DID, new object());
            Library.Helper.Deliveries.DocumentTypesCompleted -= Library.Data.Helper.OnComplete.Deliveries_TypesCompleted;
            Library.Helper.Deliveries.DocumentTypesCompleted += Library.Data.Helper.OnComplete.Deliveries_TypesCompleted;
            // Document types and rolls are requested for the configured truck. The other lists are
            // requested only with the device id.
            Library.Helper.Deliveries.DocumentTypesAsync(Library.Settings.Truck, Library.Helper.DID, new object());
            Library.Helper.Deliveries.DocumentSeriesCompleted -= Library.Data.Helper.OnComplete.Deliveries_SeriesCompleted;
            Library.Helper.Deliveries.DocumentSeriesCompleted += Library.Data.Helper.OnComplete.Deliveries_SeriesCompleted;
            Library.Helper.Deliveries.DocumentSeriesAsync(Library.Helper.DID, new object());
            Library.Helper.Deliveries.GetRollsCompleted -= Library.Data.Helper.OnComplete.Deliveries_GetRollsCompleted;
            Library.Helper.Deliveries.GetRollsCompleted += Library.Data.Helper.OnComplete.Deliveries_GetRollsCompleted;
            Library.Helper.Deliveries.GetRollsAsync(Library.Settings.Truck, Library.Helper.DID, new object());
        }

        /// <summary>
        /// Uploads the whole local database file for the configured truck. An indefinite snackbar
        /// stays up while the work runs on a pool thread, and the outcome is shown on the UI
        /// thread.
        /// </summary>
        private async void Backup()
        {
            SpannableStringBuilder builder = new SpannableStringBuilder();
            builder.Append("Αποστολή αντιγράφου ασφαλείας\nΠαρακαλώ περιμένετε ....");
            View view = fragmentContainer;

            // LengthIndefinite keeps the bar visible until it is dismissed in the continuation.
            Snackbar snakbar = Snackbar.Make(view, builder, Snackbar.LengthIndefinite);
            var textView = snakbar.View.FindViewById<TextView>(Resource.Id.snackbar_text);
            // Widening to the window and allowing five lines keeps the two-line message from being
            // cut off.
            snakbar.View.SetMinimumWidth(Window.DecorView.Width);
            textView.SetLines(5);
            snakbar.Show();
            // The continuation uses the synchronization context captured here, so its snackbars
            // are created on the UI thread.
            await Task.Run<bool>(() =>
            {
                // The database is closed before its file is read into memory, and this method does
                // not reopen it.
                Library.Helper.dbHelper.Close();
                byte[] b = Library.Helper.FileToByteArray(Library.Helper.dbHelper.db.DatabasePath);
                return Library.Helper.Deliveries.UploadFile(b, Library.Settings.Truck);
            }).ContinueWith(t =>
            {
                // A fault is checked first, because a faulted task also reports IsCompleted.
                // Reading Result on it would throw.
                if (t.IsFaulted)
                {
                    snakbar.Dismiss();
                    builder.Clear();
                    builder.Append(t.Exception.Message);
                    Snackbar.Make(view, builder, Snackbar.LengthLong).Show();
                }
                else if (t.IsCompleted)
                {
                    snakbar.Dismiss();
                    if (t.Result == true)
                    {
                        builder.Clear();
                        builder.Append("Αποστολής αρχείου\nΤο αρχείο στάλθηκε με επιτυχία");
                        Snackbar.Make(view, builder, Snackbar.LengthLong).Show();
                    }
                    else
                    {
                        builder.Clear();
                        builder.Append("Αποστολής αρχείου\nΗ αποστολή αρχείου απέτυχε");
                        Snackbar.Make(view, builder, Snackbar.LengthLong).Show();
                    }
                    return;
                }
                return;
            }, TaskScheduler.FromCurrentSynchronizationContext());
            // Runs after the continuation finishes and dismisses the progress bar again.
            snakbar.Dismiss();
        }

        /// <summary>
        /// Uploads every photo file from the carpet folder and then the app folder that the server
        /// does not already report as present. Progress and outcome are shown in snackbars in the
        /// same way as Backup.
        /// </summary>
        private async void UpdatePhotos()
        {
            SpannableStringBuilder builder = new SpannableStringBuilder();
            builder.Append("Μεταφόρτωση φωτογραφιών\nΠαρακαλώ περιμένετε ....");
            View view = fragmentContainer;

            Snackbar snakbar = Snackbar.Make(view, builder, Snackbar.LengthIndefinite);
            var textView = snakbar.View.FindViewById<TextView>(Resource.Id.snackbar_text);
            snakbar.View.SetMinimumWidth(Window.DecorView.Width);
            textView.SetLines(5);
            snakbar.Show();
            await Task.Run<bool>(() =>
            {
                // The result is true only when every file was sent or was already there. With both
                // folders empty it stays false.
                var ret = false;
                var failed = false;
                //Send Carpets First
                foreach (var f in Library.Settings.CarpetPhotoDir.ListFiles())
                {
                    // One existence check per file, so files already on the server are skipped and
                    // not uploaded again.
                    var exists = Library.Helper.Deliveries.PhotoExists(Library.Helper.DID, f.Name);
                    if (!exists)
                    {
                        var photo = Library.Helper.FileToByteArray(f.Path);
                        // ret keeps only the last file's outcome, while failed remembers any
                        // failed upload. Example: the first upload fails (failed = true) and the
                        // last file already exists (ret = true), so the method returns true &&
                        // !true = false.
                        failed |= !(ret = Library.Helper.Deliveries.UploadPhoto(Library.Helper.DID, photo, f.Name));
                    }
                    else
                    {
                        ret = true;
                    }
                }

                foreach (var f in Library.Settings.AppPhotoDir.ListFiles())
                {
                    var exists = Library.Helper.Deliveries.PhotoExists(Library.Helper.DID, f.Name);
                    if (!exists)
                    {
                        var photo = Library.Helper.FileToByteArray(f.Path);
                        failed |= !(ret = Library.Helper.Deliveries.UploadPhoto(Library.Helper.DID, photo, f.Name));
                    }
                    else
                    {
                        ret = true;
                    }

                }
                // Example: three files where two upload and one exists returns true. One failed
                // upload anywhere returns false.
                return ret && !failed;
            }).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    snakbar.Dismiss();
                    builder.Clear();
                    builder.Append(t.Exception.Message);
                    Snackbar.Make(view, builder, Snackbar.LengthLong).Show();
                }
                else if (t.IsCompleted)
                {
                    snakbar.Dismiss();
                    if (t.Result == true)
                    {
                        builder.Clear();
                        builder.Append("Μεταφόρτωση φωτογραφιών\nΜεταφορτώθηκαν με επιτυχία");
                        Snackbar.Make(view, builder, Snackbar.LengthLong).Show();
                    }
                    else
                    {
                        builder.Clear();
                        builder.Append("Μεταφόρτωση φωτογραφιών\nΗ μεταφόρτωση απέτυχε");
                        Snackbar.Make(view, builder, Snackbar.LengthLong).Show();
                    }
                    return;
                }
                return;
            }, TaskScheduler.FromCurrentSynchronizationContext());
            snakbar.Dismiss();
        }


        /// <summary>
        /// Animations default to grow and shrink for both entering and leaving, and the same pair
        /// is used for pop animations. The title is a string resource id.
        /// </summary>
        public void LoadFragment(AndroidX.Fragment.App.Fragment fragment, int Title, string Tag, int enter = Resource.Animation.Anim_grow_fade_in_center, int exit = Resource.Animation.Anim_shrink_fade_out_center)
        {
            mDrawerLayout.CloseDrawers();
            // Replace drops the previous fragment. The transaction is not added to the back stack,
            // so the way back is the Home handling in OnOptionsItemSelected.
            SupportFragmentManager.BeginTransaction().SetCustomAnimations(enter, exit, enter, exit).Replace(Resource.Id.fragment_container, fragment, Tag).Commit();
            SupportActionBar.SetTitle(Title);
            // Recorded after the commit so that OnOptionsItemSelected can find the parent screen.
            mCurrentFragment = fragment;
        }

        /// <summary>
        /// Forwarding to Xamarin.Essentials lets its pending permission requests, such as those
        /// made by Geolocation, complete.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            switch (requestCode)
            {
                case 2001:
                    break;

                case 2002:
                    break;
            }

        }

        /// <summary>
        /// Position 2 opens Settings. Any other position opens an empty fragment tagged "Unknown"
        /// with title 0.
        /// </summary>
        public void ListItemClicked(int position)
        {
            AndroidX.Fragment.App.Fragment fragment = null;
            int fTitle = 0;
            string fragTag = "";

            switch (position)
            {
                case 2:
                    fragment = new AlsaTix.Fragments.Preferences.Settings();
                    fragTag = "Settings";
                    fTitle = Resource.String.menu_settings;
                    break;

                default:
                    fragment = new AndroidX.Fragment.App.Fragment();
                    fragTag = "Unknown";
                    break;
            }
            mDrawerLayout.CloseDrawers();
            SupportFragmentManager.BeginTransaction().SetCustomAnimations(Resource.Animation.Anim_grow_fade_in_center, Resource.Animation.Anim_shrink_fade_out_center, Resource.Animation.Anim_fade_in, Resource.Animation.Anim_slide_out).Replace(Resource.Id.fragment_container, fragment, fragTag).Commit();
            SupportActionBar.SetTitle(fTitle);
            mCurrentFragment = fragment;
        }
        #region Location Methods

        /// <summary>
        /// If the system says a rationale should be shown, the request waits until the snackbar's
        /// OK action is tapped. Otherwise all three permissions are requested at once.
        /// </summary>
        private void RequestLocationPermission()
        {
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.AccessFineLocation))
            {
                // Provide an additional rationale to the user if the permission was not granted
                // and the user would benefit from additional context for the use of the permission.
                // For example if the user has previously denied the permission.
                Snackbar.Make(FindViewById(Android.Resource.Id.Content), Resource.String.permission_location_rationale, Snackbar.LengthIndefinite)
                        .SetAction(Resource.String.ok, new Action<View>(delegate (View obj)
                        {
                            ActivityCompat.RequestPermissions(this, Root.REQUIRED_PERMISSIONS, RC_REQUEST_LOCATION_PERMISSION);
                        })).Show();
            }
            else
            {
                ActivityCompat.RequestPermissions(this, Root.REQUIRED_PERMISSIONS, RC_REQUEST_LOCATION_PERMISSION);
            }
        }

        /// <summary>
        /// Starts periodic position sends. The first Elapsed event fires one interval after this
        /// call. The handler is removed before it is added, so a second enable adds no second one.
        /// </summary>
        public void EnableTracking()
        {
            Timer.Enabled = true;
            Timer.Elapsed -= Timer_Elapsed;
            Timer.Elapsed += Timer_Elapsed;
        }
        /// <summary>
        /// Created on first access and reused after that. The interval is read from Settings only
        /// at creation, so a changed setting takes effect only after DisableTracking discards the
        /// timer.
        /// </summary>
        private System.Timers.Timer Timer
        {
            get
            {
                if (object.Equals(_Timer, null))
                {
                    // Example: a setting of 30 gives 30 * 1000 = 30000 ms. System.Timers.Timer
                    // rejects an interval of zero or less with an ArgumentException.
                    _Timer = new System.Timers.Timer()
                    {
                        Enabled = false,
                        Interval = AlsaTix.Library.Settings.SendLocationInterval * 1000,
                    };
                }
                return _Timer;
            }
        }
        /// <summary>
        /// Disposing the timer and clearing the field means the next access to Timer builds a fresh
        /// one with the current interval setting.
        /// </summary>
        public void DisableTracking()
        {
            this.Timer.Enabled = false;
            this.Timer.Elapsed -= Timer_Elapsed;
            _Timer.Dispose();
            _Timer = null;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread. The handler is async void,
        /// so every exception is caught and logged here and none escapes.
        /// </summary>
        private async void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Ticks without internet access are skipped; nothing is queued for later.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    // The accuracy setting is cast directly to GeolocationAccuracy, and each
                    // lookup may take up to 10 seconds. This local ll shadows the field of the
                    // same name.
                    var ll = await Geolocation.GetLocationAsync(new GeolocationRequest((GeolocationAccuracy)AlsaTix.Library.Settings.Accuracy, TimeSpan.FromSeconds(10)));
                    if (!object.Equals(ll, null))
                    {
                        // Latitude and longitude use "n6": six decimals with the current culture's
                        // separators. Speed and Course are nullable, so a missing value is sent as
                        // an empty string. The call starts the request and does not wait for it.
                        AlsaTix.Library.Helper.Deliveries.MyLocationAsync(AlsaTix.Library.Settings.Truck, ll.Latitude.ToString("n6"), ll.Longitude.ToString("n6"), ll.Speed.ToString(), ll.Course.ToString(), ll.Timestamp.ToString("MM/dd/yyyy HH:mm:ss"), AlsaTix.Library.Helper.DID, new object());
                    }
                }
                catch (FeatureNotSupportedException fnsEx)
                {
                    // Handle not supported on device exception
                    Android.Util.Log.WriteLine(Android.Util.LogPriority.Warn, null, fnsEx.Message);
                }
                catch (FeatureNotEnabledException fneEx)
                {
                    // Handle not enabled on device exception
                    Android.Util.Log.WriteLine(Android.Util.LogPriority.Warn, null, fneEx.Message);
                }
                catch (PermissionException pEx)
                {
                    // Handle permission exception
                    Android.Util.Log.WriteLine(Android.Util.LogPriority.Warn, null, pEx.Message);
                }
                catch (Exception ex)
                {
                    // Unable to get location
                    Android.Util.Log.WriteLine(Android.Util.LogPriority.Warn, null, ex.Message);
                }

            }
        }
        #endregion

        /// <summary>
        /// A null location returns an empty string. The Geocoder is asked for up to 10 addresses,
        /// and only the first is used. Every error comes back as message text in place of an
        /// address, so the result alone does not tell an address from an error.
        /// </summary>
        public async Task<string> GetUserLocationAsync(Android.Locations.Location location)
        {
            var userAddress = new StringBuilder();
            try
            {
                if (location is null)
                {
                    return string.Empty;
                }
                var geocoder = new Geocoder(Android.App.Application.Context.ApplicationContext);
                // No results, or a null list, leaves the builder empty, so the method returns an
                // empty string.
                var addresses = await geocoder.GetFromLocationAsync(location.Latitude, location.Longitude, 10);

                var deviceAddress = addresses?.FirstOrDefault();
                if (deviceAddress is object)
                {
                    // Each address line is followed by a comma and a newline. Example: the lines
                    // "A" and "B" give "A," and "B," on separate lines. A MaxAddressLineIndex of
                    // -1 adds nothing.
                    for (var i = 0; i <= deviceAddress.MaxAddressLineIndex; i++)
                    {
                        userAddress.Append(deviceAddress.GetAddressLine(i))
                            .AppendLine(",");
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                // if user disabled location from phone settings
                return "Location is disabled in user Phone Settings";
            }
            catch (Exception ex)
            {
                // Any other failure, for example from the geocoder service, returns the
                // exception's message.
                return ex.Message;
            }
            return userAddress.ToString();
        }



    }
}
