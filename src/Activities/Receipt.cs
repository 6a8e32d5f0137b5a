using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Clans.Fab;
using AlsaTix.Data.Tables;
using AlsaTix.Fragments.Receipt;
using AlsaTix.Library;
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

            if (Helper.DeviceInfo.InternalScanner)
            {
                SunmiScanner = new Library.Scanning.Sunmi(this);
            }

            LoadFragment(new SumsPerType(), Resource.String.ic_receipt, "SumsPerType");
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
        /// Prints this receipt on the built-in printer.
        /// </summary>
        public void PrintDocument(bool detailed)
        {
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
