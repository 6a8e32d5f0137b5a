/*
 * Exposes the app's settings as static properties over the application's default shared
 * preferences. Each getter reads one key with a built-in fallback, and each setter opens its own
 * editor, writes that key and commits. Several numbers, the GUID and the date are kept as strings
 * and parsed on every read, so a stored value of the wrong form throws from the getter. A key's
 * stored type must also agree across getter, setter and anything else touching the key, because
 * SharedPreferences throws ClassCastException when a key is read as another type. Two directory
 * properties lazily create and cache photo folders, and HasSizes queries the local database
 * instead of preferences.
 */
using System;
using Android.App;
using Android.Net;
using Android.OS;
using Android.Content;
using Java.IO;
using Android.Runtime;
using System.Linq;
using AlsaTix;
using AndroidX.Preference;
using Xamarin.Essentials;

namespace AlsaTix.Library
{
    /// <summary>
    /// All members are static; the only state is prefs plus the two cached directory handles below,
    /// so the properties are used without an instance.
    /// </summary>
    class Settings
    {
        /// <summary>
        /// Cache for CarpetPhotoDir: null until its first read, then reused for the rest of the
        /// process.
        /// </summary>
        static File _CarpetPhotoDir;
        /// <summary>
        /// Cache for AppPhotoDir, filled on first read in the same way.
        /// </summary>
        static File _AppPhotoDir ;

        /// <summary>
        /// Initialised when the class is first touched, so the application context must already
        /// exist by then; every property below reads and writes through this one instance.
        /// </summary>
        public static ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(global::Android.App.Application.Context);

        #region Server
        public static int dbCleaning
        {
            // Kept as a string and parsed with Convert.ToInt32; the default is the short 1 turned
            // into text, so a fresh install reads 1, while a stored non-numeric string throws
            // FormatException.
            get { return Convert.ToInt32(prefs.GetString("dbCleaning", ((short)1).ToString())); }
            // Commit writes to storage synchronously before returning, so each setter call is one
            // blocking write, and setting several properties in a row makes several separate
            // writes.
            set { prefs.Edit().PutString("dbCleaning", value.ToString()).Commit(); }
        }
        public static string Server
        {
            get { return prefs.GetString("Server", "AlsaTix"); }
            set { prefs.Edit().PutString("Server", value).Commit(); }
        }
        public static string LocalServer
        {
            get { return prefs.GetString("LocalServer", "192.168.1.2"); }
            set { prefs.Edit().PutString("LocalServer", value).Commit(); }
        }
        public static string ServerPort
        {
            get { return prefs.GetString("ServerPort", "80"); }
            set { prefs.Edit().PutString("ServerPort", value).Commit(); }
        }
        public static bool UseLocalConnection
        {
            get { return prefs.GetBoolean("UseLocalConnection", false); }
            set { prefs.Edit().PutBoolean("UseLocalConnection", value).Commit(); }
        }
        #endregion Server
        #region BarCodes and Autocodes
        public static bool AutoCodes
        {
            get { return prefs.GetBoolean("AutoCodes", false); }
            set { prefs.Edit().PutBoolean("AutoCodes", value).Commit(); }
        }
        public static int AutoCodesMethod
        {
            // The value is saved as text and converted back on every read, so the key must stay a
            // string preference; switching the getter to GetInt would throw ClassCastException for
            // values already saved by this setter.
            get { return Convert.ToInt16(prefs.GetString("AutoCodesMethod", "0")); }
            set { prefs.Edit().PutString("AutoCodesMethod", value.ToString()).Commit(); }
        }
        public static string BarCodeDevice
        {
            get { return prefs.GetString("BarCodeDevice", "BS80+5653"); }
            set { prefs.Edit().PutString("BarCodeDevice", value).Commit(); }
        }

        #endregion BarCodes and Autocodes
        #region User

