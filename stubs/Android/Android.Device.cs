// Android stand-in: Android.Bluetooth, Android.Locations, Android.Media, Android.Provider and Android.Speech.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.Content;

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        /// <summary>
        /// There is always an adapter here, with no bonded devices, whereas on Android
        /// DefaultAdapter is null on a device without Bluetooth.
        /// </summary>
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();
        public ICollection<BluetoothDevice> BondedDevices { get; } = new List<BluetoothDevice>();
    }

    public sealed class BluetoothDevice : Java.Lang.Object, Android.OS.IParcelable
    {
        public BluetoothDevice(string address, string name)
        {
            Address = address;
            Name = name;
        }

        public string Address { get; }

        public string Name { get; }
    }
}

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        float bearing, speed;

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public bool HasBearing { get; private set; }

        public bool HasSpeed { get; private set; }

        public float Bearing
        {
            get => bearing;
            set
            {
                bearing = value;
                HasBearing = true;
            }
        }

        public float Speed
        {
            get => speed;
            set
            {
                speed = value;
                HasSpeed = true;
            }
        }
    }

    public class Address : Java.Lang.Object
    {
        readonly List<string> lines;

        internal Address(params string[] lines)
        {
            this.lines = new List<string>(lines);
        }

        public int MaxAddressLineIndex => lines.Count - 1;

        /// <summary>
        /// A negative index gives null here, whereas Android throws IllegalArgumentException.
        /// </summary>
        public string GetAddressLine(int index) => index >= 0 && index < lines.Count ? lines[index] : null;
    }

    // The device's geocoder (Xamarin.Essentials.Geocoding's table): street and number, then postal code and town.
    public class Geocoder : Java.Lang.Object
    {
        public Geocoder(Context context)
        {
        }

        /// <summary>
        /// The context is ignored and at most one address comes back, whatever maxResults above
        /// zero asks for.
        /// </summary>
        public Task<IList<Address>> GetFromLocationAsync(double latitude, double longitude, int maxResults)
        {
            var p = Xamarin.Essentials.Geocoding.Nearest(latitude, longitude);
            var found = new List<Address>();
            if (p != null && maxResults > 0)
            {
                found.Add(new Address(p.Thoroughfare + " " + p.SubThoroughfare, p.PostalCode + " " + p.Locality));
            }
            return Task.FromResult<IList<Address>>(found);
        }
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Notification = 2,
    }

    public class Ringtone : Java.Lang.Object
    {
        /// <summary>
        /// Empty body: nothing sounds, unlike Android, which plays the ringtone.
        /// </summary>
        public void Play()
        {
        }
    }

    public sealed class RingtoneManager : Java.Lang.Object
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/notification_sound");

        public static Ringtone GetRingtone(Context context, Android.Net.Uri ringtoneUri) => new Ringtone();
    }
}

namespace Android.Provider
{
    public class NameValueTable : Java.Lang.Object
    {
    }

    public sealed class Settings : Java.Lang.Object
    {
        public sealed class Secure : NameValueTable
        {
            public const string AndroidId = "android_id";

            // The device id is made once, at random, and kept in the data folder, as Android keeps it per device.
            public static string GetString(ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                {
                    return null;
                }
                var file = Path.Combine(StandIn.Device.DataDir, "android_id");
                if (!File.Exists(file))
                {
                    File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16));
                }
                return File.ReadAllText(file);
            }
        }
    }

    public sealed class MediaStore : Java.Lang.Object
    {
        public sealed class Images : Java.Lang.Object
        {
            public sealed class Media : Java.Lang.Object
            {
                public static Android.Graphics.Bitmap GetBitmap(ContentResolver cr, Android.Net.Uri url) => new Android.Graphics.Bitmap(url.ToString());
            }
        }
    }
}

namespace Android.Speech
{
    public sealed class RecognizerIntent : Java.Lang.Object
    {
        public const string ActionRecognizeSpeech = "android.speech.action.RECOGNIZE_SPEECH";
        public const string ExtraLanguage = "android.speech.extra.LANGUAGE";
        public const string ExtraLanguageModel = "android.speech.extra.LANGUAGE_MODEL";
        public const string ExtraMaxResults = "android.speech.extra.MAX_RESULTS";
        public const string ExtraPrompt = "android.speech.extra.PROMPT";
        public const string ExtraResults = "android.speech.extra.RESULTS";
    }
}
