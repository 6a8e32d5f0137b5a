/*
 * Shows a map that guides the driver to one appointment's customer, with the appointment's start,
 * finish and arrival times and the current speed in a bottom sheet. The view is built first; the
 * map is requested next, and OnMapReady pins the customer and starts listening for location. The
 * first location fix asks Helper.Deliveries for a route from that fix to the customer, and the
 * RoutePointsCompleted handler draws the route and fits the camera. The fragment keeps the first
 * fix, the parsed customer position and the last route in fields, so a recreated view can draw
 * that route again.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Globalization;
using AndroidX.CardView.Widget;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.Content;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.FloatingActionButton;
using Android.Views;
using AndroidX.Fragment.App;
using Android.Widget;
using Java.Util;
using AlsaTix.Library;
using AlsaTix.Library.Data;
using Helper = AlsaTix.Library.Helper;
using AndroidX.AppCompat.Widget;

namespace AlsaTix.Fragments
{
    /// <summary>
    /// Handles the map's readiness through IOnMapReadyCallback; mMap is null until OnMapReady runs,
    /// and the drawing code depends on it being set.
    /// </summary>
    public class AppNaviBs : Fragment, IOnMapReadyCallback
    {
        public MapView mapView;
        public GoogleMap mMap;
        public TextView HourFrom;
        public TextView HourTo;
        public TextView HourEst;
        public TextView Speed;
        TextView Address;
        TextView HomePhone;

        protected Android.Gms.Common.Apis.GoogleApiClient mGoogleApiClient;

        /// <summary>
        /// Appointment given to the constructor; its customer's name and coordinates, its times and
        /// its OID feed the title, the marker, the end of the route, the hour fields and the
        /// receipt intent.
        /// </summary>
        protected internal Appointment Item;
        /// <summary>
        /// Null until the first route result arrives; OnMapReady checks it before drawing the route
        /// again.
        /// </summary>
        Deliveries.iLocation[] Points;
        LatLng _Destination;
        /// <summary>
        /// The first location fix only; MyLocationChange assigns it while it is still null, and
        /// later fixes never replace it.
        /// </summary>
        Location _sLocation;

        public AppNaviBs(Appointment item)
        {
            this.Item = item;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ((Activities.Root)this.Activity).SupportActionBar.Title = Item.Customer.LastName;
            ((Activities.Root)this.Activity).mDrawerLayout.SetDrawerLockMode(AndroidX.DrawerLayout.Widget.DrawerLayout.LockModeLockedClosed);
            
            // The flag is set on the host activity's window, not on the fragment's view, so the
            // whole activity keeps the screen on.
            this.Activity.Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_appointment_navi_bs, container, false);

            HasOptionsMenu = true;

            LinearLayout bottomSheetRootView = view.FindViewById<LinearLayout>(Resource.Id.bottom_sheet_object);
            BottomSheetBehavior behavior = BottomSheetBehavior.From(bottomSheetRootView);            
            CardView bottomSheetCardView = bottomSheetRootView.FindViewById<CardView>(Resource.Id.bottom_sheet_parent_object);

            // The peek height is in pixels, so the visible strip differs in size from one screen
            // density to another.
            behavior.PeekHeight = 160;
            // Being hideable lets the user swipe the sheet fully away; the floating button's
            // handler brings it back to the collapsed, peeking state.
            behavior.Hideable = true;
            // Both of this callback's overrides are empty, so setting it changes no behaviour.
            behavior.SetBottomSheetCallback(new MyBottomSheetCallBack());

            FloatingActionButton fab = view.FindViewById<FloatingActionButton>(Resource.Id.fab);

            fab.Click += (object o, EventArgs e) =>
            {
                behavior.State = BottomSheetBehavior.StateCollapsed;
            };

            HourFrom = view.FindViewById<TextView>(Resource.Id.HourFrom);
            HourTo = view.FindViewById<TextView>(Resource.Id.HourTo);
            HourEst = view.FindViewById<TextView>(Resource.Id.HourEst);
            Speed = view.FindViewById<TextView>(Resource.Id.Speed);

            // Runs after the hour and speed fields are found, because the map callbacks later
            // write to Speed.
            Initializemap(view);

            return view;
        }

        

        public override void OnPause()
        {            
            base.OnPause();
            this.mapView.OnPause();
        }

        public override void OnStop()
        {
            base.OnStop();
            // Unsubscribed in OnStop and subscribed in OnStart, so a route that completes while
            // the fragment is stopped is never received here.
            Helper.Deliveries.RoutePointsCompleted -= Deliveries_RoutePointsCompleted;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            this.mapView.OnDestroy();
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();
            this.mapView.OnLowMemory();
        }

        public override void OnResume()
        {
            base.OnResume();

            ((Activities.Root)this.Activity).mDrawerToggle.DrawerIndicatorEnabled = false;           
            
            // "HH:mm" gives a 24-hour time, so 2:05 pm shows as 14:05; the values are set on every
            // resume rather than once.
            HourFrom.Text = Item.Start.ToString("HH:mm");
            HourTo.Text = Item.Finish.ToString("HH:mm");
            HourEst.Text = Item.Arrival.ToString("HH:mm");

            this.mapView.OnResume();
            this.mapView.PostInvalidate();
        }        

        public override void OnStart()
        {
            base.OnStart();
            // Subscribed on every start; OnStop removes it, so the handler is attached at most
            // once.
            Helper.Deliveries.RoutePointsCompleted += Deliveries_RoutePointsCompleted;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Ids 9900 to 9902 are matched by OnOptionsItemSelected; only the receipt id, 9900,
            // has an action.
            IMenuItem ReceiptMenu = menu.Add(Menu.None, 9900, 0, Resource.String.ic_receipt);
            ReceiptMenu.SetIcon(Resource.Mipmap.ic_receipt_w);
            ReceiptMenu.SetShowAsAction(ShowAsAction.Always);

            IMenuItem ChatMenu = menu.Add(Menu.None, 9901, 0, Resource.String.text_contact);
            ChatMenu.SetIcon(Resource.Mipmap.ic_chat_w);
            ChatMenu.SetShowAsAction(ShowAsAction.Never);

            IMenuItem CancelMenu = menu.Add(Menu.None, 9902, 0, Resource.String.text_Delete);
            CancelMenu.SetIcon(Resource.Mipmap.ic_cancel_w);
            CancelMenu.SetShowAsAction(ShowAsAction.Never);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Every item returns true, so 9901, 9902 and any other id count as handled even though
            // nothing is done for them.
            if (item.ItemId == 9900)
            {
                var i = new Intent(this.Activity, typeof(Activities.Receipt));
                // The appointment's OID is sent as a string extra under "OID"; request code 0
                // identifies the result.
                i.PutExtra("OID", Item.OID.ToString());
                this.StartActivityForResult(i, 0);
                return true;
            }

            return true;
        }

        public void Initializemap(View view)
        {
            mapView = view.FindViewById<MapView>(Resource.Id.map);
            if (mapView != null)
            {
                // A MapView needs its lifecycle calls forwarded; OnCreate is passed here, with no
                // saved state, so the map starts fresh each time the view is created; the
                // fragment's resume, pause, view destruction and low memory pass on the rest.
                mapView.OnCreate(null);
                mapView.GetMapAsync(this);
            }
        }        

        /// <summary>
        /// Raised by Helper.Deliveries when a route is ready; the result is kept in Points so
        /// OnMapReady can draw it again on the map of a view created anew.
        /// </summary>
        private void Deliveries_RoutePointsCompleted(object sender, Deliveries.RoutePointsCompletedEventArgs e)
        {
            try
            {
                // The result is stored before the UI work is posted, because the event may be
                // raised off the UI thread and the map may only be touched from the UI thread.
                Points = e.Result;

                Activity.RunOnUiThread(() =>
                {

                    // Each route point becomes a LatLng from its _lat and _lon, in order, so the
                    // polyline follows the server's sequence.
                    LatLng[] location = Points.Select(p => new LatLng(p._lat, p._lon)).ToArray();
                    PolylineOptions polylineOptions = new PolylineOptions();
                    LatLngBounds.Builder builder;
                    foreach (LatLng pos in location)
                    {
                        polylineOptions.Add(pos);
                    }               

                    // A z-index of 3000 puts the route line above overlays that have a lower
                    // z-index.
                    polylineOptions.InvokeZIndex(3000);
                    Polyline polyline = mMap.AddPolyline(polylineOptions);
                    polyline.Color = ContextCompat.GetColor(Activity, Resource.Color.solnetia_colorPrimary);
                    polyline.Width = 15;

                    builder = new LatLngBounds.Builder();
                    // The bounds take only the first fix and the customer, not every route point;
                    // with a fix at 45.0,9.0 and a customer at 45.1,9.2 the box runs from 45.0,9.0
                    // to 45.1,9.2, and any bend of the route outside it stays off screen.
                    builder.Include(Source);
                    builder.Include(Destination);

                    
                    // MoveCamera jumps without animation; the 50 is pixel padding around the box.
                    mMap.MoveCamera(CameraUpdateFactory.NewLatLngBounds(builder.Build(), 50));


                    this.mapView.RefreshDrawableState();
                });
            }
            catch (Exception ex)
            {
                // Only exceptions raised while storing and posting reach this catch, and those
                // from the lambda when RunOnUiThread runs it at once on the UI thread.
                Helper.ErrorMessage("", ex.Message, false);
            }
            
        }

        /// <summary>
        /// Parsed once and cached, with a comma or a dot as the decimal separator whatever the
        /// device's locale; a blank or unparsable customer coordinate leaves that part at 0,
        /// so the pin, the camera target and the route bounds all fall back to 0,0 on that axis.
        /// </summary>
        private LatLng Destination
        {
            get
            {
                if (_Destination == null)
                {
                    double lat, lon;
                    // A value such as "45,4642" becomes "45.4642" and parses to 45.4642; a null
                    // Lat gives a null string through ?., TryParse fails, and lat stays 0.
                    double.TryParse(Item.Customer.Lat?.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out lat);
                    double.TryParse(Item.Customer.Lon?.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out lon);
                    _Destination = new LatLng(lat, lon);
                }
                return _Destination;
            }
        }

        public LatLng Source
        {
            // Builds a new LatLng on every read; before the first fix it is 0,0.
            get { return _sLocation != null ? new LatLng(_sLocation.Latitude, _sLocation.Longitude) : new LatLng(0, 0); }
        }

        /// <summary>
        /// Null until the first fix; MyLocationChange uses that null as its sign that the route has
        /// not yet been requested.
        /// </summary>
        public Location SourceLocation
        {
            get
            {
                return _sLocation;
            }
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            // Stored for the location handler, the route handler and MarkOnMap, which all draw on
            // this map.
            mMap = googleMap;
            // MyLocationEnabled requires location permission to have been granted before this
            // point, or the map throws; without it the map shows no location.
            if (ContextCompat.CheckSelfPermission(Activity, Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted)
            {
                mMap.MyLocationEnabled = true;
            }
            mMap.BuildingsEnabled = true;
            mMap.UiSettings.CompassEnabled = true;
            mMap.UiSettings.MapToolbarEnabled = true;
            mMap.TrafficEnabled = true;

            // Location changes come from the my-location layer, so without the permission checked
            // above no fix, route request or speed update arrives.
            mMap.MyLocationChange += MMap_MyLocationChange;

            MarkOnMap(Item.Customer.LastName, Destination, Resource.Mipmap.UserMarker);

            // Opens close on the customer at zoom 18; a fix with a bearing later moves the camera
            // to the driver at zoom 14.
            CameraPosition cameraPosition = new CameraPosition.Builder().Target(Destination).Zoom(18).Build();
            mMap.AnimateCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));

            // Points survive only while this instance lives; on the map of a view created anew
            // the last route is drawn again, without moving the camera.
            if (Points != null)
            {
                Activity.RunOnUiThread(() =>
                {

                    // Same drawing as the route handler, but without the bounds step, so the
                    // camera stays on the customer.
                    LatLng[] location = Points.Select(p => new LatLng(p._lat, p._lon)).ToArray();
                    PolylineOptions polylineOptions = new PolylineOptions();
                    foreach (LatLng pos in location)
                    {
                        polylineOptions.Add(pos);
                    }

                    polylineOptions.InvokeZIndex(3000);
                    Polyline polyline = mMap.AddPolyline(polylineOptions);
                    polyline.Color = ContextCompat.GetColor(Activity, Resource.Color.solnetia_colorPrimary);
                    polyline.Width = 15;
                    this.mapView.RefreshDrawableState();
                });
            }
        }

        private void MMap_MyLocationChange(object sender, GoogleMap.MyLocationChangeEventArgs e)
        {
            if (SourceLocation == null)
            {                
                _sLocation = e.Location;

                // The two-point list runs from the first fix to the customer; the server answers
                // with the route along it, which Deliveries_RoutePointsCompleted draws.
                List<Deliveries.Location> route = new List<Deliveries.Location>
                {
                    new Deliveries.Location
                    {
                        Latitude = Source.Latitude,
                        Longitude = Source.Longitude
                    },
                    new Deliveries.Location
                    {
                        Latitude = Destination.Latitude,
                        Longitude = Destination.Longitude
                    }
                };
                // The request carries Helper.DID with the two points; the answer comes back
                // through the RoutePointsCompleted event subscribed in OnStart.
                Helper.Deliveries.RoutePointsAsync(route.ToArray(), Helper.DID);
            }

            // Runs for every fix that has a bearing, the first fix included, so the camera follows
            // the driver and replaces the view set by the route bounds.
            if (e.Location.HasBearing)
            {
                CameraPosition cameraPosition = new CameraPosition.Builder().Target(new LatLng(e.Location.Latitude, e.Location.Longitude)).Bearing(e.Location.Bearing).Zoom(14).Build();
                mMap.AnimateCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));
            }

            if (e.Location.HasSpeed)
            {
                // Location speed is in metres per second; "0.00" rounds 3.456 to 3.46, and the
                // decimal separator follows the current culture.
                Speed.Text = e.Location.Speed.ToString("0.00");
            }
        }

        /// <summary>
        /// Adds the marker on the UI thread; a failure is written to the console only, and no
        /// marker appears.
        /// </summary>
        private void MarkOnMap(String title, LatLng pos, int resourceId)
        {
            Activity.RunOnUiThread(() =>
            {
                try
                {
                    var markerOpt = new MarkerOptions();
                    markerOpt.SetTitle(title);
                    markerOpt.SetPosition(pos);
                    // The icon comes from the given mipmap resource, drawn at that resource's
                    // size.
                    markerOpt.SetIcon(BitmapDescriptorFactory.FromResource(resourceId));
                    mMap.AddMarker(markerOpt);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    return;
                }
            });
        }

        /// <summary>
        /// Passed to the bottom sheet behaviour in OnCreateView; it reacts to neither slides nor
        /// state changes.
        /// </summary>
        public class MyBottomSheetCallBack : BottomSheetBehavior.BottomSheetCallback
        {
            public override void OnSlide(View bottomSheet, float slideOffset)
            {
            }

            public override void OnStateChanged(View bottomSheet, int newState)
            {
            }
        }
    }
}
