using System;
using System.Net;
using Android.App;
using Android.Media;
using Google.Android.Material.Snackbar;
using Xamarin.Essentials;

namespace AlsaTix.Library
{
    /// <summary>
    /// What every screen shares: the local database, the web-service client, the device's id and
    /// the messages shown to the driver.
    /// </summary>
    public static class Helper
    {
        #region Database
        static Data.Helper _dbHelper;

        public static Data.Helper dbHelper
        {
            get
            {
                if (_dbHelper is null)
                {
                    _dbHelper = new Data.Helper(Application.Context);
                }
                return _dbHelper;
            }
        }
        #endregion

        #region Webservices
        static global::AlsaTix.Deliveries.Deliveries _Deliveries;

        /// <summary>
        /// The client of the firm's web service. With a local connection it calls the local server
        /// by its address, otherwise the firm's server by its name.
        /// </summary>
        public static global::AlsaTix.Deliveries.Deliveries Deliveries
        {
            get
            {
                if (_Deliveries is null)
                {
                    string url = Settings.UseLocalConnection
                        ? $"http://{Settings.LocalServer}:{Settings.ServerPort}/AlsaTix/delivery.asmx"
                        : $"http://{Settings.Server}.dyndns-office.com:{Settings.ServerPort}/AlsaTix/delivery.asmx";
                    _Deliveries = new global::AlsaTix.Deliveries.Deliveries { Url = url };
                    _Deliveries.PreAuthenticate = true;
                    _Deliveries.Credentials = new NetworkCredential(Settings.User, Settings.Password);
                }
                return _Deliveries;
            }
        }

        /// <summary>
        /// Drops the client, so the next call is made with the connection settings as they are now.
        /// </summary>
        public static void ResetApi()
        {
            _Deliveries = null;
        }

        public static bool IsConnected
        {
            get { return Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet; }
        }
        #endregion

        #region Device
        /// <summary>
        /// The device id the web service knows this device by.
        /// </summary>
        public static string DID
        {
            get { return Android.Provider.Settings.Secure.GetString(Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId); }
        }

        /// <summary>
        /// Kept in the settings, so a later start goes past the login.
        /// </summary>
        public static bool IsLoged
        {
            get { return Settings.IsLoged; }
            set { Settings.IsLoged = value; }
        }

        public static Android.Bluetooth.BluetoothAdapter BluetoothAdapter
        {
            get { return Android.Bluetooth.BluetoothAdapter.DefaultAdapter; }
        }

        public static readonly Machine DeviceInfo = new Machine();

        public class Machine
        {
            public string MachineID
            {
                get { return $"{Xamarin.Essentials.DeviceInfo.Manufacturer} {Xamarin.Essentials.DeviceInfo.Model}"; }
            }

            /// <summary>
            /// Sunmi devices have a scanner of their own.
            /// </summary>
            public bool InternalScanner
            {
                get { return Xamarin.Essentials.DeviceInfo.Manufacturer == "SUNMI"; }
            }

            /// <summary>
            /// Columns of the item grids.
            /// </summary>
            public int SpanCount
            {
                get { return 3; }
            }
        }

        /// <summary>
        /// The row layouts the adapters inflate through Helper.
        /// </summary>
        public static readonly Rows Layouts = new Rows();

        public class Rows
        {
            /// <summary>
            /// One carpet: its code in three parts, its number and its category, quality, size,
            /// service and repairs.
            /// </summary>
            public int AppoMainName
            {
                get { return Resource.Layout.carpet_row; }
            }

            /// <summary>
            /// One category with its pieces and the add and scan buttons.
            /// </summary>
            public int CategoryName
            {
                get { return Resource.Layout.category_row; }
            }
        }

        public static byte[] FileToByteArray(string path)
        {
            return System.IO.File.ReadAllBytes(path);
        }
        #endregion

        #region Messages
        /// <summary>
        /// Shows an error in a dialog; with sound the notification sound plays first.
        /// </summary>
        public static void ErrorMessage(string title, string message, bool sound = false)
        {
            Activity activity = Platform.CurrentActivity;
            activity?.RunOnUiThread(() =>
            {
                if (sound)
                {
                    RingtoneManager.GetRingtone(Application.Context, RingtoneManager.GetDefaultUri(RingtoneType.Notification)).Play();
                }
                new AlertDialog.Builder(activity)
                    .SetTitle(title)
                    .SetMessage(message)
                    .SetPositiveButton("Εντάξει", (s, e) => { })
                    .Show();
            });
        }

        /// <summary>
        /// Shows a message in a snackbar for the length given (Snackbar's lengths).
        /// </summary>
        public static void ShowMessage(string title, string message, int duration = Snackbar.LengthShort, MessageBoxButtons buttons = MessageBoxButtons.OK, bool sound = false)
        {
            Activity activity = Platform.CurrentActivity;
            activity?.RunOnUiThread(() =>
            {
                if (sound)
                {
                    RingtoneManager.GetRingtone(Application.Context, RingtoneManager.GetDefaultUri(RingtoneType.Notification)).Play();
                }
                Snackbar.Make(activity.FindViewById(Android.Resource.Id.Content), $"{title}\n{message}", duration).Show();
            });
        }
        #endregion
    }
}