        public static string User
        {
            get { return prefs.GetString("User", "Demo"); }
            set { prefs.Edit().PutString("User", value).Commit(); }
        }
        public static string Password
        {
            get { return prefs.GetString("Password", "Demo"); }
            set { prefs.Edit().PutString("Password", value).Commit(); }
        }
        public static string Theme
        {
            get { return prefs.GetString("Theme", "0"); }
            set { prefs.Edit().PutString("Theme", value).Commit(); }
        }
        public static bool IsLoged
        {
            get { return prefs.GetBoolean("IsLoged", false); }
            set { prefs.Edit().PutBoolean("IsLoged", value).Commit(); }
        }
        public static bool ChooseTruck
        {
            get { return prefs.GetBoolean("ChooseTruck", false); }
            set { prefs.Edit().PutBoolean("ChooseTruck", value).Commit(); }
        }

        public static string Truck
        {
            // Returns the all-zero GUID text until a truck has been saved.
            get { return prefs.GetString("Truck", "00000000-0000-0000-0000-000000000000"); }
            // Truck and TruckDate go into one editor and one commit, so they are saved together;
            // the date text comes from DateTime.ToString in the current culture and carries a
            // midnight time part.
            set { prefs.Edit().PutString("Truck", value).PutString("TruckDate", DateTime.Today.Date.ToString()).Commit(); }
        }
        /// <summary>
        /// Read-only here: its key is written only by the Truck setter, and before that it returns
        /// the fixed default text.
        /// </summary>
        public static string TruckDate
        {
            get { return prefs.GetString("TruckDate", "01-01-2000"); }
        }
        #endregion User
        #region Tracker
        public static bool ShowPrinted
        {
            get { return prefs.GetBoolean("ShowPrinted", false); }
            set { prefs.Edit().PutBoolean("ShowPrinted", value).Commit(); }
        }

        public static bool SendLocation
        {
            get { return prefs.GetBoolean("SendLocation", true); }
            set { prefs.Edit().PutBoolean("SendLocation", value).Commit(); }
        }
        public static int SendLocationInterval
        {
            // Stored as an int, so it is read with GetInt directly instead of being parsed from
            // text; SendLocationDistance below follows the same pattern, and both default to 5.
            get { return prefs.GetInt("SendLocationInterval", 5); }
            set { prefs.Edit().PutInt("SendLocationInterval", value).Commit(); }
        }
        public static int SendLocationDistance
        {
            get { return prefs.GetInt("SendLocationDistance", 5); }
            set { prefs.Edit().PutInt("SendLocationDistance", value).Commit(); }
        }
        public static bool StayOpen
        {
            get { return prefs.GetBoolean("StayOpen", true); }
            set { prefs.Edit().PutBoolean("StayOpen", value).Commit(); }
        }
        #endregion Tracker
        #region tts
        public static bool tts_Enabled
        {
            get { return prefs.GetBoolean("tts_Enabled", true); }
            set { prefs.Edit().PutBoolean("tts_Enabled", value).Commit(); }
        }
        #endregion tts

