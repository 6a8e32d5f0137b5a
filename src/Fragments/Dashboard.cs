/*
 * Shows today's delivery summary and a map of today's stops. The counts come straight from the
 * local database through RefreshTotals and four string properties on each resume. The MapView is
 * set up in OnCreateView, gets the fragment's lifecycle events forwarded, and calls OnMapReady
 * once the map is loaded. InitPins then draws a marker per customer and a polyline in appointment
 * sort order, and ZoomMapAsync moves the camera. InitPins returns early while mMap is null, so the
 * pins come from whichever of OnResume or OnMapReady runs after the map is available.
 */
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Fragment.App;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using AlsaTix.Activities;
using AlsaTix.Library;
using Xamarin.Essentials;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace AlsaTix.Fragments
{

	public class Dashboard : AndroidX.Fragment.App.Fragment, IOnMapReadyCallback
	{

		TextView
			Total,
			Complete,
			Pending,
			Receipts,
			Deliveries;

		MapView
			mapView;

		/// <summary>
		/// Set only in OnMapReady. It stays null until the map has loaded, and InitPins checks for
		/// that before drawing.
		/// </summary>
		public GoogleMap mMap;

		public override void OnCreate(Bundle savedInstanceState)
		{
			// The casts require the host activity to be Root. Here the toolbar is shown and the
			// drawer unlocked, undoing the locked state that the login screen sets.
			base.OnCreate(savedInstanceState);
			((Root)Activity).mToolbar.Visibility = ViewStates.Visible;
			((Root)Activity).mDrawerLayout.SetDrawerLockMode(AndroidX.DrawerLayout.Widget.DrawerLayout.LockModeUnlocked);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.fragment_dashboard, container, false);

			Total = view.FindViewById<TextView>(Resource.Id.totalCalls);
			Complete = view.FindViewById<TextView>(Resource.Id.completeCalls);
			Pending = view.FindViewById<TextView>(Resource.Id.pendingCalls);
			Receipts = view.FindViewById<TextView>(Resource.Id.Receipts);
			Deliveries = view.FindViewById<TextView>(Resource.Id.Deliveries);

			mapView = view.FindViewById<MapView>(Resource.Id.view_map);

			Total.Click += Total_Click;

			Initializemap(view);

			return view;
		}

		private bool IsGooglePlayServicesInstalled()
		{
			// Returns true only for ConnectionResult.Success. A user-resolvable error is logged
			// with its error text, and any other code returns false without logging.
			int queryResult = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Activity);
			if (queryResult == ConnectionResult.Success)
			{
				Log.Info("MainActivity", "Google Play Services is installed on this device.");
				return true;
			}

			if (GoogleApiAvailability.Instance.IsUserResolvableError(queryResult))
			{
				string errorString = GoogleApiAvailability.Instance.GetErrorString(queryResult);
				Log.Error("MainActivity", "There is a problem with Google Play Services on this device: {0} - {1}",
						  queryResult, errorString);
			}

			return false;
		}

		/// <summary>
		/// Tapping the total count replaces the main frame with the Apps fragment, tagged "Route",
		/// using fade animations.
		/// </summary>
		private void Total_Click(object sender, EventArgs e)
		{
			((Root)Activity).LoadFragment(new Apps(), Resource.Id.layFrame, "Route", Resource.Animation.Animation_Fade_In, Resource.Animation.Animation_Fade_Out);
		}

		public override void OnResume()
		{
			base.OnResume();
			// MapView does not follow the fragment lifecycle on its own, so this override and the
			// pause, destroy-view and low-memory overrides forward each event. The null check
			// covers a layout without the map view.
			mapView?.OnResume();
			RefreshTotals();

			// When Play Services are missing, a message is shown with indefinite Snackbar length
			// and an OK button, but InitPins still runs afterwards.
			if (!IsGooglePlayServicesInstalled())
			{
				Helper.ShowMessage("Χάρτες", "Τα Google Play Services δεν είναι εγκατεστημένα στην συσκευή", Google.Android.Material.Snackbar.Snackbar.LengthIndefinite, Library.MessageBoxButtons.OK);
			}

			InitPins();
		}

		public override void OnPause()
		{
			base.OnPause();
			mapView?.OnPause();
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
			mapView?.OnDestroy();
		}

		public override void OnLowMemory()
		{
			base.OnLowMemory();
			mapView?.OnLowMemory();
		}

		private void InitPins()
		{
			if (mMap == null)
				return;

			PolylineOptions polylineOptions = new PolylineOptions();
			// ARGB colour int with alpha 0x66 over pure red, so the route line is partly
			// transparent.
			polylineOptions.InvokeColor(0x66FF0000);

			// Today's appointments in Sort order. The polyline joins them in that order and skips
			// any whose customer row is not found.
			foreach(Data.Tables.Appointment a in Helper.dbHelper.db.Table<Data.Tables.Appointment>().Where(o => o.DoDate == DateTime.Today).OrderBy(o => o.Sort).ToList())
			{
				var u = Helper.dbHelper.db.Find<Data.Tables.Customer>(a.Customer);
				if (u != null)
				{
					using MarkerOptions markerOptions = new MarkerOptions();
					LatLng latLng = new LatLng(Convert.ToDouble(u.Lat?.Replace(",", "."), CultureInfo.InvariantCulture), Convert.ToDouble(u.Lon?.Replace(",", "."), CultureInfo.InvariantCulture));
					markerOptions.SetPosition(latLng);
					markerOptions.SetTitle(u.LastName);

					mMap.AddMarker(markerOptions);

					polylineOptions.Add(latLng);
				}
			}

			mMap.AddPolyline(polylineOptions);
			ZoomMapAsync();
		}

		public void Initializemap(View view)
		{
			if(mapView != null)
			{
				// OnCreate gets null because no saved map state is kept. GetMapAsync later calls
				// OnMapReady on this fragment.
				mapView.OnCreate(null);
				mapView.GetMapAsync(this);
			}
		}

		private void RefreshTotals()
		{
			// Counts every appointment dated today whatever its truck, while the four properties
			// below count only the truck in Settings.Truck.
			Total.Text = Helper.dbHelper.db.Table<Data.Tables.Appointment>().Where(x => x.DoDate == DateTime.Today).Count().ToString();
			Complete.Text = AppsComplete;
			Pending.Text = AppsPending;
			Receipts.Text = AppsReceipts;
			Deliveries.Text = AppsDeliveries;
		}

		public void OnMapReady(GoogleMap googleMap)
		{
			try
			{
				mMap = googleMap;

				// Without fine location, both location permissions are requested with request code
				// 0 and the my-location layer stays off. The layer is enabled only when the
				// permission was already granted.
				if (Activity.CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) != Android.Content.PM.Permission.Granted)
				{
					ActivityCompat.RequestPermissions(Activity, new String[] { Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation }, 0);
				}
				else
				{
					mMap.MyLocationEnabled = true;
				}
				mMap.BuildingsEnabled = true;
				mMap.UiSettings.CompassEnabled = true;
				mMap.UiSettings.MapToolbarEnabled = true;
				mMap.TrafficEnabled = true;

				// Zoom is limited to levels 6 through 14, and the level 11 used by ZoomMapAsync
				// falls inside that range.
				mMap.SetMinZoomPreference(6);
				mMap.SetMaxZoomPreference(14);

				InitPins();
			}
			catch (Exception ex)
			{
				// Any failure while configuring the map is reported through Helper.ErrorMessage
				// rather than leaving the map callback.
				Helper.ErrorMessage("Χάρτες", ex.Message, false);
			}
		}

		private async Task ZoomMapAsync()
		{
			try
			{
				// Targets the first of today's appointments by Sort. If its customer is not found,
				// the camera goes to 0,0.
				var dbApp = Helper.dbHelper.db.Table<Data.Tables.Appointment>().Where(o => o.DoDate == DateTime.Today).OrderBy(o => o.Sort).FirstOrDefault();
				if(dbApp != null)
				{
					var dbCust = Helper.dbHelper.db.Find<Data.Tables.Customer>(dbApp.Customer);
					LatLng latLng = new LatLng(0,0);
					if(dbCust != null)
					{
						latLng = new LatLng(Convert.ToDouble(dbCust.Lat?.Replace(",", "."), CultureInfo.InvariantCulture), Convert.ToDouble(dbCust.Lon?.Replace(",", "."), CultureInfo.InvariantCulture));
					}

					// In this branch the device location is only written to the console, and the
					// camera still targets the customer.
					var location = await Geolocation.GetLastKnownLocationAsync();
					if(location != null)
					{
						Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
					}

					var cameraPosition = new CameraPosition.Builder().Target(latLng).Zoom(11).Bearing(0).Tilt(30).Build();
					mMap.AnimateCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));
					latLng = null;
				} else
				{

					// With no appointments today, the camera centres on the last known device
					// location. It stays where it is when no location is available.
					var location = await Geolocation.GetLastKnownLocationAsync();
					if (location != null)
					{
						LatLng latLng = new LatLng(location.Latitude, location.Longitude);
						var cameraPosition = new CameraPosition.Builder().Target(latLng).Zoom(11).Bearing(0).Tilt(30).Build();
						mMap.AnimateCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));
					}
				}
			}
			catch
			{
			}
		}

		private void MMap_MyLocationChange(object sender, GoogleMap.MyLocationChangeEventArgs e)
		{
		}

		string AppsComplete
		{
			get
			{
				// Each count property returns "--" by default, "N/A" after logging any exception,
				// and otherwise the count. The whole table is read into memory before filtering,
				// and Truck is compared to Settings.Truck as a string.
				string ret = "--";
				try
				{
					// Printed appointments count as complete and AppsPending counts the unprinted
					// ones, so the two add up to this truck's total for today.
					ret = Helper.dbHelper.db.Table<Data.Tables.Appointment>().ToList().Where(a => a.Truck.ToString() == Settings.Truck && a.DoDate == DateTime.Today && a.Printed).ToList().Count.ToString();
				}
				catch (Exception e)
				{
					Android.Util.Log.Debug("App", e.Message);
					ret = "N/A";
				}
				return ret;
			}
		}

		string AppsPending
		{
			get
			{
				string ret = "--";
				try
				{
					ret = Helper.dbHelper.db.Table<Data.Tables.Appointment>().ToList().Where(a => a.Truck.ToString() == Settings.Truck && a.DoDate == DateTime.Today && !a.Printed).ToList().Count.ToString();
				}
				catch (Exception e)
				{
					Android.Util.Log.Debug("App", e.Message);
					ret = "N/A";
				}

				return ret;
			}
		}

		string AppsReceipts
		{
			get
			{
				string ret = "--";
				try
				{
					// An appointment counts as having a receipt when Receipt differs from a
					// default-constructed Guid, compared by their string forms. AppsDeliveries
					// applies the same test to Delivery.
					ret = Helper.dbHelper.db.Table<Data.Tables.Appointment>().ToList().Where(a => (a.Truck.ToString() == Settings.Truck && a.DoDate == DateTime.Today) && (a.Receipt.ToString() != new Guid().ToString())).ToList().Count.ToString();
				}
				catch (Exception e)
				{
					Android.Util.Log.Debug("App", e.Message);
					ret = "N/A";
				}

				return ret;
			}
		}

		string AppsDeliveries
		{
			get
			{
				string ret = "--";
				try
				{
					ret = Helper.dbHelper.db.Table<Data.Tables.Appointment>().ToList().Where(a => (a.Truck.ToString() == Settings.Truck && a.DoDate == DateTime.Today) && (a.Delivery.ToString() != new Guid().ToString())).ToList().Count.ToString();
				}
				catch (Exception e)
				{
					Android.Util.Log.Debug("App", e.Message);
					ret = "N/A";
				}

				return ret;
			}
		}

		Data.Tables.Appointment NextApp
		{
			get
			{
				return null;
			}
		}

	}

}
