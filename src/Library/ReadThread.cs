/*
 * Reads barcode scans from a stream on a background Java thread and turns each chunk into an
 * event. Run reads up to 1024 bytes at a time, decodes them as UTF-8, drops single-letter chunks
 * and raises StreamRead with a StreamReadEventArgs built from the rest. That constructor either
 * takes the format and CodeID from a known prefix, or guesses the format from the cleaned length
 * and derives a twelve-digit FullID from the year and digits. GetScanResult classifies a value by
 * its length into a ScanResult without raising events.
 */
using Android.Bluetooth;
using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace AlsaTix.Library
{
    public class ReadThread : Java.Lang.Thread
    {
        Stream input;
        Java.Lang.Object Parent;
        public ReadThread(Java.Lang.Object Parent, Stream input)
        {
            this.input = input;
            this.Parent = Parent;
        }
        public class StreamReadEventArgs : EventArgs
        {

            /// <summary>
            /// Stays null in three cases: when a prefix decided the format, for Code128 input that
            /// is not seven or nine digits, and for non-numeric Ean8 input.
            /// </summary>
            public string FullID;
            public string FullData { get; private set; }

            public BarcodeFormat Format { get; private set; }

            public string CodeID { get; private set; }

            /// <summary>
            /// af and each CodeIDs row are parallel, and the matched prefix's position in its row
            /// picks the format, so "b" and "K" both mean Code39. The lowercase row is tried first,
            /// and "FF" comes before "F", so an "FF..." scan gives Ean8, not Ean13.
            /// </summary>
            BarcodeFormat[] af = new[] { BarcodeFormat.Ean8, BarcodeFormat.Ean13, BarcodeFormat.Code128, BarcodeFormat.Code39 };
            string[][] CodeIDs = new[] { new[] { "g", "d", "j", "b" }, new[] { "FF", "F", "M", "K" } };


            public StreamReadEventArgs(Java.Lang.Object Parent, string Data)
            {
                // A lone letter sets only FullData and leaves the other members at their defaults;
                // Run filters such chunks out, so only direct callers reach this path.
                if (Data.Length == 1 && System.Text.RegularExpressions.Regex.IsMatch(Data, "^[a-zA-Z]+$"))
                {
                    FullData = Data;
                    return;
                }
                FullData = Data;
                Format = BarcodeFormat.Unknown;
                foreach (string[] m_CodeIDs in CodeIDs)
                {
                    foreach (string c in m_CodeIDs)
                    {
                        // Prefixes are matched on the raw data, e.g. "d4006381333931\r\n" gives
                        // Ean13, CodeID "d" and CleanData "4006381333931".
                        if (Data.StartsWith(c))
                        {
                            Format = af[Array.IndexOf(m_CodeIDs, c)];
                            CodeID = c;

                            CleanData = Data.Substring(CodeID.Length).Replace("\r", "").Replace("\n", "").Replace("*", "");
                            break;
                        }
                    }

                    if (Format != BarcodeFormat.Unknown)
                        break;
                }

                
                // Reached only when no prefix matched. Lengths 0, 1, 11 and over 13 map to no
                // format and get the fixed default FullID.
                if (Format == BarcodeFormat.Unknown)
                {
                    CleanData = Data.Replace("\r", "").Replace("\n", "").Replace("*", "");

                    switch (CleanData.Length)
                    {
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                            Format = BarcodeFormat.Code39;
                            break;
                        case 7:
                            Format = BarcodeFormat.Code128;
                            break;
                        case 8:
                            Format = BarcodeFormat.Ean8;
                            break;
                        case 9:
                        case 10:
                            Format = BarcodeFormat.Code128;
                            break;
                        case 12:
                        case 13:
                            Format = BarcodeFormat.Ean13;
                            break;
                        default:
                            Format = BarcodeFormat.Unknown;
                            break;
                    }

                    switch (Format)
                    {
                        case BarcodeFormat.Code39:
                        {
                                string Collaborator = "000";
                                long num = 0;
                            
                                // When the text parses as a number, at most its five leading
                                // digits are kept, e.g. "123456" gives 12345 and a FullID of the
                                // year plus "00012345". Letters keep num at 0, giving the year
                                // plus eight zeros.
                                if (int.TryParse(Data.Replace("\r", "").Replace("\n", "").Replace("*", ""), out int _num))
                                    num = (CleanData.Length <= 5) ? Convert.ToInt64(CleanData) : Convert.ToInt64(CleanData.Substring(0, 5));
                                
                                FullID = BuildCode(Collaborator, num).ToString();
                                break;
                        }
                        // A nine-digit value splits into year, group and number, e.g. "241212345"
                        // becomes "20"+"24", "012" and "12345", i.e. "202401212345".
                        case BarcodeFormat.Code128: 
                        {
                            // Seven digits get the current year prepended, e.g. in 2024 "1212345"
                            // becomes "202401212345". Lengths 8 and 10, and letters, leave FullID
                            // null.
                            if (CleanData.Length == 7 && int.TryParse(CleanData, out _))   
                                FullID = string.Format("{0:0000}{1:000}{2:00000}", DateTime.Today.Year, Convert.ToInt32(CleanData.Substring(0, 2)), Convert.ToInt32(CleanData.Substring(2, 5)));
                            else if (CleanData.Length == 9 && int.TryParse(CleanData, out _))
                                FullID = string.Format("20{0:00}{1:000}{2:00000}", Convert.ToInt32(CleanData.Substring(0, 2)), Convert.ToInt32(CleanData.Substring(2, 2)), Convert.ToInt32(CleanData.Substring(4, 5)));

                            break;
                        }
                        case BarcodeFormat.Ean8:
                         {
                            // The middle group is fixed at zero, e.g. "24123456" becomes
                            // "202400012345"; the eighth digit is dropped. Letters leave FullID null.
                            if (int.TryParse(CleanData, out _))
                                FullID = string.Format("20{0:00}{1:000}{2:00000}", Convert.ToInt32(CleanData.Substring(0, 2)), 0, Convert.ToInt32(CleanData.Substring(2, 5)));
                            break;
                         }
                        // Keeps the first twelve characters, which drops a thirteenth digit; the
                        // characters are not checked to be digits.
                        case BarcodeFormat.Ean13:
                         {
                            FullID = CleanData.Substring(0, 12);
                            break;
                         }
                       default :
                        {
                            FullID = string.Format("200000000000");
                            break;
                        }
                    }
              
                }
            }

            /// <summary>
            /// Joins the year, the trimmed Collaborator and code padded to five digits, then parses
            /// the result; the numeric format specifiers do not pad the two strings. A parse
            /// failure, such as a non-digit Collaborator, shows an error and returns
            /// Int64.MinValue.
            /// </summary>
            public long BuildCode(string Collaborator, long code)
            {
                long R = Int64.MinValue;
                try
                {
                    string _y = DateTime.Today.Year.ToString();
                    string _c = Collaborator.TrimStart().TrimEnd();
                    R = Convert.ToInt64(string.Format("{0:0000}{1:000}{2:00000}", _y, _c, code));
                }
                catch (System.Exception ex)
                {
                    Helper.ErrorMessage("", ex.Message, false);
                }
                return R;
            }
            /// <summary>
            /// Null only for single-letter input; otherwise the text without CR, LF, '*' and any
            /// matched prefix.
            /// </summary>
            public string CleanData { get; private set; }
        }

        public delegate void StreamReadEventHandler(object sender, StreamReadEventArgs e);
        public event StreamReadEventHandler StreamRead;

        /// <summary>
        /// Handlers run synchronously on the reader thread, so the next Read waits until they
        /// return.
        /// </summary>
        protected void OnStreamRead(StreamReadEventArgs e)
        {
            if (StreamRead != null)
                StreamRead(this, e);
        }
        public override void Run()
        {
            // Reading stops at the end of the stream or when an IOException is thrown.
            base.Run();
            // Each Read result counts as one scan. A code split across two reads raises two
            // events, and two codes in one read raise one event.
            var buffer = new byte[1024];

            while (true)
            {
                try
                {
                    int bytes = this.input.Read(buffer, 0, buffer.Length);
                    // Zero bytes means end of stream. Only Java.IO.IOException is caught, so other
                    // exceptions escape Run.
                    if (bytes == 0)
                        break;

                    string read_data = System.Text.Encoding.UTF8.GetString(buffer, 0, bytes); 
                    if (read_data.Length != 1 || !System.Text.RegularExpressions.Regex.IsMatch(read_data, "^[a-zA-Z]+$"))
                    {
                        OnStreamRead(new StreamReadEventArgs(Parent, read_data));
                    }

                }
                catch (Java.IO.IOException ex)
                {
                    Console.WriteLine(String.Format("ΣΦΑΛΜΑ :{0}", ex.Message));
                    break;
                }

            }

        }

        /// <summary>
        /// Removes CR, LF and '*', then at most one prefix, trying chars[0] before chars[1]; chars
        /// needs at least two entries.
        /// </summary>
        String Striped(string v, String[] chars)
        {
            String x = v.Replace("\r", "").Replace("\n", "").Replace("*", "");
            if (x.StartsWith(chars[0]))
                x = x.Substring(chars[0].Length, x.Length - chars[0].Length);
            else if (x.StartsWith(chars[1]))
                x = x.Substring(chars[1].Length, x.Length - chars[1].Length);

            return x;

        }

        /// <summary>
        /// Only input that parses as a long yields a result; otherwise null. The default keeps the
        /// whole cleaned value.
        /// </summary>
        public ScanResult GetScanResult(String value)
        {
            ScanResult sr = null;

            String _v = value.Replace("\r", "").Replace("\n", "").Replace("*", "");

            long n;
            // long.TryParse also accepts a leading sign or surrounding spaces, which count toward
            // the length; more than 19 digits overflow and yield null.
            bool isNumeric = long.TryParse(_v, out n);
            if (isNumeric)
            {
                // Known lengths keep a leading part, e.g. "1234567" gives "12345" as Code39; other
                // lengths keep the whole value as Code39.
                switch (_v.Length)
                {
                    case 7: sr = new ScanResult(_v.Substring(0, 5), BarcodeFormat.Code39); break;
                    case 15: sr = new ScanResult(_v.Substring(0,7), BarcodeFormat.Ean8); break;
                    case 11: sr = new ScanResult(_v.Substring(0, 9), BarcodeFormat.Code128); break;
                    case 13: sr = new ScanResult(_v.Substring(0, 12), BarcodeFormat.Ean13); break;
                    default: sr = new ScanResult(_v, BarcodeFormat.Code39); break;
                }
            }
            else
              return sr;

            return sr;
        }

    }
}
