using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Clans.Fab;
using AlsaTix.Data.Tables;
using AlsaTix.Fragments.Receipt;
using AlsaTix.Library;
using AlsaTix.Library.BroadcastReceivers;
using Fragment = AndroidX.Fragment.App.Fragment;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace AlsaTix.Activities
{
    /// <summary>
    /// The pick-up receipt of one appointment, opened with the appointment's OID in the "OID"
    /// extra. It shows SumsPerType first; a type opens SumsPerCategory, a category ItemsPerCategory.
    /// Back and Up return one level, and leave the screen from SumsPerType.
    /// </summary>
    [Activity(Label = "Παραλαβή", Theme = "@style/UltraClean", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Receipt : AppCompatActivity
    {
        public const string EXTRA_OID = "OID";

        #region Fields
        public AlsaTix.Data.Tables.Appointment App;
        public Fragment mCurrentFragment;
        /// <summary>
        /// The type chosen in SumsPerType; SumsPerCategory lists its categories.
        /// </summary>
        public SumsPerType.GroupSum CurrentGroup;
        public FloatingActionButton ScanMenu;
        public FloatingActionMenu SizeMenu;
        public FloatingActionButton OneSize;
        /// <summary>
        /// Bound only on devices with an internal scanner, the only ones that show a scan button.
        /// </summary>
        public Library.Scanning.Sunmi SunmiScanner;
        /// <summary>
        /// Gets the codes the scanner reads while this screen is in front.
        /// </summary>
        SunmiReceiver receiver;
        TextView toolbarTitle;
        #endregion

        /// <summary>
        /// The order the items are received for: the appointment itself.
        /// </summary>
        public Guid OrderID
        {
            get { return App.OID; }
        }

        /// <summary>
        /// Codes still free: every number of each roll, rolls in ascending Starts order, less the
        /// codes any item already holds. Read again on each access, so a code just given is gone.
        /// </summary>
        public IList<long> FreeNums
        {
            get
            {
                var used = new HashSet<long>(Helper.dbHelper.db.Table<Incoming>().Select(i => i.Carpet));
                var free = new List<long>();
                foreach (var roll in Helper.dbHelper.db.Table<Roll>().ToList().OrderBy(r => r.Starts))
                {
                    for (long n = roll.Starts; n <= roll.Ends; n++)
                    {
                        if (!used.Contains(n))
                        {
                            free.Add(n);
                        }
                    }
                }
                return free;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.receipt);
            SetSupportActionBar(FindViewById<Toolbar>(Resource.Id.toolbar));
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            App = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Appointment>(Guid.Parse(Intent.GetStringExtra(EXTRA_OID)));

            toolbarTitle = FindViewById<TextView>(Resource.Id.toolbarTitle);
            ScanMenu = FindViewById<FloatingActionButton>(Resource.Id.ScanMenu);
            SizeMenu = FindViewById<FloatingActionMenu>(Resource.Id.SizeMenu);
            OneSize = FindViewById<FloatingActionButton>(Resource.Id.OneSize);

            // Binds the printer now, so that it is ready by the first print.
            Library.Printing.Sunmi.getInstance();
            if (Helper.DeviceInfo.InternalScanner)
            {
                SunmiScanner = new Library.Scanning.Sunmi(this);
                receiver = new SunmiReceiver();
                receiver.ScanReceived += Receiver_ScanReceived;
            }

            LoadFragment(new SumsPerType(), Resource.String.ic_receipt, "SumsPerType");
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (receiver != null)
            {
                RegisterReceiver(receiver, new IntentFilter(SunmiReceiver.ACTION_DATA_CODE_RECEIVED));
            }
        }

        protected override void OnPause()
        {
            if (receiver != null)
            {
                UnregisterReceiver(receiver);
            }
            base.OnPause();
        }

        /// <summary>
        /// A code read by the scanner goes to the screen shown: a category's screen adds an item
        /// with it, SerialNums opens the item that holds it.
        /// </summary>
        void Receiver_ScanReceived(object sender, ScanResultsEventArgs e)
        {
            if (!long.TryParse(e.res.Text, out long code))
            {
                return;
            }
            if (mCurrentFragment is ItemsPerCategory items)
            {
                items.Scanned(code);
            }
            else if (mCurrentFragment is SumsPerCategory categories)
            {
                categories.Scanned(code);
            }
            else if (mCurrentFragment is SerialNums nums)
            {
                nums.Scanned(code);
            }
        }

        /// <summary>
        /// Adds an item of the category with a scanned code, unless an item already holds that code.
        /// </summary>
        public bool AddScanned(Guid category, long code)
        {
            if (Helper.dbHelper.db.Table<Incoming>().Where(i => i.Carpet == code).Count() > 0)
            {
                Helper.ErrorMessage("Αναζήτηση είδους", $"Ο κωδικός υπάρχει ήδη ! {code}", true);
                return false;
            }
            Helper.dbHelper.db.Insert(new Incoming { Appointment = OrderID, Carpet = code, Category = category, Service = Guid.Empty, Size = Guid.Empty, Color = Guid.Empty, Keeping = -1 });
            RefreshSums();
            return true;
        }

        protected override void OnDestroy()
        {
            SunmiScanner?.Dispose();
            base.OnDestroy();
        }

        /// <summary>
        /// Shows the fragment in content_frame with its title. The buttons are hidden first; each
        /// fragment shows the ones it uses.
        /// </summary>
        public void LoadFragment(Fragment fragment, int Title, string Tag)
        {
            ScanMenu.Visibility = ViewStates.Gone;
            SizeMenu.Visibility = ViewStates.Gone;
            OneSize.Visibility = ViewStates.Gone;
            SupportFragmentManager.BeginTransaction().SetCustomAnimations(Resource.Animation.WayIn, Resource.Animation.WayOut, Resource.Animation.WayIn, Resource.Animation.WayOut).Replace(Resource.Id.content_frame, fragment, Tag).Commit();
            toolbarTitle.Text = GetString(Title);
            mCurrentFragment = fragment;
        }

        /// <summary>
        /// Redraws the totals when a totals screen is the one shown.
        /// </summary>
        public void RefreshSums()
        {
            if (mCurrentFragment is SumsPerType types)
            {
                types.Refresh();
            }
            else if (mCurrentFragment is SumsPerCategory categories)
            {
                categories.Refresh();
            }
        }

        /// <summary>
        /// Prints this receipt on the built-in printer. An unnumbered receipt takes the number after
        /// the last one (LastDocuNum) when AutoNumbering is on; each print is kept in PrintLog and
        /// marks the appointment printed.
        /// </summary>
        public void PrintDocument(bool detailed)
        {
            if (App.Number == 0 && Settings.AutoNumbering)
            {
                Settings.LastDocuNum = Settings.LastDocuNum + 1;
                Settings.LastDay = DateTime.Today;
                App.Number = (int)Settings.LastDocuNum;
            }
            App.Printed = true;
            App.PrintDate = DateTime.Now;
            Helper.dbHelper.db.Update(App);
            var codes = Helper.dbHelper.db.Table<Incoming>().Where(i => i.Appointment == App.OID).ToList().Select(i => i.Carpet.ToString());
            Helper.dbHelper.db.Insert(new PrintLog { AID = App.OID, DID = App.Receipt, CID = App.Customer, Day = DateTime.Today, Time = App.PrintDate, Truck = App.Truck, Type = App.Type, Serie = App.Serie, Num = App.Number, Carpets = string.Join(",", codes), UDATE = DateTime.Now });
            Library.Printing.Sunmi.getInstance().PrintDocument(OrderID, detailed);
        }

        public override void OnBackPressed()
        {
            if (mCurrentFragment is ItemsPerCategory)
            {
                LoadFragment(new SumsPerCategory(), Resource.String.CATEGORIES, "SumsPerCategory");
            }
            else if (mCurrentFragment is SumsPerCategory || mCurrentFragment is SerialNums)
            {
                LoadFragment(new SumsPerType(), Resource.String.ic_receipt, "SumsPerType");
            }
            else
            {
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Adds the items' check (9999), which SumsPerType handles, while SumsPerType is shown.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (mCurrentFragment is SumsPerType)
            {
                menu.Add(0, 9999, 0, Resource.String.label_carpets).SetShowAsAction(ShowAsAction.Never);
            }
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                OnBackPressed();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