        #region Documents
        public static bool AutoNumbering
        {
            get { return prefs.GetBoolean("AutoNumbering", false); }
            set { prefs.Edit().PutBoolean("AutoNumbering", value).Commit(); }
        }
        public static bool ContinuousNumbering
        {
            get { return prefs.GetBoolean("ContinuousNumbering", false); }
            set { prefs.Edit().PutBoolean("ContinuousNumbering", value).Commit(); }
        }
        /// <summary>
        /// Computed from the local database on every read rather than from preferences, so each
        /// access runs a query over Helper.dbHelper.Sizes.
        /// </summary>
        public static bool HasSizes
        {
            get
            {
                // Each size row becomes the string form of its OID so it can be compared with the
                // text of Guid.Empty.
                var _SZS = Helper.dbHelper.Sizes.Select(s => s.OID.ToString()).ToArray();
                // False only when Sizes holds exactly one row, the empty placeholder. An empty
                // table, or any other contents, gives true.
                if (_SZS.Count() == 1 && _SZS[0] == Guid.Empty.ToString())
                    return false;
                return true;
            }
        }
        public static int AllowedApps
        {
            get { return Convert.ToInt32(prefs.GetString("AllowedApps", "0")); }
            set { prefs.Edit().PutString("AllowedApps", value.ToString()).Commit(); }
        }
        public static Guid DefaultService
        {
            // Guid.Parse throws FormatException if the stored text is not a GUID; the setter
            // writes Guid.ToString's hyphenated form, which parses back unchanged.
            get { return Guid.Parse(prefs.GetString("DefaultService", "00000000-0000-0000-0000-000000000000")); }
            set { prefs.Edit().PutString("DefaultService", value.ToString()).Commit(); }
        }
        public static short DefaultMonth
        {
            // Kept as text and narrowed with Convert.ToInt16; with nothing stored the default text
            // reads back as 10.
            get { return Convert.ToInt16(prefs.GetString("DefaultMonth", "10")); }
            set { prefs.Edit().PutString("DefaultMonth", value.ToString()).Commit(); }
        }
        public static short AdvanceDiscount
        {
            // Unlike its string-backed neighbours this value is stored as an int; Convert.ToInt16
            // throws OverflowException outside the short range, but the setter only takes a short,
            // so values written through it always fit.
            get { return Convert.ToInt16(prefs.GetInt("AdvanceDiscount", 0)); }
            set { prefs.Edit().PutInt("AdvanceDiscount", value).Commit(); }
        }
        public static bool PrintMonth
        {
            get { return prefs.GetBoolean("PrintMonth", true); }
            set { prefs.Edit().PutBoolean("PrintMonth", value).Commit(); }
        }
        public static string BarCodePrefix
        {
            // With nothing stored, the default is rebuilt on every read from the current
            // four-digit year followed by three zeros, so it follows the calendar until a value is
            // saved.
            get { return prefs.GetString("BarCodePrefix", string.Format("{0}000", DateTime.Today.Year)); }
            set { prefs.Edit().PutString("BarCodePrefix", value.ToString()).Commit(); }
        }
        public static short DaysBack
        {
            get { return Convert.ToInt16(prefs.GetString("DaysBack", "15")); }
            set { prefs.Edit().PutString("DaysBack", value.ToString()).Commit(); }
        }
        #endregion Documents
        #region Views
        public static bool KeepAllways
        {
            get { return prefs.GetBoolean("KeepAllways", true); }
            set { prefs.Edit().PutBoolean("KeepAllways", value).Commit(); }
        }
        public static bool GroupByType
        {
            get { return prefs.GetBoolean("GroupByType", false); }
            set { prefs.Edit().PutBoolean("GroupByType", value).Commit(); }
        }
        public static short TopCategories
        {
            get { return Convert.ToInt16(prefs.GetString("TopCategories", "5")); }
            set { prefs.Edit().PutString("TopCategories", value.ToString()).Commit(); }
        }

        public static short BarCodeType
        {
            // The default is the short 2 written as text, so a fresh install reads 2; LogoSource
            // below works the same way with 1.
            get { return Convert.ToInt16(prefs.GetString("BarCodeType", ((short)2).ToString())); }
            set { prefs.Edit().PutString("BarCodeType", value.ToString()).Commit(); }
        }
        public static short LogoSource
        {
            get { return Convert.ToInt16(prefs.GetString("LogoSource", ((short)1).ToString())); }
            set { prefs.Edit().PutString("LogoSource", value.ToString()).Commit(); }
        }
        /// <summary>
        /// The preference key is spelled BarCodeScenario, unlike the property, so anything reading
        /// the key directly must use that spelling.
        /// </summary>
        public static int BarCodeSchenario
        {
            get { return Convert.ToInt16(prefs.GetString("BarCodeScenario", "0")); }
            set { prefs.Edit().PutString("BarCodeScenario", value.ToString()).Commit(); }
        }
        /// <summary>
        /// Backed by the key AllowDettachPrinted, whose name differs from the property's.
        /// </summary>
        public static bool DettachCode
        {
            get { return prefs.GetBoolean("AllowDettachPrinted", true); }
            set { prefs.Edit().PutBoolean("AllowDettachPrinted", value).Commit(); }
        }
        /// <summary>
        /// Backed by the key AllowAttachPrinted.
        /// </summary>
        public static bool AttachCode
        {
            get { return prefs.GetBoolean("AllowAttachPrinted", true); }
            set { prefs.Edit().PutBoolean("AllowAttachPrinted", value).Commit(); }
        }
        public static long LastDocuNum
        {
            // long.Parse reads the stored text; a non-numeric value throws FormatException.
            get { return long.Parse(prefs.GetString("LastDocuNum", "0")); }
            set { prefs.Edit().PutString("LastDocuNum", value.ToString()).Commit(); }
        }
        public static DateTime LastDay
        {
            // Written with ToShortDateString and read with Convert.ToDateTime, both in the current
            // culture, so the time of day is dropped and the round trip depends on the same
            // culture being in effect for both; the default literal is in year-month-day form.
            get { return System.Convert.ToDateTime(prefs.GetString("LastDay", "2000-01-01")); }
            set { prefs.Edit().PutString("LastDay", value.ToShortDateString()).Commit(); }
        }
        #endregion Views

