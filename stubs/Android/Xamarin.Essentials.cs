// Android stand-in: Xamarin.Essentials (device, connectivity, location, camera and phone services of the device).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Internet = 4,
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        /// <summary>
        /// Starts as Internet and changes only through Change, unlike the library, which reads the
        /// system's network state.
        /// </summary>
        static NetworkAccess access = NetworkAccess.Internet;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public static NetworkAccess NetworkAccess => access;

        internal static void Change(NetworkAccess value)
        {
            access = value;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(value));
        }
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// These are fixed values, unlike the library, which reads them from the device build.
        /// </summary>
        public static string Manufacturer { get; internal set; } = "unknown";

        public static string Model { get; internal set; } = "unknown";

        public static Version Version { get; internal set; } = new Version(9, 0);

        public static string VersionString => Version.ToString();
    }

    public static class Platform
    {
        public static Activity CurrentActivity => StandIn.Device.CurrentActivity;

        public static void Init(Activity activity, Bundle bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class PermissionException : UnauthorizedAccessException
    {
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double? Altitude { get; set; }

        public double? Speed { get; set; }

        public double? Course { get; set; }

        public DateTimeOffset Timestamp { get; set; }
    }

    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5,
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
            DesiredAccuracy = accuracy;
        }

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout) : this(accuracy)
        {
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; }

        public TimeSpan Timeout { get; }
    }

    // The device's position fix; none until the device has one.
    public static class Geolocation
    {
        internal static Location Current;

        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Current);

        /// <summary>
        /// The request's accuracy and timeout are ignored, and no location permission is asked for,
        /// unlike the library.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(Current);
    }

    public class Placemark
    {
        public string FeatureName { get; set; }

        public string Locality { get; set; }

        public string PostalCode { get; set; }

        public string SubThoroughfare { get; set; }

        public string Thoroughfare { get; set; }
    }

    // The device's geocoder: the place of its table nearest to the position, within 2 km, else none.
    public static class Geocoding
    {
        internal static readonly List<KeyValuePair<Location, Placemark>> Places = new List<KeyValuePair<Location, Placemark>>();

        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude) =>
            Task.FromResult<IEnumerable<Placemark>>(Nearest(latitude, longitude) is Placemark p ? new[] { p } : new Placemark[0]);

        internal static Placemark Nearest(double latitude, double longitude)
        {
            lock (Places)
            {
                return Places.Select(p => new { p.Value, Km = Distance(p.Key, latitude, longitude) }).Where(p => p.Km <= 2).OrderBy(p => p.Km).FirstOrDefault()?.Value;
            }
        }

        static double Distance(Location a, double latitude, double longitude)
        {
            double Rad(double d) => d * Math.PI / 180;
            var h = Math.Pow(Math.Sin(Rad(latitude - a.Latitude) / 2), 2) + Math.Cos(Rad(a.Latitude)) * Math.Cos(Rad(latitude)) * Math.Pow(Math.Sin(Rad(longitude - a.Longitude) / 2), 2);
            return 2 * 6371 * Math.Asin(Math.Sqrt(h));
        }
    }

    // The maps app: the place asked for is recorded.
    public static class Map
    {
        public static Task OpenAsync(Location location)
        {
            StandIn.Device.Record(StandIn.Device.Outside, "map " + location.Latitude + "," + location.Longitude);
            return Task.CompletedTask;
        }
    }

    public class FileBase
    {
        readonly string path;

        internal FileBase(string path)
        {
            this.path = path;
        }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(path));
    }

    public class FileResult : FileBase
    {
        internal FileResult(string path) : base(path)
        {
        }
    }

    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    // The camera takes a blank white picture, saved as a JPEG in the app's cache folder.
    public static class MediaPicker
    {
        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null)
        {
            var dir = Path.Combine(StandIn.Device.DataDir, "cache");
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmssfff") + ".jpg");
            using (var picture = new System.Drawing.Bitmap(640, 480))
            {
                using (var g = System.Drawing.Graphics.FromImage(picture))
                {
                    g.Clear(System.Drawing.Color.White);
                }
                picture.Save(file, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            StandIn.Device.Record(StandIn.Device.Outside, "camera " + Path.GetFileName(file));
            return Task.FromResult(new FileResult(file));
        }
    }

    // The phone app: the number dialled is recorded.
    public static class PhoneDialer
    {
        public static void Open(string number) => StandIn.Device.Record(StandIn.Device.Outside, "dial " + number);
    }

    public class SmsMessage
    {
        public SmsMessage(string body, IEnumerable<string> recipients)
        {
            Body = body;
            Recipients = new List<string>(recipients ?? new string[0]);
        }

        public string Body { get; }

        public List<string> Recipients { get; }
    }

    // The messages app: the message composed is recorded.
    public static class Sms
    {
        public static Task ComposeAsync(SmsMessage message)
        {
            StandIn.Device.Record(StandIn.Device.Outside, "sms to " + string.Join(",", message.Recipients) + ": " + message.Body);
            return Task.CompletedTask;
        }
    }

    public static class Vibration
    {
        /// <summary>
        /// Does nothing here, unlike the library, which vibrates the device.
        /// </summary>
        public static void Vibrate()
        {
        }
    }
}
