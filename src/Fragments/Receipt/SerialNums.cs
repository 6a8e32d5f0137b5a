/*
 * Lists all items of the receipt activity's current order in a grid and manages their numeric
 * codes. Tapping an item, or scanning a code held by an item, opens the Carpet activity through
 * StartActivityForResult, and an OK result reloads the adapter. A long press attaches a free code
 * to an item without one, or detaches an item's code; settings decide whether each is allowed. An
 * options entry asks the activity to print. The host must be Activities.Receipt: the shared size
 * buttons are hidden here, and the scan button is wired in OnCreateView and unwired in OnDestroy.
 */
using System;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Java.IO;
using AlsaTix.Library.Adapters.Receipts;
using Clans.Fab;
using Google.Android.Material.Snackbar;
using AlsaTix.Library;
using AlsaTix.Data.Tables;
using System.Collections.Generic;
using Xamarin.Essentials;

using Activity = Android.App.Activity;
using EventArgs = System.EventArgs;
using Object = Java.Lang.Object;
using Uri = Android.Net.Uri;
using Encoding = System.Text.Encoding;
using Environment = Android.OS.Environment;
using Fragment = AndroidX.Fragment.App.Fragment;
using Android.Util;
using AlertDialog = Android.App.AlertDialog;


namespace AlsaTix.Fragments.Receipt
{
	public class SerialNums : Fragment
	{
		RecyclerView recyclerView;
		public RecyclerViewAdapter adapter;
		RecyclerView.LayoutManager lm;
		const int RC_CHANGE_CARPET = 101;

		/// <summary>
		/// Reads the activity's order on every access. The adapter is built from this order in
		/// OnCreateView.
		/// </summary>
		Appointment Appointment => ((Activities.Receipt)Activity).App;
		
		/// <summary>
		/// The adapter's own list, so changes made through Items change what the grid shows.
		/// </summary>
		List<Incoming> Items => adapter.dataset;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			
			//check and replace appropriate text
			TextView heading = Activity.FindViewById<TextView>(Resource.Id.toolbarTitle);
			// Equals with null is a null check; without it a layout that has no toolbar title
			// would throw.
			if (!Equals(heading, null))
			{
				heading.Text = this.Context.Resources.GetString(Resource.String.label_carpets);
			}
			
			SetHasOptionsMenu(true);


		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.DreccelerList, container, false);
	

			recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recycler);

			
			var spacingInPixels = 15;

			lm = new GridLayoutManager(Activity, Helper.DeviceInfo.SpanCount);
			recyclerView.AddItemDecoration(new GridSpacingItemDecoration(Helper.DeviceInfo.SpanCount, spacingInPixels, true));

			recyclerView.SetLayoutManager(lm);

			adapter = new RecyclerViewAdapter(Activity, Appointment);
			
			recyclerView.SetAdapter(adapter);
			adapter.ItemClick += Adapter_ItemClick;
			adapter.ItemLongClick += Adapter_ItemLongClick;




			if (Helper.DeviceInfo.InternalScanner)
			{
				ScanMenu.Visibility = ViewStates.Visible;
				ScanMenu.Click += ScanMenu_Click;
			}

			// The size buttons are shared with the activity and may still be visible from an
			// earlier fragment, so they are hidden here.
			SizeMenu.Visibility = ViewStates.Gone;
			OneSize.Visibility = ViewStates.Gone;


			return view;
		}

		FloatingActionButton ScanMenu => ((Activities.Receipt)Activity).ScanMenu;
		FloatingActionMenu SizeMenu => ((Activities.Receipt)Activity).SizeMenu;
		FloatingActionButton OneSize => ((Activities.Receipt)Activity).OneSize;

		private void ScanMenu_Click(object sender, EventArgs e)
		{
			Vibration.Vibrate();
			((Activities.Receipt)Activity).SunmiScanner.scan();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			if (Helper.DeviceInfo.InternalScanner)
			{
				ScanMenu.Click -= ScanMenu_Click;
			}

		}




		/// <summary>
		/// Attaching offers the activity's free numbers minus the codes already used in this list.
		/// For example, FreeNums [5, 6, 7] with an item holding 6 offers "5" and "7", with the
		/// first one preselected. Detaching sets the code back to 0, but only while the second copy
		/// has not been printed. Both paths save the row and redraw the grid.
		/// </summary>
		void Adapter_ItemLongClick(object sender, RecyclerViewClickEventArgs e)
		{

			var main = ((Activities.Receipt)Activity);
			
			var item = Items[e.Position];
			if (item.Carpet == 0 && Library.Settings.AttachCode == true)
			{
				var free = main.FreeNums;
				var fItemNums = Items.Where(u => u.Carpet != 0).Select(u => u.Carpet).ToList();

				var list = free.Except(fItemNums).Select(ii => ii.ToString()).ToList();

				new AlertDialog.Builder(Activity)
					.SetTitle("Αντιστοίχιση Κωδικού")
					.SetPositiveButton("Εντάξει", (a, b) =>
					{
						// The range check covers no selection and an empty list.
						int selected = ((AlertDialog)a).ListView.CheckedItemPosition;
						if (selected < 0 || selected >= list.Count)
						{
							return;
						}
						var v = list[selected];
						Items[e.Position].Carpet = Convert.ToInt64(v);
						Helper.dbHelper.db.Update(Items[e.Position]);
						adapter.NotifyDataSetChanged();
					})
					.SetNegativeButton("Ακυρο", (a, b) => { })
					.SetSingleChoiceItems(list.ToArray(), 0, (a, b) => { })
					.Show();
			}
			else if (item.Carpet != 0 && Library.Settings.DettachCode == true)
			{
				if (!main.App.SecondCopyPrinted)
				{
					item.Carpet = 0;
					Helper.dbHelper.db.Update(item);
					adapter.NotifyDataSetChanged();
				}
			}
		}

		/// <summary>
		/// A code the scanner read: the item of the order that holds it opens.
		/// </summary>
		public void Scanned(long code)
		{
			// Finds the first item whose code equals the scanned value. If none matches, an error
			// is shown and nothing opens.
			int position = Items.FindIndex(i => i.Carpet == code);
			if (position < 0)
			{
				Helper.ErrorMessage("Αναζήτηση είδους", $"Δεν βρέθηκε είδος με κωδικό {code}", true);
				return;
			}
			// Reuses the tap handler with a made-up event at the found position.
			Adapter_ItemClick(this, new RecyclerViewClickEventArgs { Position = position });
		}

		public void Adapter_ItemClick(object sender, RecyclerViewClickEventArgs e)
		{
			var item = adapter.dataset[e.Position];

			var intent = new Intent(Activity, typeof(Activities.Carpet));
			intent.PutExtra(nameof(item.OID), item.OID.ToString());
			// The request code lets OnActivityResult pick out this result from others.
			StartActivityForResult(intent, RC_CHANGE_CARPET);
		}

		public override void OnActivityResult(int requestCode, int resultCode, Intent data)
		{
			if (requestCode == RC_CHANGE_CARPET)
			{
				if (resultCode == (int)Android.App.Result.Ok)
				{

					adapter.Refresh();
				}
			}

		}

		private Bitmap NGetBitmap(Uri uriImage)
		{
			return MediaStore.Images.Media.GetBitmap(Activity.ContentResolver, uriImage);
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			// The id 9700 is the one OnOptionsItemSelected checks.
			menu.Add(0, 9700, 0, Resource.String.label_print_barcodes).SetShowAsAction(ShowAsAction.Never);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == 9700)
			{
				// Shows an indefinite wait message on the UI thread, then asks the activity to
				// print with true.
				Activity.RunOnUiThread(() =>
				{
					Helper.ShowMessage("Εκτύπωση δελτίου", "Παρακαλώ περιμένετε ....", Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);

					var main = (Activities.Receipt)Activity;
					main.PrintDocument(true);
				});

				return true;
			}


			return true;
		}
	}
}