        #region Printers
        public static string PrinterDevice
        {
            get { return prefs.GetString("PrinterDevice", "Αγνωστος"); }
            set { prefs.Edit().PutString("PrinterDevice", value).Commit(); }
        }
        public static string PrinterAddress
        {
            get { return prefs.GetString("PrinterAddress", "00:00:00:00:00:00"); }
            set { prefs.Edit().PutString("PrinterAddress", value).Commit(); }
        }

        public static bool PrintSums
        {
            get { return prefs.GetBoolean("PrintSums", true); }
            set { prefs.Edit().PutBoolean("PrintSums", value).Commit(); }
        }
        public static bool PrintSizes
        {
            get { return prefs.GetBoolean("PrintSizes", false); }
            set { prefs.Edit().PutBoolean("PrintSizes", value).Commit(); }
        }
        public static bool PrintAllCategories
        {
            get { return prefs.GetBoolean("PrintAllCategories", false); }
            set { prefs.Edit().PutBoolean("PrintAllCategories", value).Commit(); }
        }
        public static bool PrintPrices
        {
            get { return prefs.GetBoolean("PrintPrices", false); }
            set { prefs.Edit().PutBoolean("PrintPrices", value).Commit(); }
        }
        public static bool PrintPricesQR
        {
            get { return prefs.GetBoolean("PrintPricesQR", false); }
            set { prefs.Edit().PutBoolean("PrintPricesQR", value).Commit(); }
        }
        public static bool PrintTerms
        {
            get { return prefs.GetBoolean("PrintTerms", false); }
            set { prefs.Edit().PutBoolean("PrintTerms", value).Commit(); }
        }
        public static bool PrintTermsQR
        {
            get { return prefs.GetBoolean("PrintTermsQR", false); }
            set { prefs.Edit().PutBoolean("PrintTermsQR", value).Commit(); }
        }
        public static bool PrintSignature
        {
            get { return prefs.GetBoolean("PrintSignature", false); }
            set { prefs.Edit().PutBoolean("PrintSignature", value).Commit(); }
        }
        public static bool CleanBefore
        {
            get { return prefs.GetBoolean("CleanBefore", true); }
            set { prefs.Edit().PutBoolean("CleanBefore", value).Commit(); }
        }
        public static bool CheckBefore
        {
            get { return prefs.GetBoolean("CheckBefore", true); }
            set { prefs.Edit().PutBoolean("CheckBefore", value).Commit(); }
        }
        public static bool InvertLogoColors
        {
            get { return prefs.GetBoolean("InvertLogoColors", true); }
            set { prefs.Edit().PutBoolean("InvertLogoColors", value).Commit(); }
        }
        public static int LogoHeigth
        {
            // Parsed from text with int.Parse, so a non-numeric stored value throws
            // FormatException; LogoWidth below is handled the same way.
            get { return int.Parse(prefs.GetString("LogoHeigth", "256")); }
            set { prefs.Edit().PutString("LogoHeigth", value.ToString()).Commit(); }
        }
        public static int LogoWidth
        {
            get { return int.Parse(prefs.GetString("LogoWidth", "390")); }
            set { prefs.Edit().PutString("LogoWidth", value.ToString()).Commit(); }
        }
        public static bool PrintLogo
        {
            get { return prefs.GetBoolean("PrintLogo", true); }
            set { prefs.Edit().PutBoolean("PrintLogo", value).Commit(); }
        }
        public static bool LogoContainsDetails
        {
            get { return prefs.GetBoolean("LogoContainsDetails", true); }
            set { prefs.Edit().PutBoolean("LogoContainsDetails", value).Commit(); }
        }
        public static bool PrintAdvertisement
        {
            // Backed by the shorter key PrintAdv.
            get { return prefs.GetBoolean("PrintAdv", true); }
            set { prefs.Edit().PutBoolean("PrintAdv", value).Commit(); }
        }

