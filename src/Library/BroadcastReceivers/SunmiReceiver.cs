/*
 * Turns barcode broadcasts from a built-in scanner into product codes. OnReceive reads the scanned
 * text and detects its barcode format and prefix through the ScanPairs table. It rejects
 * non-numeric input with an error message and rebuilds the digits into a code whose shape depends
 * on format and length, often the four-digit current year, then "000", then a five-digit number.
 * The result and the format are raised through ScanReceived. ScanPairs is built once per receiver
 * from the device model, so on models not listed no pair ever matches and no prefix is stripped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Essentials;

namespace AlsaTix.Library.BroadcastReceivers
{
    [BroadcastReceiver]
    public class SunmiReceiver : BroadcastReceiver
    {
        public static string ACTION_DATA_CODE_RECEIVED = "com.sunmi.scanner.ACTION_DATA_CODE_RECEIVED";
        static string DATA = "data";
        static string SOURCE = "source_byte";
        /// <summary>
        /// Filled lazily by ScanPairs; maps each format to the prefixes the scanner may put before
        /// the digits.
        /// </summary>
        Dictionary<BarcodeFormat, string[]> _ScanPairs;
        public event EventHandler<ScanResultsEventArgs> ScanReceived;

        Dictionary<BarcodeFormat, string[]> ScanPairs
        {
            get
            {
                if (_ScanPairs == null)
                {
                    _ScanPairs = new Dictionary<BarcodeFormat, string[]>();
                    // Models are compared by exact, case-sensitive name, and both groups get the
                    // same four formats and prefix sets.
                    switch (DeviceInfo.Model)
                    {
                        case "V2sPLUS_STGL":
                        case "V2s_STGL":
                        case "V2sNC_EDLA_GL":
                        case "V2_PRO":
                                _ScanPairs.Add(BarcodeFormat.Code39, new[] { "]ZB", "]NLA0", "]FNb" });
                                _ScanPairs.Add(BarcodeFormat.Code128, new[] { "]ZD", "]NLC0", "]FNj" });
                                _ScanPairs.Add(BarcodeFormat.Ean8, new[] { "]ZA", "]NLE4", "]FNg" });
                                _ScanPairs.Add(BarcodeFormat.Ean13, new[] { "]ZA", "]NLE0", "]FNd" });
                            break;

                        case "L2-H":
                                _ScanPairs.Add(BarcodeFormat.Code39, new[] { "]ZB", "]NLA0", "]FNb" });
                                _ScanPairs.Add(BarcodeFormat.Code128, new[] { "]ZD", "]NLC0", "]FNj" });
                                _ScanPairs.Add(BarcodeFormat.Ean8, new[] { "]ZA", "]NLE4", "]FNg" });
                                _ScanPairs.Add(BarcodeFormat.Ean13, new[] { "]ZA", "]NLE0", "]FNd" });
                            break;

                        default:
                            break;
                    }
                }
                return _ScanPairs;

            }
        }
        public override void OnReceive(Context context, Android.Content.Intent intent)
        {
            string TitleError = "Αναζήτηση είδους";
            string MessageErrorEmpty = "";

            string data = intent.GetStringExtra(DATA);
            if (data != null && !string.IsNullOrEmpty(data))
            {
                long n;
                // A failed parse and a value of zero both leave n at 0, so "0000" and "12AB" are
                // rejected alike; parsing also fails for values beyond the range of long.
                long.TryParse(data.Substring(Prefix(data)?.Length ?? 0), out n);
                if (n == 0)
                {
                    MessageErrorEmpty = $"Δεν είναι αριθμός ! {data}";
                    Helper.ErrorMessage(TitleError, MessageErrorEmpty, true);
                    return;
                }
                //Αν το μήκoς των χαρακτήρων είναι μικρότερο του 5 τότε
                //Συμπλήρωσε τον κωδικό του ότι με μήκος 5 χαρακτήρες αριστερά με 0
                if (data.Length < 5)
                {
                    // Short codes become five characters, e.g. "42" turns into "00042", before the
                    // format is detected.
                    data = data.PadLeft(5, '0');
                }

                string gtin = null;
                /* Find barcode */
                var format = this.format(data);

                /* gtin */
                string now = DateTime.Today.Year.ToString();
                // Filler between the year and the five-digit number, giving 4 + 3 + 5 = 12
                // characters.
                string code = "000";
                string StartFrom = Prefix(data);

                switch (format)
                {
                    case BarcodeFormat.Unknown:
                        switch (data.Length)
                        {
                            // E.g. "00042" becomes the four-digit year followed by "000" and
                            // "00042".
                            case 5:
                                gtin = $"{now}{code}{data:00000}";
                                break;
                            // Seven characters are padded to eight, so "1234567" becomes the year
                            // plus "01234567".
                            case 7:
                                gtin = $"{now}{data.PadLeft(8,'0')}";
                                break;
                            case 12:
                                gtin = data.Substring(0, 12);
                                break;
                            // Both 12 and 13 characters keep only the first 12.
                            case 13:
                                gtin = data.Substring(0, 12);
                                break;
                            default:
                                MessageErrorEmpty = $"Ο τύπος γραμμωτού κώδικα δεν αναγνωρίστηκε ! {data}";
                                Helper.ErrorMessage(TitleError, MessageErrorEmpty, true);
                                return;
                        }
                        break;
                    case BarcodeFormat.Code39:
                        if ((StartFrom != null)) 
                        {
                            // Strips the prefix and pads the rest to five, e.g. a prefix plus "42"
                            // gives the year, "000" and "00042".
                            gtin = $"{now}{code}{data.Substring(StartFrom.Length, data.Length - StartFrom.Length).PadLeft(5, '0')}";
                        }
                        else
                        {
                            gtin = $"{now}{code}{data.PadLeft(5, '0')}";
                        }
                        break;
                    case BarcodeFormat.Code128:
                        if ((StartFrom != null))
                        {
                            gtin = data.Substring(StartFrom.Length, data.Length - StartFrom.Length);
                        }
                        else
                        {
                            gtin = data;
                        }
                        // Lengths other than 5, 7 and 9 leave the stripped code unchanged.
                        switch (gtin.Length)
                        {
                            case 5:
                                gtin = $"{now}{code}{gtin:000000}";
                                break;
                            case 7:
                                // E.g. "1912345" gives the year, "019" and "12345".
                                gtin = $"{now.PadLeft(4, '0')}{gtin.Substring(0, 2).PadLeft(3, '0')}{gtin.Substring(2, 5).PadLeft(5, '0')}";
                                break;
                            case 9:
                                // E.g. "991234567" gives "2099", "012" and "34567", so the first
                                // two digits become the year.
                                gtin = $"20{gtin.Substring(0, 2)}{gtin.Substring(2, 2).PadLeft(3, '0')}{gtin.Substring(4, 5).PadLeft(5, '0')}";
                                break;
                        }
                        break;
                    case BarcodeFormat.Ean8:
                        // Needs at least seven characters after the prefix and two leading digits,
                        // or Substring or int.Parse throws. E.g. "1512345" gives "2015", "000" and
                        // "12345".
                        if ((StartFrom != null))
                        {
                            string number = data.Substring(StartFrom.Length, 7);
                            string yy = (2000 + int.Parse(number.Substring(0, 2))).ToString();
                            gtin = $"{yy}{code}{number.Substring(2, 5)}";
                        }
                        else
                        {
                            string yy = (2000 + int.Parse(data.Substring(0, 2))).ToString();
                            gtin = $"{yy}{code}{data.Substring(2, 5)}";

                        }
                        break;
                    case BarcodeFormat.Ean13:
                        {
                            long id = 0L;
                            if ((StartFrom != null))
                            {
                                // Takes the 12 characters after the prefix; a shorter remainder
                                // throws ArgumentOutOfRangeException.
                                gtin = data.Substring(StartFrom.Length, 12);
                            }
                            else
                            {
                                // Without a prefix, the whole text must parse as a long before its
                                // first 12 characters are kept.
                                if (!long.TryParse(data, out id))
                                {
                                    MessageErrorEmpty = $"Ο κωδικός είδους πρέπει να είναι αριθμός ! {data}";
                                    Helper.ErrorMessage(TitleError, MessageErrorEmpty, false);
                                    return;
                                }
                                gtin = data.Substring(0, 12);
                            }
                        }
                        break;
                    default:
                        MessageErrorEmpty = $"Ο τύπος γραμμωτού κώδικα δεν αναγνωρίστηκε ! {data}";
                        Helper.ErrorMessage(TitleError, MessageErrorEmpty, true);
                        return;
                }

                // Subscribers must be attached before a scan arrives, since the event is raised
                // without a null check.
                ScanReceived(this, new ScanResultsEventArgs(new ScanResult(gtin, format)));
            }
        }
        /// <summary>
        /// Returns the index of the prefix's last character. The code must start with a known
        /// prefix, because a null Prefix result throws.
        /// </summary>
        int StartFrom(string code)
        {
            return Prefix(code).Length - 1;
        }
        KeyValuePair<BarcodeFormat, string[]> WitchOf(string code)
        {
            // Ean8 and Ean13 share "]ZA": a code too long for Ean8 is Ean13.
            return (from p in ScanPairs where p.Value.Any(code.Contains) select p).FirstOrDefault(p => p.Key != BarcodeFormat.Ean8 || code.Length < 15);
        }

        /// <summary>
        /// WitchOf matches a prefix anywhere in the code, but only a prefix at the very start is
        /// returned. Otherwise the result is null, as it is for an Unknown key.
        /// </summary>
        string Prefix(string code)
        {
            var pair = WitchOf(code);
            if (pair.Key != BarcodeFormat.Unknown)
            {
                string result = null;
                for (var i = 0; i < pair.Value.Length; i++)
                {
                    if (code.StartsWith(pair.Value[i]))
                    {
                        result = pair.Value[i];
                        break;
                    }
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Uses the same lookup as Prefix, so a format can be found even when no prefix starts the
        /// code.
        /// </summary>
        BarcodeFormat format(string code)
        {
            return WitchOf(code).Key;
        }
    }
    /// <summary>
    /// Carries one ScanResult to ScanReceived subscribers; the result is set once in the
    /// constructor.
    /// </summary>
    public class ScanResultsEventArgs : EventArgs
    {
        public ScanResultsEventArgs(ScanResult result)
        {
            res = result;
        }
        public ScanResult res
        {
            get; private set;
        }
    }
}
