// Android stand-in: Android.Gms.Common and Android.Gms.Maps(.Model) (a map that records its markers, lines and camera).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;
using Android.Gms.Maps.Model;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>
        /// Always reports success, and no error counts as user-resolvable, unlike a device without
        /// or with an outdated Play services.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        public bool IsUserResolvableError(int errorCode) => false;

        /// <summary>
        /// Every non-zero code gives the unknown-code text here, whereas the real method names the
        /// known codes.
        /// </summary>
        public string GetErrorString(int errorCode) => errorCode == ConnectionResult.Success ? "SUCCESS" : "UNKNOWN_ERROR_CODE(" + errorCode + ")";
    }
}

namespace Android.Gms.Common.Apis
{
    public abstract class GoogleApiClient : Java.Lang.Object
    {
    }
}

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback : Android.Runtime.IJavaObject, Java.Interop.IJavaPeerable
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class MapView : FrameLayout
    {
        internal readonly GoogleMap Map = new GoogleMap();

        public MapView(Context c) : base(c)
        {
        }

        public MapView(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }

        /// <summary>
        /// Lifecycle calls do nothing, so GetMapAsync delivers the map whether or not OnCreate ran.
        /// </summary>
        public void OnCreate(Bundle savedInstanceState)
        {
        }

        public void OnResume()
        {
        }

        public void OnPause()
        {
        }

        public void OnDestroy()
        {
        }

        public void OnLowMemory()
        {
        }

        public void GetMapAsync(IOnMapReadyCallback callback) => StandIn.Device.Post(() => callback.OnMapReady(Map));
    }

    public class UiSettings : Java.Lang.Object
    {
        public bool CompassEnabled { get; set; }

        public bool MapToolbarEnabled { get; set; }
    }

    public class CameraUpdate : Java.Lang.Object
    {
        internal CameraPosition Position;
        internal LatLngBounds Bounds;
    }

    public sealed class CameraUpdateFactory : Java.Lang.Object
    {
        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate { Position = cameraPosition };

        /// <summary>
        /// Padding is ignored here.
        /// </summary>
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate { Bounds = bounds };
    }

    // What the app put on the map, kept for the host to show.
    public class GoogleMap : Java.Lang.Object
    {
        internal readonly List<Marker> Markers = new List<Marker>();
        internal readonly List<Polyline> Polylines = new List<Polyline>();
        internal CameraUpdate Camera;
        float minZoom, maxZoom;
        bool myLocation;

        public event EventHandler<MyLocationChangeEventArgs> MyLocationChange;

        public UiSettings UiSettings { get; } = new UiSettings();

        public bool BuildingsEnabled { get; set; }

        // As on a device, the location layer needs a location permission.
        public bool MyLocationEnabled
        {
            get => myLocation;
            set => myLocation = value && new[] { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation }.All(StandIn.Device.Denied.Contains)
                ? throw new Java.Lang.SecurityException("my location requires permission ACCESS_FINE_LOCATION or ACCESS_COARSE_LOCATION")
                : value;
        }

        public bool TrafficEnabled { get; set; }

        public Marker AddMarker(MarkerOptions options)
        {
            var m = new Marker(options);
            Markers.Add(m);
            return m;
        }

        public Polyline AddPolyline(PolylineOptions options)
        {
            var p = new Polyline(options);
            Polylines.Add(p);
            return p;
        }

        public void MoveCamera(CameraUpdate update) => Camera = update;

        /// <summary>
        /// Sets the camera at once, with no animation, the same as MoveCamera.
        /// </summary>
        public void AnimateCamera(CameraUpdate update) => Camera = update;

        /// <summary>
        /// The zoom limits are only stored and never clamp any camera update.
        /// </summary>
        public void SetMinZoomPreference(float z) => minZoom = z;

        public void SetMaxZoomPreference(float z) => maxZoom = z;

        internal void ChangeLocation(Android.Locations.Location location) => MyLocationChange?.Invoke(this, new MyLocationChangeEventArgs(location));

        public class MyLocationChangeEventArgs : EventArgs
        {
            public MyLocationChangeEventArgs(Android.Locations.Location location)
            {
                Location = location;
            }

            public Android.Locations.Location Location { get; }
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object, IParcelable
    {
        /// <summary>
        /// Latitude and longitude are kept as given, whereas the real LatLng clamps latitude to
        /// -90..90 and wraps longitude into -180..180.
        /// </summary>
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public override string ToString() => "lat/lng: (" + Latitude + "," + Longitude + ")";
    }

    public class LatLngBounds : Java.Lang.Object
    {
        internal readonly List<LatLng> Points = new List<LatLng>();

        public class Builder : Java.Lang.Object
        {
            readonly LatLngBounds bounds = new LatLngBounds();

            public Builder Include(LatLng point)
            {
                bounds.Points.Add(point);
                return this;
            }

            /// <summary>
            /// With no included points this returns an empty bounds, whereas the real builder
            /// throws IllegalStateException; the builder also hands out its own instance, so later
            /// Include calls change bounds already built.
            /// </summary>
            public LatLngBounds Build() => bounds;
        }
    }

    public class CameraPosition : Java.Lang.Object
    {
        internal LatLng Target;
        internal float Zoom, Bearing, Tilt;

        public class Builder : Java.Lang.Object
        {
            readonly CameraPosition position = new CameraPosition();

            public Builder Target(LatLng location)
            {
                position.Target = location;
                return this;
            }

            public Builder Zoom(float zoom)
            {
                position.Zoom = zoom;
                return this;
            }

            public Builder Bearing(float bearing)
            {
                position.Bearing = bearing;
                return this;
            }

            public Builder Tilt(float tilt)
            {
                position.Tilt = tilt;
                return this;
            }

            public CameraPosition Build() => position;
        }
    }

    public class BitmapDescriptor : Java.Lang.Object
    {
        internal int ResourceId;
    }

    public sealed class BitmapDescriptorFactory : Java.Lang.Object
    {
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor { ResourceId = resourceId };
    }

    public class MarkerOptions : Java.Lang.Object
    {
        internal LatLng Position;
        internal string Title;
        internal BitmapDescriptor Icon;

        public MarkerOptions SetPosition(LatLng latlng)
        {
            Position = latlng;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            Icon = icon;
            return this;
        }
    }

    public class Marker : Java.Lang.Object
    {
        internal readonly MarkerOptions Options;

        internal Marker(MarkerOptions options)
        {
            Options = options;
        }

        public override string ToString() => "marker " + Options.Title + " " + Options.Position;
    }

    public class PolylineOptions : Java.Lang.Object
    {
        internal readonly List<LatLng> Points = new List<LatLng>();
        internal int Color;
        internal float ZIndex;

        public PolylineOptions Add(LatLng point)
        {
            Points.Add(point);
            return this;
        }

        public PolylineOptions InvokeColor(int color)
        {
            Color = color;
            return this;
        }

        public PolylineOptions InvokeZIndex(float z)
        {
            ZIndex = z;
            return this;
        }
    }

    public class Polyline : Java.Lang.Object
    {
        internal readonly List<LatLng> Points;

        internal Polyline(PolylineOptions options)
        {
            Points = new List<LatLng>(options.Points);
            // The z-index from the options is not carried over here.
            Color = options.Color;
        }

        public int Color { get; set; }

        public float Width { get; set; } = 10;

        public override string ToString() => "line of " + Points.Count + " points";
    }
}
