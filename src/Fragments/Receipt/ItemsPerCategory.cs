/*
 * Shows, in a grid, the items of one category that belong to the receipt activity's current order,
 * and adds new items to that order. New items come from three places: a size button built from the
 * category's comma-separated size ids, the single one-size button when sizes are off, or a code
 * passed to Scanned. Each add writes an Incoming row, reloads the adapter and asks the activity to
 * recompute its sums. Tapping an item opens the Carpet activity through a result launcher, and an
 * OK result refreshes whichever ItemsPerCategory the activity is showing. The floating buttons
 * belong to the host, which must be Activities.Receipt, so they are wired in OnCreateView and
 * unwired in OnDestroy.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Activity.Result;
using AndroidX.Activity.Result.Contract;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Clans.Fab;
using AlsaTix.Data.Tables;
using AlsaTix.Library;
using AlsaTix.Library.Adapters.Receipts;
using Xamarin.Essentials;
using Activity = Android.App.Activity;
using AlertDialog = Android.App.AlertDialog;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace AlsaTix.Fragments.Receipt
{
	public class ItemsPerCategory : Fragment
	{


		/// <summary>
		/// Set by the constructor, or looked up in OnCreate after the system recreates the
		/// fragment. The view setup and every add handler read its OID, DESCRIPTION and Sizes.
		/// </summary>
		public Categorie category;

		RecyclerView grid;
		RecyclerView.LayoutManager lm;

		SwipeRefreshLayout refresher;
		public ItemsPerCategoryAdapter adapter;
        private ActivityResultCallback _activityResultCallback;
        private ActivityResultLauncher _activityResultLauncher;



        const int RC_CHANGE_CARPET = 101;


     
		public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
		{
			base.OnCreateContextMenu(menu, v, menuInfo);
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			base.OnCreateOptionsMenu(menu, inflater);
		}

		/// <summary>
		/// The category's OID is kept in Arguments too, where OnCreate finds the category when the
		/// system recreates the fragment through the parameterless constructor.
		/// </summary>
		public ItemsPerCategory(Categorie category)
		{
			this.category = category;
			Arguments = new Bundle();
			Arguments.PutString(nameof(category), category.OID.ToString());



		}

		public ItemsPerCategory()
		{
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// A null category means the parameterless constructor was used, so the Guid saved in
			// Arguments is parsed and the row is read from the database. Guid.Parse throws if that
			// string is missing or not a Guid.
			category = category ?? Helper.dbHelper.db.Find<Categorie>(Guid.Parse(Arguments.GetString(nameof(category))));
            // The callback keeps the activity it is given here. The launcher is registered in
            // OnCreate because AndroidX allows registration only before the fragment is started.
            _activityResultCallback = new ActivityResultCallback((Activities.Receipt)Activity);
            _activityResultLauncher = RegisterForActivityResult(new ActivityResultContracts.StartActivityForResult(), _activityResultCallback);


            HasOptionsMenu = true;
        }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.CatalogHorizontalListPerCategory, container, false);

			var main = (Activities.Receipt)Activity;

			// The toolbar belongs to the activity, so its title is set again each time this view
			// is created.
			Activity.FindViewById<TextView>(Resource.Id.toolbarTitle).Text = category.DESCRIPTION;

			grid = view.FindViewById<RecyclerView>(Resource.Id.gridViewItems);

			var spacingInPixels = 15;

            // The column count is also passed to the spacing decoration, so the gaps follow the
            // same columns as the layout manager.
            lm = new GridLayoutManager(Activity, Helper.DeviceInfo.SpanCount);
			grid.AddItemDecoration(new GridSpacingItemDecoration(Helper.DeviceInfo.SpanCount, spacingInPixels, true));

			grid.SetLayoutManager(lm);

            adapter = new ItemsPerCategoryAdapter(main.App, category);

			grid.SetAdapter(adapter);
			adapter.ItemClick += Adapter_ItemClick;
			adapter.ItemLongClick += Adapter_ItemLongClick;

			refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.simpleItemsSwipeRefreshLyout);
			refresher.SetColorSchemeResources(Resource.Color.loader_color, Resource.Color.loader_color1, Resource.Color.loader_color2, Resource.Color.loader_color3);
			refresher.SetDistanceToTriggerSync(100);
			refresher.Refreshing = false;
			refresher.Refresh += HandleRefresh;

			var modelDevice = DeviceInfo.Model;

			// The scan button is shown and wired only on devices with an internal scanner.
			// OnDestroy unwires it under the same test.
			if (Helper.DeviceInfo.InternalScanner)
			{
				ScanMenu.Visibility = ViewStates.Visible;
				ScanMenu.Click += ScanMenu_Click;
			}

			



			// Exactly one of the size menu and the one-size button is visible. Only the branch
			// that is taken attaches its handlers.
			if (Settings.HasSizes)
			{
				OneSize.Visibility = ViewStates.Gone;
				SizeMenu.Visibility = ViewStates.Visible;
				InitSizeMenu();
			}
			else
			{
				OneSize.Visibility = ViewStates.Visible;
				SizeMenu.Visibility = ViewStates.Gone;
				OneSize.Click += OneSize_Click;
			}



			return view;
		}

		/// <summary>
		/// Adds one menu button for each database size whose OID appears in category.Sizes. Each
		/// button is labelled with the size description and tagged with the OID string, which
		/// OnSizeButton_Click parses back into a Guid. Buttons follow the order of dbHelper.Sizes,
		/// not the order of the ids in the list.
		/// </summary>
		private void InitSizeMenu()
		{
			var sizes = Helper.dbHelper.Sizes;
			foreach (Data.Tables.Size s in sizes)
			{
				// Entries are trimmed, so "a, b" gives "a" and "b". Matching compares text with
				// Guid.ToString(), so stored ids must use the same lower-case hyphenated form.
				var sizeIds = category.Sizes.Split(',').Select(p => p.Trim()).ToList();
				var hasSize = sizeIds.IndexOf(s.OID.ToString());


				if (hasSize >= 0)
				{
					String sizeDescr = s.DESCRIPTION;

					FloatingActionButton fab1 = new FloatingActionButton(Activity);
					fab1.ButtonSize = 1;
					fab1.LabelText = sizeDescr;
					fab1.SetImageResource(Resource.Drawable.ic_transfer);
					
					SizeMenu.AddMenuButton(fab1);

					fab1.Tag = s.OID.ToString();
							
					fab1.Click += OnSizeButton_Click;

				}
			}
		}

        public override void OnDestroy()
		{
			base.OnDestroy();
			// The scanner handler is removed only under the same condition that added it. Size
			// buttons are cleared and the one-size handler dropped because these buttons belong
			// to the activity and outlive this fragment.
			if (Helper.DeviceInfo.InternalScanner)
			{
				ScanMenu.Click -= ScanMenu_Click;
			}
			SizeMenu.RemoveAllMenuButtons();
			OneSize.Click -= OneSize_Click;
		}

		/// <summary>
		/// These look up the host activity on every access, so they always return the buttons of
		/// the current activity.
		/// </summary>
		FloatingActionButton ScanMenu => ((Activities.Receipt)Activity).ScanMenu;
		FloatingActionMenu SizeMenu => ((Activities.Receipt)Activity).SizeMenu;
		FloatingActionButton OneSize => ((Activities.Receipt)Activity).OneSize;

		private void ScanMenu_Click(object sender, EventArgs e)
		{
			Vibration.Vibrate();
			((Activities.Receipt)Activity).SunmiScanner.scan();
		}

		/// <summary>
		/// A code the scanner read: a new item of this category with it.
		/// </summary>
		public void Scanned(long code)
		{
			// The activity's boolean result decides the reload; when it is false the grid stays as
			// it was.
			if (((Activities.Receipt)Activity).AddScanned(category.OID, code))
			{
				adapter.Refresh();
			}
		}

		void HandleRefresh(object sender, EventArgs e)
		{
			// The spinner is cleared right after the reload, and the activity's totals are
			// recomputed after it.
			adapter.Refresh();
			refresher.Refreshing = false;

			((Activities.Receipt)Activity).RefreshSums();
		}


		void Adapter_ItemLongClick(object sender, ItemsPerCategoryAdapterClickEventArgs e)
		{
			var printed = ((Activities.Receipt)Activity).App.Printed;
		}
		void Adapter_ItemClick(object sender, ItemsPerCategoryAdapterClickEventArgs e)
		{
			// The item is taken by position from the adapter's Data. Its OID goes under the key
			// "OID", the same key the result callback reads.
			var item = adapter.Data[e.Position];

			var intent = new Intent(Activity, typeof(Activities.Carpet));
			intent.PutExtra(nameof(item.OID), item.OID.ToString());
            
				_activityResultLauncher.Launch(intent);
			
		}

        /// <summary>
        /// Derives from Java.Lang.Object so the Java result API can hold it as a callback.
        /// </summary>
        private class ActivityResultCallback : Java.Lang.Object, IActivityResultCallback
        {
            private Activities.Receipt _parent;

            public ActivityResultCallback(Activities.Receipt mainActivity)
            {
                _parent = mainActivity;
            }

            public void OnActivityResult(Java.Lang.Object result)
            {
                ActivityResult activityResult = (ActivityResult)result;
                if (activityResult.ResultCode == (int)Android.App.Result.Ok)
                {

                    var oid = activityResult.Data.Extras.GetString(nameof(Incoming.OID));
                    
                    // The type must match exactly. The refresh goes to the fragment the activity
                    // shows when the result arrives, which need not be the one that launched the
                    // Carpet activity.
                    if (_parent.mCurrentFragment.GetType() == typeof(ItemsPerCategory))
                    {
                        var f = (ItemsPerCategory)_parent.mCurrentFragment;

                        f.adapter.Refresh();
                        _parent.RefreshSums();
                    }
                }
                
            }
        }

        /// <summary>
        /// Adds an item with no size, service or colour, given as empty Guids, with Keeping -1. The
        /// code is 0 unless AutoCodes is on; then it is the first free number, so FreeNums [57, 58]
        /// gives 57.
        /// </summary>
        void OneSize_Click(object sender, EventArgs e)
		{
			
			var main = ((Activities.Receipt)Activity);
			var button = (FloatingActionButton)sender;

			long carpet = 0;
			if (Settings.AutoCodes)
			{ 
				carpet = ((Activities.Receipt)Activity).FreeNums[0];
			}

			var item = new Incoming()
			{
				Appointment = main.OrderID,
				Carpet = carpet,
				Category = category.OID,
				Service = Guid.Empty,
				Size = Guid.Empty,
				Color =  Guid.Empty,
				Keeping = -1
			};

			Helper.dbHelper.db.Insert(item);

			adapter.Refresh();
			
			((Activities.Receipt)Activity).RefreshSums();

		}

		/// <summary>
		/// Works like OneSize_Click, except that the size comes from the Tag InitSizeMenu put on
		/// the pressed button.
		/// </summary>
		private void OnSizeButton_Click(object sender, EventArgs e)
		{
			var main = ((Activities.Receipt)Activity);
			var button = (FloatingActionButton)sender;
			
			long carpet = 0;
			if (Settings.AutoCodes)
			{ 
				carpet = ((Activities.Receipt)Activity).FreeNums[0];
			}

			var item = new Incoming()
			{
				Appointment = main.OrderID,
				Carpet = carpet,
				Category = category.OID,
				Service =Guid.Empty,
				Size = Guid.Parse(Convert.ToString(button.Tag)),
				Color =  Guid.Empty,
				Keeping = -1
			};

			Helper.dbHelper.db.Insert(item);
			
			adapter.Refresh();
				
			((Activities.Receipt)Activity).RefreshSums();

		}
	}
}
