/*
 * Drives the running app's settings screens through the shared session, one test per group of
 * preferences. Each test reaches a screen with Open, taps, types or picks a value, then checks
 * three things: the value stored in Library.Settings, the preference summary read on the device
 * thread, and sometimes an effect elsewhere. Those effects are the night mode, the kept-on marker
 * in the screen dump, lines in the positions file, or HTTP calls reaching a port. All tests share
 * one app, one login and one settings store, so each puts back what it changed in a finally block
 * before the next test opens its screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using AlsaTix.Activities;
using AlsaTix.Fragments.Preferences;
using AlsaTix.Library;
using AndroidX.AppCompat.App;
using AndroidX.Preference;
using Host;
using StandIn;
using Xunit;
using Settings = AlsaTix.Library.Settings;
using Tables = AlsaTix.Data.Tables;

namespace AlsaTix.Tests
{
    /// <summary>
    /// The settings screens, through Root as the host runs it: a value typed or picked
    /// on a screen reaches Library.Settings and its summary, and the app then uses it.
    /// </summary>
    [Collection("App")]
    public class SettingsJobsTests
    {
        /// <summary>
        /// Both come from the fixture shared by the App collection; port is where the usual server
        /// listens, and the port test switches back to it at the end.
        /// </summary>
        readonly Session session;
        readonly int port;

        public SettingsJobsTests(AppFixture fixture)
        {
            session = fixture.Session;
            port = fixture.Port;
        }

        /// <summary>
        /// A cast, not a lookup, so it throws when another activity is in front; callers read it
        /// only once Open has brought Root up.
        /// </summary>
        static Root Root => (Root)Device.CurrentActivity;

        /// <summary>
        /// Read on the device thread through Device.Run; null while no fragment is shown.
        /// </summary>
        static Type Current => Device.Run(() => Root.mCurrentFragment?.GetType());

        /// <summary>
        /// Expects the current fragment to be a preference screen that holds the key; otherwise the
        /// cast or the Summary access throws.
        /// </summary>
        static string Summary(string key) => Device.Run(() => ((PreferenceFragmentCompat)Root.mCurrentFragment).FindPreference(key).Summary);

        /// <summary>
        /// Opens Settings from the drawer (starting the app and logging in when no screen with the
        /// drawer is up), then the entry if one is named.
        /// </summary>
        void Open(string entry = null)
        {
            // Logs in again when Root is not in front, when a dialog is still open from an earlier
            // test, or when the drawer toggle is not set up yet.
            if (!(Device.CurrentActivity is Root) || Device.Dialogs.Count > 0 || Device.Run(() => Root.mDrawerToggle) == null)
            {
                AppFixture.LogIn(session);
            }
            session.Drawer("left_drawer_settings");
            // The home screen must be showing before an entry is tapped, or the tap lands on the
            // wrong screen.
            Assert.Equal(typeof(Fragments.Preferences.Settings), Current);
            if (entry != null)
            {
                session.Tap(entry);
            }
        }

        [Fact]
        public void TheHomeShowsTheDeviceAndTheThemeChosenIsStored()
        {
            // Saved so the night mode switched by the theme pick can be put back.
            int night = AppCompatDelegate.DefaultNightMode;
            Open();
            try
            {
                Assert.Equal("1.0", Summary("Version"));
                Assert.Equal(Helper.DID, Summary("DeviceID"));
                Assert.Equal("SUNMI V2s_STGL", Summary("MachineID"));
                Assert.False(string.IsNullOrEmpty(Summary("DeviceVersion")));

                session.Tap("Theme");
                session.Dialog("Σκούρο");

                // Picking "Σκούρο" stores "1" and switches the night mode at once, without a
                // restart.
                Assert.Equal("1", Settings.Theme);
                Assert.Equal("Σκούρο", Summary("Theme"));
                Assert.Equal(AppCompatDelegate.ModeNightYes, AppCompatDelegate.DefaultNightMode);
            }
            finally
            {
                // Theme is stored as a string, so the reset writes "0" rather than 0.
                Settings.Theme = "0";
                AppCompatDelegate.DefaultNightMode = night;
            }
        }

        [Fact]
        public void TheTruckPickedFromTheServerIsStoredLocallyAndTheRouteOptionsApply()
        {
            // Saved because picking a truck overwrites Settings.Truck with the chosen row's Guid.
            string truck = Settings.Truck;
            Open("button_document_setting_route");
            try
            {
                session.Tap("Truck");
                // The first Dialog call picks the row and the second confirms the list.
                session.Dialog("ΦΟΡΤΗΓΟ 2 ΠΕΙΡΑΙΑΣ");
                session.Dialog("Εντάξει");

                // The pick also writes the truck into the local database, so it can be found by
                // the Guid now stored in Settings.Truck.
                var local = Helper.dbHelper.db.Find<Tables.Truck>(Guid.Parse(Settings.Truck));
                Assert.Equal("ΦΟΡΤΗΓΟ 2 ΠΕΙΡΑΙΑΣ", local.DESCRIPTION);
                Assert.Equal(local.DESCRIPTION, Summary("Truck"));
                // TruckDate holds today's DateTime in its ToString form, so it follows the device
                // culture.
                Assert.Equal(DateTime.Today.ToString(), Settings.TruckDate);

                session.Tap("AllowedApps");
                session.Dialog("Μόνο με παράδοση");
                // "Μόνο με παράδοση" is stored as 2.
                Assert.Equal(2, Settings.AllowedApps);
                Assert.Equal("Μόνο με παράδοση", Summary("AllowedApps"));

                // StayOpen starts true (the finally restores true), so the first toggle turns it
                // off and the Root header loses the kept-on marker, and the second turns it back
                // on.
                session.Execute("check StayOpen");
                Assert.False(Settings.StayOpen);
                Assert.StartsWith("== Root ==", session.Screen());
                session.Execute("check StayOpen");
                Assert.StartsWith("== Root (screen kept on) ==", session.Screen());

                session.Execute("check ChooseTruck");
                Assert.True(Settings.ChooseTruck);
            }
            finally
            {
                Settings.Truck = truck;
                Settings.AllowedApps = 0;
                Settings.StayOpen = true;
                Settings.ChooseTruck = false;
            }
        }

        [Fact]
        public void PositionsAreSentOnceEveryIntervalSetOnlyWhileSendingIsOn()
        {
            // The server in use writes one line per position it receives to this file; Sent counts
            // the lines and gives 0 while the file does not exist yet.
            string positions = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "server", "positions.txt");
            int Sent() => File.Exists(positions) ? File.ReadAllLines(positions).Length : 0;
            Open("button_document_setting_key_general");
            // Gives the app a fix to send, so a line is written whenever a send happens.
            session.Gps(37.98, 23.72);
            try
            {
                // With the interval at 1, the 3.5 s wait below expects between 2 and 4 new lines,
                // which leaves room for timer start and file timing.
                session.Type("SendLocationInterval", "1");
                Assert.Equal(1, Settings.SendLocationInterval);
                session.Execute("up");
                session.Tap("button_document_setting_route");

                session.Execute("check SendLocation");
                Assert.False(Settings.SendLocation);
                // The 1.5 s pause lets any send already under way land before the baseline count;
                // over the next 2.5 s, with sending off, the count must not grow.
                Thread.Sleep(1500);
                int before = Sent();
                Thread.Sleep(2500);
                Assert.Equal(before, Sent());

                session.Execute("check SendLocation");
                Assert.True(Settings.SendLocation);
                Thread.Sleep(3500);
                Assert.InRange(Sent() - before, 2, 4);
                // Each line carries the truck Guid between tabs, so the last line shows that the
                // current truck is sent.
                Assert.Contains("\t" + Settings.Truck + "\t", File.ReadAllLines(positions).Last());
            }
            finally
            {
                Settings.SendLocationInterval = 5;
                // Stopping tracking and starting it again after the restore makes tracking run
                // with the interval of 5 and sending switched back on.
                Device.Run(() => Root.DisableTracking());
                Settings.SendLocation = true;
                Device.Run(() => Root.EnableTracking());
            }
        }

        [Fact]
        public void TheAccuracyPickedShowsItsLabel()
        {
            Open("button_document_setting_key_general");
            try
            {
                session.Tap("Accuracy");
                session.Dialog("Υψηλή");
                Assert.Equal("Υψηλή", Summary("Accuracy"));
            }
            finally
            {
                Settings.Accuracy = 0;
            }
        }

        /// <summary>
        /// A stand-in of the server on another port that answers every call with an error, and
        /// records the SOAP actions it was asked for.
        /// </summary>
        sealed class OtherServer : IDisposable
        {
            readonly HttpListener listener = new HttpListener();

            /// <summary>
            /// Filled on the listener thread and read by the test, so additions are made under a
            /// lock on the list itself.
            /// </summary>
            public readonly List<string> Calls = new List<string>();

            public OtherServer(int port)
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                // The thread runs in the background so it cannot keep the process alive; once
                // Dispose closes the listener, GetContext throws, the catch swallows it and the
                // IsListening check ends the loop.
                new Thread(() =>
                {
                    while (listener.IsListening)
                    {
                        try
                        {
                            var c = listener.GetContext();
                            lock (Calls)
                            {
                                Calls.Add(c.Request.Url.AbsolutePath + " " + c.Request.Headers["SOAPAction"]);
                            }
                            // The 503 makes the app show its receive-data error, which the test
                            // looks for on the screen.
                            c.Response.StatusCode = 503;
                            c.Response.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }) { IsBackground = true }.Start();
            }

            public void Dispose() => listener.Close();
        }

        [Fact]
        public void ChangingThePortSendsTheNextCallToTheNewPort()
        {
            // A port nothing else is using, so the only listener on it is OtherServer.
            int other = AppFixture.FreePort();
            Open("button_document_setting_key_communication");
            try
            {
                using (var server = new OtherServer(other))
                {
                    // The new port is stored as soon as it is typed, so the next call, the truck
                    // list, goes to it.
                    session.Type("ServerPort", other.ToString());
                    Assert.Equal(other.ToString(), Settings.ServerPort);
                    Assert.Equal(other.ToString(), Summary("ServerPort"));

                    session.Execute("up");
                    session.Tap("button_document_setting_route");
                    session.Tap("Truck");

                    Assert.Contains("/AlsaTix/delivery.asmx \"http://tempuri.org/Trucks\"", server.Calls);
                    Assert.Contains("Λήψη δεδομένων από διακομιστή", session.Screen());
                    session.Dialog("Εντάξει");
                }

                // OtherServer is closed by now; pointing the port back shows that the next call
                // reaches the usual server again, which lists its trucks.
                session.Execute("up");
                session.Tap("button_document_setting_key_communication");
                session.Type("ServerPort", port.ToString());
                Assert.Equal(port.ToString(), Summary("ServerPort"));
                session.Execute("up");
                session.Tap("button_document_setting_route");
                session.Tap("Truck");
                Assert.Contains("ΦΟΡΤΗΓΟ 1 ΑΘΗΝΑ", session.Screen());
                session.Dialog("Ακυρο");
            }
            finally
            {
                // Runs even when an assert fails midway, so later tests talk to the usual server.
                AppFixture.UseServer(port);
            }
        }

        [Fact]
        public void TheCodesAndDefaultsPickedShowTheirLabels()
        {
            // Gives the DefaultService list a row to pick; InsertOrReplace lets the test run again
            // without a duplicate key.
            var service = new Tables.Service { OID = Guid.Parse("05000000-0000-4000-8000-000000000002"), CODE = "02", DESCRIPTION = "ΧΑΛΙ ΧΕΙΡΟΠΟΙΗΤΟ", ENABLED = true, Type = 1, Sort = 2 };
            Helper.dbHelper.db.InsertOrReplace(service);
            Open("button_document_setting_key_storage");
            try
            {
                session.Tap("BarCodeType");
                session.Dialog("CODE-128");
                session.Tap("DefaultService");
                session.Dialog("ΧΑΛΙ ΧΕΙΡΟΠΟΙΗΤΟ");
                session.Dialog("Εντάξει");
                session.Tap("DefaultMonth");
                session.Dialog("Μάρτιος");
                session.Tap("DaysBack");
                session.Dialog("30");
                session.Type("BarCodePrefix", "2024555");

                // "CODE-128" is stored as 4, and "Μάρτιος" as month 3.
                Assert.Equal(4, Settings.BarCodeType);
                Assert.Equal("CODE-128", Summary("BarCodeType"));
                Assert.Equal(service.OID, Settings.DefaultService);
                Assert.Equal("ΧΑΛΙ ΧΕΙΡΟΠΟΙΗΤΟ", Summary("DefaultService"));
                Assert.Equal(3, Settings.DefaultMonth);
                Assert.Equal("Μάρτιος", Summary("DefaultMonth"));
                Assert.Equal(30, Settings.DaysBack);
                Assert.Equal("30", Summary("DaysBack"));
                Assert.Equal("2024555", Settings.BarCodePrefix);
            }
            finally
            {
                Settings.BarCodeType = 2;
                Settings.DefaultService = Guid.Empty;
                Settings.DefaultMonth = 10;
                Settings.DaysBack = 15;
                // Removed rather than set, so later reads of the prefix get whatever a missing key
                // gives.
                Settings.prefs.Edit().Remove("BarCodePrefix").Commit();
            }
        }

        /// <summary>
        /// A default service no longer in the list opens the list with nothing checked, and OK
        /// then keeps it.
        /// </summary>
        [Fact]
        public void OkWithNoServiceCheckedKeepsTheDefaultService()
        {
            // A fresh Guid matches no row in the service table, so the list opens with nothing
            // checked.
            var gone = Guid.NewGuid();
            Settings.DefaultService = gone;
            try
            {
                Open("button_document_setting_key_storage");
                session.Tap("DefaultService");
                session.Dialog("Εντάξει");

                Assert.Equal(gone, Settings.DefaultService);
            }
            finally
            {
                Settings.DefaultService = Guid.Empty;
            }
        }

        [Fact]
        public void ThePairedPrinterIsStoredByNameAndAddress()
        {
            // The bonded-device set is read before the bt command pairs the printer, and it is
            // cleared in the finally.
            var paired = Android.Bluetooth.BluetoothAdapter.DefaultAdapter.BondedDevices;
            session.Execute("bt PRN-58 00:11:22:33:44:55");
            Open("button_document_setting_key_peripherals");
            try
            {
                session.Tap("BarCodeDevice");
                // The bar-code device keeps only the name; the printer pick stores the name and
                // the device address.
                session.Dialog("PRN-58");
                session.Tap("PrinterType");
                session.Dialog("Bluetooth");
                session.Tap("PrinterDevice");
                session.Dialog("PRN-58");

                Assert.Equal("PRN-58", Settings.BarCodeDevice);
                Assert.Equal("Bluetooth", Summary("PrinterType"));
                Assert.Equal("PRN-58", Settings.PrinterDevice);
                Assert.Equal("00:11:22:33:44:55", Settings.PrinterAddress);

                // Opening the screen again shows that the summaries are rebuilt from the stored
                // values.
                session.Execute("up");
                session.Tap("button_document_setting_key_peripherals");
                Assert.Equal("PRN-58", Summary("PrinterDevice"));
                Assert.Equal("00:11:22:33:44:55", Summary("PrinterAddress"));
            }
            finally
            {
                paired.Clear();
                foreach (var key in new[] { "BarCodeDevice", "PrinterType", "PrinterDevice", "PrinterAddress" })
                {
                    Settings.prefs.Edit().Remove(key).Commit();
                }
            }
        }

        [Fact]
        public void TheDocumentNumberAndTheLogoPickedShowInTheirSummaries()
        {
            Open("button_document_setting_key_document");
            try
            {
                // Typed as text and shown as "41"; the finally resets it as the number 0.
                session.Type("LastDocuNum", "41");
                session.Tap("LogoSource");
                session.Dialog("Εταιρία");

                Assert.Equal("41", Summary("LastDocuNum"));
                Assert.Equal("Εταιρία", Summary("LogoSource"));
            }
            finally
            {
                Settings.LastDocuNum = 0;
                Settings.LogoSource = 1;
            }
        }

        [Fact]
        public void TheVivaSettingsOpenFromPaymentsAndUpReturnsThere()
        {
            Open("button_document_setting_key_payments");
            try
            {
                session.Tap("button_document_setting_Viva");
                // Viva is opened from within Payments, so up goes back to Payments and not to the
                // Settings home.
                Assert.Equal(typeof(Fragments.Preferences.Viva), Current);
                session.Type("viva_merchantKey", "M-1001");
                Assert.Equal("M-1001", Summary("viva_merchantKey"));

                session.Execute("up");
                Assert.Equal(typeof(Payments), Current);
            }
            finally
            {
                Settings.viva_merchantKey = "";
            }
        }

        [Fact]
        public void TheMyPosSettingsOpenFromPaymentsAndUpReturnsThere()
        {
            Open("button_document_setting_key_payments");
            // Nothing is stored by this test, so it has no finally.
            session.Tap("button_document_setting_MyPos");
            Assert.Equal(typeof(MyPos), Current);

            session.Execute("up");
            Assert.Equal(typeof(Payments), Current);
        }
    }
}
