/*
 * Shows the peripheral settings from the PreferencesPeripherals XML, where the barcode reader and
 * the printer are chosen from paired Bluetooth devices. OnCreate writes the defaults. On Android
 * 12 and later it first makes sure the Bluetooth scan and connect permissions are granted, and
 * only then fills the barcode list with the names of bonded devices. The printer list is filled
 * when it is clicked, with each device's name as the entry and its address as the value. Change
 * events then copy these into Library.Settings and the summaries. The change listener is active
 * only between OnResume and OnPause.
 */
using System;
using System.Linq;
using Android;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.Preference;
using Google.Android.Material.Snackbar;
using Xamarin.Essentials;

namespace AlsaTix.Fragments.Preferences
{
    internal class Peripherals : PreferenceFragmentCompat, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        /// <summary>
        /// These are the two runtime permissions Android 12 needs for Bluetooth discovery and
        /// connection. Both are always requested together in one call with request code 1000.
        /// </summary>
        private static readonly string[] REQUIRED_PERMISSIONS =
        {
            Manifest.Permission.BluetoothScan,
            Manifest.Permission.BluetoothConnect
        };

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            try
            {
                // With readAgain false, defaults are written only the first time, so saved choices
                // remain.
                PreferenceManager.SetDefaultValues(Activity, Resource.Xml.PreferencesPeripherals, false);
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message);
            }

            // Before Android 12 neither permission exists, and bonded devices are listed without
            // them. The non-short-circuit | still evaluates both checks. If either permission is
            // missing, the request is made and the scanner list stays unfilled until the screen is
            // created again after a grant.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.S && ((ContextCompat.CheckSelfPermission(Activity, Manifest.Permission.BluetoothScan) != Permission.Granted) | (ContextCompat.CheckSelfPermission(Activity, Manifest.Permission.BluetoothConnect) != Permission.Granted)))
            {
                RequestBluetoothPermissions();
                return;
            }

            // Following code is called when permissions are already given by the user.
            if (!Equals(Library.Helper.BluetoothAdapter, null))
            {
                try
                {
                    ListPreference b = (ListPreference)FindPreference("BarCodeDevice");
                    // Each bonded device adds its name. An adapter with no bonded devices gives an
                    // empty list.
                    string[] list = Library.Helper.BluetoothAdapter.BondedDevices
                        .Select(i => i.Name)
                        .ToArray();

                    // Names are used as both label and value, so the stored BarCodeDevice is a
                    // device name. If the BarCodeDevice preference is missing, the cast or call
                    // throws and the error is reported.
                    b.SetEntries(list);
                    b.SetEntryValues(list);
                }
                catch (Exception ex)
                {
                    Library.Helper.ErrorMessage("", ex.Message);
                }
            }
        }

        /// <summary>
        /// Shows a rationale first when the system says one is due; otherwise it requests the
        /// permissions at once.
        /// </summary>
        private void RequestBluetoothPermissions()
        {
            // The non-short-circuit | makes both rationale checks run. A rationale is shown if
            // either permission needs one.
            if (ActivityCompat.ShouldShowRequestPermissionRationale(Activity, Manifest.Permission.BluetoothScan)
                | ActivityCompat.ShouldShowRequestPermissionRationale(Activity, Manifest.Permission.BluetoothConnect))
            {
                // The snackbar stays until the user taps its OK action, and that handler makes the
                // request. The return that follows stops a second, immediate request.
                Snackbar.Make(Activity.FindViewById(global::Android.Resource.Id.Content),
                                Resource.String.permission_task_scan_required,
                                Snackbar.LengthIndefinite).SetAction(Resource.String.ok,
                                new Action<View>(delegate (View obj)
                                {
                                    ActivityCompat.RequestPermissions(this.Activity, REQUIRED_PERMISSIONS, 1000);
                                })).Show();

                return;
            }

            ActivityCompat.RequestPermissions(this.Activity, REQUIRED_PERMISSIONS, 1000);
        }

        /// <summary>
        /// Passes the result to Xamarin.Essentials first so its pending permission requests can
        /// finish, then to the base fragment.
        /// </summary>
        [Obsolete]
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnCreatePreferences(Bundle savedInstanceState, string rootKey)
        {
            try
            {
                AddPreferencesFromResource(Resource.Xml.PreferencesPeripherals);
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        /// <summary>
        /// Every time the screen becomes visible, the printer summaries are restored from
        /// Library.Settings. The stored name and address are kept separately, because the list
        /// holds only the address as its value.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            try
            {
                ListPreference a = (ListPreference)FindPreference("PrinterDevice");
                a.Summary = Library.Settings.PrinterDevice;

                Preference b = FindPreference("PrinterAddress");
                b.Summary = Library.Settings.PrinterAddress;
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message);
            }
        }

        public override void OnPause()
        {
            base.OnPause();

            try
            {
                // This pairs with the registration in OnResume, so changes are handled only while
                // the screen is in the foreground.
                PreferenceManager.SharedPreferences.UnregisterOnSharedPreferenceChangeListener(this);
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message);
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            try
            {
                PreferenceManager.SharedPreferences.RegisterOnSharedPreferenceChangeListener(this);
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message);
            }
        }

        /// <summary>
        /// Copies the chosen values out of the preferences into Library.Settings and shows them in
        /// the summaries. Keys without a case are ignored.
        /// </summary>
        public void OnSharedPreferenceChanged(Android.Content.ISharedPreferences sharedPreferences, string key)
        {
            switch (key)
            {
                case "BarCodeDevice":
                    try
                    {
                        ListPreference b = (ListPreference)FindPreference("BarCodeDevice");
                        // The value the ListPreference saves itself is also copied into
                        // Library.Settings.BarCodeDevice and shown as the summary.
                        Library.Settings.BarCodeDevice = b.Value;
                        b.Summary = b.Value;
                    }
                    catch (Exception ex)
                    {
                        Library.Helper.ErrorMessage("", ex.Message);
                    }
                    break;
                case "PrinterType":
                    try
                    {
                        ListPreference a = (ListPreference)FindPreference("PrinterType");
                        a.Summary = a.Entry;
                    }
                    catch (Exception ex)
                    {
                        Library.Helper.ErrorMessage("", ex.Message);
                    }
                    break;
                case "PrinterDevice":
                    try
                    {
                        ListPreference c = (ListPreference)FindPreference("PrinterDevice");
                        Preference p = FindPreference("PrinterAddress");

                        // Entry is the device name and Value is its Bluetooth address, because
                        // OnPreferenceTreeClick loads names as entries and addresses as values.
                        // For example, choosing a printer named P with address A stores
                        // PrinterDevice as P and PrinterAddress as A, and both summaries show
                        // them.
                        Library.Settings.PrinterDevice = c.Entry;
                        Library.Settings.PrinterAddress = c.Value;
                        c.Summary = c.Entry;
                        p.Summary = c.Value;
                    }
                    catch (Exception ex)
                    {
                        Library.Helper.ErrorMessage("", ex.Message);
                    }
                    break;
                default:
                    break;
            }
        }

        public override bool OnPreferenceTreeClick(Preference preference)
        {
            switch (preference.Key)
            {
                case "PrinterType":
                    try
                    {
                        ListPreference printerTypePref = (ListPreference)FindPreference("PrinterType");
                        // Labels and values are paired by position, so printerTypes and
                        // printerTypeValues must match in length and order.
                        string[] printerTypes = Android.App.Application.Context.Resources.GetStringArray(Resource.Array.printerTypes);
                        string[] printerTypeValues = Android.App.Application.Context.Resources.GetStringArray(Resource.Array.printerTypeValues);
                        printerTypePref.SetEntries(printerTypes);
                        printerTypePref.SetEntryValues(printerTypeValues);
                    }
                    catch (Exception ex)
                    {
                        Library.Helper.ErrorMessage("", ex.Message);
                    }
                    break;
                case "PrinterDevice":
                    try
                    {
                        // With no Bluetooth adapter, the printer list is left as the XML defines
                        // it.
                        if (!Equals(Library.Helper.BluetoothAdapter, null))
                        {
                            ListPreference printerDevicePref = (ListPreference)FindPreference("PrinterDevice");
                            // BondedDevices is read twice, and names are matched to addresses by
                            // index. Both reads must list the devices in the same order for a name
                            // to map to its own address.
                            var availableDeviceNames = Library.Helper.BluetoothAdapter.BondedDevices.Select(i => i.Name).ToArray();
                            var availableDeviceAddresses = Library.Helper.BluetoothAdapter.BondedDevices.Select(i => i.Address).ToArray();

                            printerDevicePref.SetEntries(availableDeviceNames);
                            printerDevicePref.SetEntryValues(availableDeviceAddresses);
                        }
                    }
                    catch (Exception ex)
                    {
                        Library.Helper.ErrorMessage("", ex.Message);
                    }
                    break;
                default:
                    break;
            }

            return base.OnPreferenceTreeClick(preference);
        }

        private void SetPrinterDevice()
        {
            try
            {
                ListPreference printerDevicePref = (ListPreference)FindPreference("PrinterDevice");
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message);
            }
        }
    }
}
