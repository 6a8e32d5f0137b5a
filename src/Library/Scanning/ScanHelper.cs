/*
 * Turns scanned barcode text into a twelve-character record key, and works out which barcode
 * format and prefix a scan carries. A prefix table for each device model is built on first use.
 * WitchOf matches a code against it, format and Prefix expose the match, and FixOID uses the
 * format and prefix length to strip the prefix and rebuild the key. Most branches give a
 * four-digit year, a three-digit technician field and a five-digit cycle field. Bad input either
 * shows an error dialog and returns null, or throws from Substring or int.Parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;

namespace AlsaTix.Library.Scanning
{
    internal abstract class ScanHelper
    {

        private static Dictionary<BarcodeFormat, string[]> _ScanPairs;
        /// <summary>
        /// Filled only on the first read. A model not named in the switch leaves the dictionary
        /// empty, so every later lookup finds no match.
        /// </summary>
        private static Dictionary<BarcodeFormat, string[]> ScanPairs
        {
            get
            {
                if (_ScanPairs is null)
                {
                    _ScanPairs = new Dictionary<BarcodeFormat, string[]> { };
                    // On the first three models Ean13 and Ean8 share one entry, so WitchOf tells
                    // them apart by the code's length.
                    switch (DeviceInfo.Model)
                    {
                        case "V2_PRO":
                            _ScanPairs.Add(BarcodeFormat.Code39, new string[] { "]ZB", "]NLA0", "]FNb" });
                            _ScanPairs.Add(BarcodeFormat.Code128, new string[] { "]ZD", "]NLC0", "]FNj" });
                            _ScanPairs.Add(BarcodeFormat.Ean13, new string[] { "]ZA", "]NLE0", "]FNd" });
                            _ScanPairs.Add(BarcodeFormat.Ean8, new string[] { "]ZA", "]NLE4", "]FNg" });
                            break;
                        case "L2-H":
                            _ScanPairs.Add(BarcodeFormat.Code39, new string[] { "]ZB", "]NLA0", "]FNb" });
                            _ScanPairs.Add(BarcodeFormat.Code128, new string[] { "]ZD", "]NLC0", "]FNj" });
                            _ScanPairs.Add(BarcodeFormat.Ean13, new string[] { "]ZA", "]NLE0", "]FNd" });
                            _ScanPairs.Add(BarcodeFormat.Ean8, new string[] { "]ZA", "]NLE4", "]FNg" });
                            break;
                        case "L2":
                            _ScanPairs.Add(BarcodeFormat.Code39, new string[] { "]ZB", "]NLA0", "]FNb" });
                            _ScanPairs.Add(BarcodeFormat.Code128, new string[] { "]ZD", "]NLC0", "]FNj" });
                            _ScanPairs.Add(BarcodeFormat.Ean13, new string[] { "]ZA", "]NLE0", "]FNd" });
                            _ScanPairs.Add(BarcodeFormat.Ean8, new string[] { "]ZA", "]NLE4", "]FNg" });
                            break;
                        // On this model each format has its own first entry, unlike the models
                        // above.
                        case "V2sPLUS_STGL":
                            _ScanPairs.Add(BarcodeFormat.Code39, new string[] { "]SA0", "]NLA0", "]FNb" });
                            _ScanPairs.Add(BarcodeFormat.Code128, new string[] { "]SC0", "]NLC0", "]FNj" });
                            _ScanPairs.Add(BarcodeFormat.Ean13, new string[] { "]SE0", "]NLE0", "]FNd" });
                            _ScanPairs.Add(BarcodeFormat.Ean8, new string[] { "]SE4", "]NLE4", "]FNg" });
                            break;
                    }
                }

                return _ScanPairs;
            }
        }

        /// <summary>
        /// frmt picks the branch. When the code starts with ']', the length of prefix is the number
        /// of leading characters cut away, so prefix must be the one Prefix found for this code.
        /// </summary>
        public static string FixOID(BarcodeFormat frmt, string code, string prefix)
        {
            if (Equals(code, null))
            {
                // A null code gives the current year followed by eight zeros, which is twelve
                // characters.
                return $"{DateTime.Today.Year}00000000";
            }
            else
            {
                string hd;
                int year = DateTime.Today.Year;
                string _year = year.ToString();
                // Used as the technician field by the branches that don't read one from the code.
                string technicos = "000"; // Τεχνικός
                if (frmt == BarcodeFormat.Ean13)
                {
                    if (code.StartsWith("]"))
                    {
                        // Takes the 12 characters after the prefix, dropping the last digit. The
                        // code needs at least the prefix length plus 12 characters.
                        hd = code.Substring(prefix.Length, 12);
                    }
                    else if (!long.TryParse(code, out long check))
                    {
                        string tit = "Αναζήτηση είδους";
                        string msg = $"Ο κωδικός είδους πρέπει να είναι αριθμός ! {code}";
                        Helper.ErrorMessage(tit, msg);
                        hd = null;
                    }
                    else 
                    {
                        // Keeps the first 12 digits, so a numeric code shorter than 12 characters
                        // throws.
                        hd = code.Substring(0, 12);
                    }
                }
                else if (frmt == BarcodeFormat.Code39)
                {
                    if (code.StartsWith("]"))
                    {
                        // The numeric format strings have no effect on string arguments, so only
                        // PadLeft pads. "123" gives the year + "000" + "00123". A code longer than
                        // five characters is kept whole, giving a longer key.
                        hd = string.Format("{0:0000}{1:000}{2:00000}", _year, technicos, code.Substring(prefix.Length, code.Length - prefix.Length).PadLeft(5, '0'));
                    }
                    else
                    {
                        hd = string.Format("{0:0000}{1:000}{2:00000}", _year, technicos, code.PadLeft(5, '0'));
                    }
                }
                else if (frmt == BarcodeFormat.Code128)
                {
                    if(code.StartsWith("]"))
                    {
                        // Strips the prefix and keeps the rest.
                        hd = code.Substring(prefix.Length, code.Length - prefix.Length);
                    }
                    else
                    {
                        hd = code;
                    }
                    // Lengths other than 5, 7, 9 and 10 fall through, and the stripped code is
                    // returned unchanged.
                    switch (hd.Length)
                    {
                        // 911911-00.....
                        case 5:
                            // The code is the cycle on its own: "12345" gives the current year +
                            // "000" + "12345".
                            hd = string.Format("{0:0000}{1:000}{2:000000}", _year, technicos, hd);
                            break;
                        // Ημερολογιακό έτος  Τεχνικός  Κύκλος
                        // 9110911-00.....
                        case 7:
                            // The first two characters are the technician, padded to three, and
                            // the next five are the cycle. "0912345" gives the current year +
                            // "009" + "12345".
                            hd = string.Format("{0}{1}{2}", _year.PadLeft(4, '0'), hd.Substring(0, 2).PadLeft(3, '0'), hd.Substring(2, 5).PadLeft(5, '0'));
                            break;
                        // Ημερολογιακό έτος  Τεχνικός  Κύκλος
                        // 911-20911-00.....
                        case 9:
                            // "240912345" becomes "2024" + "009" + "12345".
                            hd = string.Format("{0}{1}{2}", "20" + hd.Substring(0, 2), hd.Substring(2, 2).PadLeft(3, '0'), hd.Substring(4, 5).PadLeft(5, '0'));
                            break;
                        // 20 Ημερολογιακό έτος  Τεχνικός  Κύκλος
                        // 20-9110911-00.....
                        case 10:
                            // The code carries its own two-digit year: "2400912345" gives "20" +
                            // "24" + "009" + "12345".
                            hd = string.Format("{0}{1}{2}{3}","20", hd.Substring(0, 2).PadLeft(2, '0'), hd.Substring(2, 3).PadLeft(3, '0'), hd.Substring(5, 5).PadLeft(5, '0'));
                            break;
                    }
                }
                else if (frmt == BarcodeFormat.Ean8)
                {
                    string codeYear;
                    if (code.StartsWith("]"))
                    {
                        string number = code.Substring(prefix.Length, code.Length - prefix.Length);
                        // The first two digits are the year after 2000 and the next five are the
                        // cycle, so the eighth digit is dropped. "24123456" gives "2024" + "000" +
                        // "12345". Non-digit year characters make int.Parse throw.
                        codeYear = (2000 + int.Parse(number.Substring(0, 2))).ToString();
                        hd = string.Format("{0}{1}{2:00000}", codeYear, technicos, number.Substring(2, 5));
                    }
                    else
                    {
                        codeYear = (2000 + int.Parse(code.Substring(0, 2))).ToString();
                        hd = string.Format("{0}{1}{2:00000}", codeYear, technicos, code.Substring(2, 5));
                    }
                }
                else if (frmt == BarcodeFormat.Unknown)
                {
                    // No prefix is stripped here. Lengths 5, 7 and 9 follow the Code128 rules, 12
                    // is taken as is, 13 is cut to 12, and any other length gives null without a
                    // message.
                    switch (code.Length)
                    {
                        // 911911-00.....
                        case 5:
                            hd = string.Format("{0:0000}{1:000}{2:00000}", _year, technicos, code);
                            break;
                        // Ημερολογιακό έτος  Τεχνικός  Κύκλος
                        // 9110911-00.....
                        case 7:
                            hd = string.Format("{0}{1}{2}", _year.PadLeft(4, '0'), code.Substring(0, 2).PadLeft(3, '0'), code.Substring(2, 5).PadLeft(5, '0'));
                            break;
                        // Ημερολογιακό έτος  Τεχνικός  Κύκλος
                        // 911-20911-00.....
                        case 9:
                            hd = string.Format("{0}{1}{2}", "20" + code.Substring(0, 2), code.Substring(2, 2).PadLeft(3, '0'), code.Substring(4, 5).PadLeft(5, '0'));
                            break;
                        // καθαρός κωδικός για καρτέλες και συμβόλαια
                        // 20-91109110000000000...
                        case 12:
                            hd = code;
                            break;
                        // καθαρός κωδικός για είδη
                        // 20-9110911000000000...
                        case 13:
                            hd = code.Substring(0, 12);
                            break;
                        default:
                            hd = null;
                            break;
                    }
                }
                else
                {
                    // Any other format shows an error dialog and gives null.
                    string tit = "Αναζήτηση είδους";
                    string msg = $"Ο τύπος γραμμωτού κώδικα δεν αναγνωρίστηκε ! {code}";
                    Helper.ErrorMessage(tit, msg);
                    hd = null;
                }
                return hd;
            }
        }

        /// <summary>
        /// Returns the matched entry's key, or default(BarcodeFormat) when nothing matches.
        /// </summary>
        public static BarcodeFormat format(string code)
        {
            return WitchOf(code).Key;
        }

        static KeyValuePair<BarcodeFormat, string[]> WitchOf(string code)
        {
            // Uses Contains, not StartsWith, so an entry found anywhere in the code selects the
            // format. A code too short for Ean13 is Ean8. A null code throws.
            return ScanPairs.Where(p => p.Value.Any(code.Contains)).FirstOrDefault(p => p.Key != BarcodeFormat.Ean13 || code.Length >= 15);
        }

        /// <summary>
        /// Returns the first string of the matched entry that the code starts with. Because WitchOf
        /// matches with Contains, a code holding a prefix further in still gets a format but a null
        /// prefix. Format Unknown also gives null.
        /// </summary>
        public static string Prefix(string code)
        {
            string result = null;
            KeyValuePair<BarcodeFormat, string[]> kvpair = WitchOf(code);
            if (kvpair.Key != BarcodeFormat.Unknown)
            {
                for (int i = 0; i < kvpair.Value.Length; i++)
                {
                    if (code.StartsWith(kvpair.Value[i]))
                    {
                        result = kvpair.Value[i];
                        break;
                    }
                }
            }
            return result;
        }
    }
}