        #endregion Printers
        #region PhotoDir
        /// <summary>
        /// On first read this builds a Carpets folder inside the app-specific external DCIM
        /// directory, creates it if absent and caches the handle; later reads return the cached
        /// handle without checking that the folder still exists.
        /// </summary>
        public static File CarpetPhotoDir
        {
            get
            {
                // True only until the cache is filled, so the directory lookup runs once per
                // process.
                if (Object.Equals(_CarpetPhotoDir, null))
                {
                    _CarpetPhotoDir = new File(global::Android.App.Application.Context.GetExternalFilesDir(global::Android.OS.Environment.DirectoryDcim), "Carpets");
                    if (!_CarpetPhotoDir.Exists())
                    {
                        // Mkdirs also creates any missing parent folders.
                        _CarpetPhotoDir.Mkdirs();
                    }
                }
                return _CarpetPhotoDir;
            }
        }
        /// <summary>
        /// Same lazy pattern as CarpetPhotoDir with a Receipts folder, under the same parent
        /// directory.
        /// </summary>
        public static File AppPhotoDir
        {
            get
            {
                if (Object.Equals(_AppPhotoDir, null))
                {
                    _AppPhotoDir = new File(global::Android.App.Application.Context.GetExternalFilesDir(global::Android.OS.Environment.DirectoryDcim), "Receipts");
                    if (!_AppPhotoDir.Exists())
                    {
                        _AppPhotoDir.Mkdirs();
                    }
                }
                return _AppPhotoDir;
            }
        }
        #endregion PhotoDir

        #region Network
        public static int Accuracy
        {
            // Kept as text and parsed with Convert.ToInt32; reads 0 when nothing is stored.
            get { return Convert.ToInt32(prefs.GetString("Accuracy", 0.ToString())); }
            set { prefs.Edit().PutString("Accuracy", value.ToString()).Commit(); }
        }
        #endregion Network

        #region VIVA
        public static string viva_merchantKey
        {
            get { return prefs.GetString("viva_merchantKey", ""); }
            set { prefs.Edit().PutString("viva_merchantKey", value).Commit(); }
        }
        public static string viva_secret
        {
            get { return prefs.GetString("viva_secret", ""); }
            set { prefs.Edit().PutString("viva_secret", value).Commit(); }
        }
        public static bool viva_show_transaction_result
        {
            get { return prefs.GetBoolean("viva_show_transaction_result", true); }
            set { prefs.Edit().PutBoolean("viva_show_transaction_result", value).Commit(); }
        }
        public static bool viva_show_receipt
        {
            get { return prefs.GetBoolean("viva_show_receipt", true); }
            set { prefs.Edit().PutBoolean("viva_show_receipt", value).Commit(); }
        }
        public static bool viva_show_rating
        {
            get { return prefs.GetBoolean("viva_show_rating", true); }
            set { prefs.Edit().PutBoolean("viva_show_rating", value).Commit(); }
        }
        public static bool viva_withInstallments
        {
            get { return prefs.GetBoolean("viva_withInstallments", false); }
            set { prefs.Edit().PutBoolean("viva_withInstallments", value).Commit(); }
        }
        public static int viva_preferredInstallments
        {
            get { return prefs.GetInt("viva_preferredInstallments", 2); }
            set { prefs.Edit().PutInt("viva_preferredInstallments", value).Commit(); }
        }
        #endregion VIVA

        #region Pickup Dates
        public static int DaysBefore
        {
            // Stored as an int.
            get { return prefs.GetInt("DaysBefore", 0); }
            set { prefs.Edit().PutInt("DaysBefore", value).Commit(); }
        }
        public static int DaysAfter
        {
            get { return prefs.GetInt("DaysAfter", 15); }
            set { prefs.Edit().PutInt("DaysAfter", value).Commit(); }
        }
        public static bool ShowOther
        {
            get { return prefs.GetBoolean("ShowOther", true); }
            set { prefs.Edit().PutBoolean("ShowOther", value).Commit(); }
        }
        #endregion Pickup Dates

    }
}
