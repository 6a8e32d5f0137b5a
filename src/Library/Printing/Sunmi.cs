/*
 * Builds printed receipts and daily reports on a printer reached through an Android bound service,
 * using one shared instance whose constructor starts and binds that service through the static
 * connection connService. Each public Print method wraps its printer calls in a Runnable handed to
 * ThreadPoolManager. Inside that Runnable it checks connService.Service, shows a message when it
 * is null, and otherwise calls PrinterInit followed by a run of text, raw-byte, bitmap and QR-code
 * calls. The nested Document class loads one appointment and its non-canceled incoming lines from
 * the SQLite database, and PrintDocument prints it section by section in a fixed order. The report
 * methods query today's appointments directly and print fixed-width rows followed by totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Runnable = Java.Lang.Runnable;
using System.Text;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Snackbar;

using Woyou.Aidlservice.Jiuiv5;
using AlsaTix.Data.Templates;
using AlsaTix.Data.Tables;

using AlsaTix.Library.Data;
using SQLite;
using Application = Android.App.Application;


namespace AlsaTix.Library.Printing
{
    /// <summary>
    /// Only one instance exists: the static initializer creates it and getInstance returns it,
    /// since the constructor is private. Every instance method prints through the static
    /// connService, and Dispose unbinds that same connection.
    /// </summary>
    class Sunmi : IDisposable
    {
        /// <summary>
        /// Static, and declared above the static printer field. Static initializers run in text
        /// order, so connService already exists when the constructor's initPrinter binds to it.
        /// Moving printer above this field would hand a null connection to BindService.
        /// </summary>
        private static WoyouServiceConnection connService = new WoyouServiceConnection();

        /// <summary>
        /// Holds one appointment (App) and its incoming lines (Inc), both read once in the
        /// constructor, so an existing instance does not see later database changes. Each public
        /// Print method writes one section of the receipt to the service it is given. PrintDocument
        /// decides which sections run and in what order.
        /// </summary>
        class Document
        {
            private Guid oid;
            private long num;
            /// <summary>
            /// Public so that PrintDocument can reach the customer and the document type for the QR
            /// and terms sections. Find returns null when no appointment has the key, and of all
            /// the sections only PrintLogo checks for that.
            /// </summary>
            public AlsaTix.Data.Tables.Appointment App;
            /// <summary>
            /// Only lines whose Canceled flag is false, in the order the query returns them.
            /// PrintBody and PrintSpecialItems sort a copy by Carpet, while PrintPrices and
            /// BodyDetailed walk this stored order.
            /// </summary>
            private List<AlsaTix.Data.Tables.Incoming> Inc;

            /// <summary>
            /// Separator text chosen by device model, so the length of the rule can follow the
            /// model. One listed model string gets a longer dash run, and the other listed model
            /// and any unknown model both get the shorter one. It ends in CR LF, so every use
            /// starts a new line.
            /// </summary>
            string Line
            {
                get
                {
                    string ret = "";
                    switch (Xamarin.Essentials.DeviceInfo.Model)
                    {
                        case "V2_PRO":
                            ret = "--------------------------------------\r\n";
                            break;
                        case "V2sPLUS_STGL":
                            ret = "-----------------------------------------------\r\n";
                            break;
                        default:
                            ret = "--------------------------------------\r\n";
                            break;
                    }


                    return ret;
                }
            }
            /// <summary>
            /// Sets alignment 0 before printing the rule. Any section that ends with PrintLine
            /// therefore leaves alignment at 0 for whatever comes next, unless the caller sets it
            /// again. Font size 20 is fixed here and does not depend on earlier size calls.
            /// </summary>
            void PrintLine(IWoyouService Service, ICallback callback)
            {
                Service.SetAlignment(0, callback);
                Service.PrintTextWithFont(Line, "", 20, callback);
            }
            /// <summary>
            /// sqlite-net Find returns null instead of throwing when the key is missing. The
            /// Incoming query filters on oid itself, so it does not depend on App having been
            /// found.
            /// </summary>
            public Document(Guid OID)
            {
                oid = OID;
                App = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Appointment>(oid);
                Inc = Helper.dbHelper.db.Table<AlsaTix.Data.Tables.Incoming>().Where(i => i.Appointment == oid && i.Canceled == false).ToList();
            }
            /// <summary>
            /// Picks a logo from the company, branch, collaborator or advertisement reached through
            /// the appointment's customer, according to Settings.LogoSource. With
            /// Settings.LogoContainsDetails set it converts the Icon_wcd bytes, otherwise Icon, and
            /// either way it passes Settings.InvertLogoColors. Nothing prints when App is null,
            /// when the chosen row is missing, when the source value matches no case, or when the
            /// conversion gives null.
            /// </summary>
            public void PrintLogo(IWoyouService Service, ICallback callback)
            {
                if (!object.Equals(App, null))
                {
                    // The customer, branch and company are looked up before the switch, and their
                    // fields are read without checks, so the customer and the branch rows must
                    // exist even when the chosen source is the collaborator or the advertisement.
                    AlsaTix.Data.Tables.Customer cust = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Customer>(App.Customer);

                    AlsaTix.Data.Tables.Branch branch = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Branch>(cust.Branch);
                    AlsaTix.Data.Tables.Company comp = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Company>(branch.Company);
                    AlsaTix.Data.Tables.Advertisement adv = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Advertisement>(cust.Advertisement);

                    Bitmap logo = null;

                    // Both switches have the same four cases and differ only in which byte field
                    // is converted, so a new source has to be added to both.
                    if (Settings.LogoContainsDetails)
                    {
                        switch ((LogoSource)Settings.LogoSource)
                        {
                            case LogoSource.Company:
                                if (!object.Equals(comp, null))
                                    logo = ImageHelper.convertByteArrayToBitmap(comp.Icon_wcd, Settings.InvertLogoColors);
                                break;
                            case LogoSource.Branch:
                                if (!object.Equals(branch, null))
                                    logo = ImageHelper.convertByteArrayToBitmap(branch.Icon_wcd, Settings.InvertLogoColors);
                                break;
                            case LogoSource.Collaborator:
                                AlsaTix.Data.Tables.Collaborator col = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Collaborator>(cust.Collaborator);
                                if (!object.Equals(col, null))
                                    logo = ImageHelper.convertByteArrayToBitmap(col.Icon_wcd, Settings.InvertLogoColors);
                                break;
                            case LogoSource.Advertisement:
                                AlsaTix.Data.Tables.Advertisement ad = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Advertisement>(cust.Advertisement);
                                if (!object.Equals(ad, null))
                                    logo = ImageHelper.convertByteArrayToBitmap(ad.Icon_wcd, Settings.InvertLogoColors);
                                break;
                            default: break;
                        }
                    }
                    else
                    {
                        switch ((LogoSource)Settings.LogoSource)
                        {
                            case LogoSource.Company:
                                if (!object.Equals(comp, null))
                                    logo = ImageHelper.convertByteArrayToBitmap(comp.Icon, Settings.InvertLogoColors);
                                break;
                            case LogoSource.Branch:
                                if (!object.Equals(branch, null))
                                    logo = ImageHelper.convertByteArrayToBitmap(branch.Icon, Settings.InvertLogoColors);
                                break;
                            case LogoSource.Collaborator:
                                AlsaTix.Data.Tables.Collaborator col = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Collaborator>(cust.Collaborator);
                                if (!object.Equals(col, null))
                                    logo = ImageHelper.convertByteArrayToBitmap(col.Icon, Settings.InvertLogoColors);
                                break;
                            case LogoSource.Advertisement:
                                AlsaTix.Data.Tables.Advertisement ad = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Advertisement>(cust.Advertisement);
                                if (!object.Equals(ad, null))
                                    logo = ImageHelper.convertByteArrayToBitmap(ad.Icon, Settings.InvertLogoColors);
                                break;
                            default: break;
                        }

                    }

                    // The two line feeds follow only a printed logo, so when there is no logo the
                    // next section starts right away.
                    if (!object.Equals(logo, null))
                    {
                        Service.PrintBitmap(logo, callback);
                        Service.LineWrap(2, callback);
                    }
                }
            }
            /// <summary>
            /// Prints the company block. The profession and title lines sit between the opening and
            /// closing raw sequences, and they are followed by the address, the optional phones,
            /// the VAT and tax office line, and a separator. Every row in the Customer, Branch,
            /// Company chain, plus the profession and the tax office, must exist because their
            /// fields are read unguarded. A missing row throws, and the catch passes the exception
            /// on unchanged to PrintDocument.
            /// </summary>
            public void PrintFirm(IWoyouService Service, ICallback callback)
            {
                try
                {
                    AlsaTix.Data.Tables.Customer cust = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Customer>(App.Customer);
                    AlsaTix.Data.Tables.Branch branch = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Branch>(cust.Branch);
                    AlsaTix.Data.Tables.Company comp = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Company>(branch.Company);
                    AlsaTix.Data.Tables.Profession prof = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Profession>(comp.proffession);
                    AlsaTix.Data.Tables.TaxOffice taxoff = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.TaxOffice>(comp.taxoffice);
                    AlsaTix.Data.Tables.Advertisement adv = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Advertisement>(cust.Advertisement);

                    // The three-byte sequence ending in 1 goes before the headline lines and the
                    // matching one ending in 0 goes after them. The same pair brackets headings
                    // throughout this class, so every opening send needs its closing send or the
                    // setting stays on for the following text.
                    Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x01 }, callback);
                    // Font sizes step down from 38 to 32, and later to 28 and 24, so the
                    // profession and the title print largest.
                    Service.PrintTextWithFont(prof.DESCRIPTION + "\r\n", "", 38, callback);
                    Service.PrintTextWithFont(comp.title + "\r\n", "", 32, callback);
                    Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x00 }, callback);

                    Service.PrintTextWithFont(comp.address + "\r\n", "", 28, callback);
                    // Phones print only when neither the advertisement header nor the advertiser's
                    // own headers are in use. A customer without an advertisement has no headers.
                    if (!Settings.PrintAdvertisement && adv?.PrintHeaders != true)
                    {
                        Service.PrintTextWithFont(comp.phone1 + "\r\n", "", 28, callback);
                        Service.PrintTextWithFont(comp.phone2 + "\r\n", "", 24, callback);
                    }
                    // The label text is fixed. Only comp.vat and the tax office description vary,
                    // and the tax office row must exist.
                    Service.PrintTextWithFont(string.Format("ΑΦΜ:{0}-ΔΟΥ:{1}", comp.vat, taxoff.DESCRIPTION) + "\r\n", "", 24, callback);
                    PrintLine(Service, callback);
                }
                catch (Exception) { throw; }
            }
            /// <summary>
            /// Prints the advertisement header only when the customer's advertisement exists and
            /// its PrintHeaders is true. The null-conditional turns a missing advertisement into
            /// "nothing printed". PrintDocument calls this first, above any logo, when
            /// Settings.PrintAdvertisement is set.
            /// </summary>
            public void PrintAdv(IWoyouService Service, ICallback callback)
            {
                try
                {
                    AlsaTix.Data.Tables.Customer cust = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Customer>(App.Customer);
                    AlsaTix.Data.Tables.Advertisement adv = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Advertisement>(cust.Advertisement);
                    if (adv?.PrintHeaders == true)
                    {
                        Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x01 }, callback);
                        Service.PrintTextWithFont(adv.DESCRIPTION + "\r\n", "", 40, callback);
                        Service.PrintTextWithFont(adv.Header1 + "\r\n", "", 26, callback);
                        Service.PrintTextWithFont(adv.Header2 + "\r\n", "", 26, callback);
                        Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x00 }, callback);
                    }
                }
                catch (Exception) { throw; }
            }
            /// <summary>
            /// Prints the document type title, a fixed note line, the date and time, the series
            /// code with the appointment number, and the truck plate. The truck key comes from
            /// Settings.Truck, which Guid.Parse must accept or a FormatException ends the receipt.
            /// The Serie row must exist because se.CODE is read without a check.
            /// </summary>
            public void PrintHeader(IWoyouService Service, ICallback callback)
            {
                try
                {
                    AlsaTix.Data.Tables.Truck tr = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Truck>(Guid.Parse(Settings.Truck));
                    AlsaTix.Data.Tables.Serie se = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Serie>(tr.Serie);
                    AlsaTix.Data.Tables.DocumentType dt = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.DocumentType>(tr.ReceiptType);

                    if (!object.Equals(dt, null))
                    {
                        // The title line is skipped when the truck's ReceiptType matches no
                        // DocumentType row, and the rest of the header still prints.
                        Service.PrintTextWithFont(dt.DESCRIPTION + "\r\n", "", 26, callback);
                    }
                    Service.PrintTextWithFont("( Παραλαβή προς επεξεργασία )\r\n", "", 26, callback);
                    // The date comes from App.DoDate with an abbreviated day name, but the time is
                    // DateTime.Now at printing. A reprint of the same appointment therefore shows
                    // a different time.
                    Service.PrintTextWithFont(App.DoDate.ToString("ddd dd/MM/yyyy") + " " + DateTime.Now.ToString("HH:mm") + "\r\n", "", 26, callback);
                    string number = "";
                    // ContinuousNumbering prints the whole number, padded to five digits but never
                    // cut: 42 gives "00042" and 1234567 stays "1234567".
                    if (Settings.ContinuousNumbering)
                    {
                        number = App.Number.ToString().PadLeft(5, '0');
                    }
                    else
                    {
                        // Only the last three digits, padded to five: 12345 becomes "345" and then
                        // "00345".
                        number = (App.Number % 1000).ToString().PadLeft(5, '0');
                    }
                    Service.PrintTextWithFont("Σειρά:" + se.CODE + " No : " + number + "\r\n", "", 26, callback);
                    if (!object.Equals(tr, null))
                    {
                        Service.PrintTextWithFont("Οχημα : " + tr.Plate + "\r\n", "", 26, callback);
                    }
                    PrintLine(Service, callback);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Prints the customer's name, address and region, then extra tax details for wholesale
            /// customers, then the phones. When the appointment has a delivery address, a titled
            /// block with that address name follows. When the customer row is missing the whole
            /// block is skipped, but the closing separator still prints.
            /// </summary>
            public void PrintCustomer(IWoyouService Service, ICallback callback)
            {
                try
                {
                    AlsaTix.Data.Tables.Customer cust = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Customer>(App.Customer);
                    if (!object.Equals(cust, null))
                    {
                        // The Region row must exist, because its description is printed without a
                        // check.
                        AlsaTix.Data.Tables.Region reg = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Region>(cust.Region);

                        Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x01 }, callback);
                        // FirstName is optional. A null or empty first name prints just LastName
                        // followed by one space.
                        Service.PrintTextWithFont(cust.LastName + " " + (string.IsNullOrEmpty(cust.FirstName) ? "" : cust.FirstName) + "\r\n", "", 26, callback);
                        Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x00 }, callback);
                        Service.PrintTextWithFont(cust.Address + "\r\n", "", 26, callback);
                        Service.PrintTextWithFont(reg.DESCRIPTION + "\r\n", "", 26, callback);
                        // Only wholesale customers print profession, VAT and tax office, and for
                        // them both the Profession and the TaxOffice rows must exist.
                        if (cust.Wholesale)
                        {
                            AlsaTix.Data.Tables.Profession profession = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Profession>(cust.Profession);
                            AlsaTix.Data.Tables.TaxOffice taxoffice = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.TaxOffice>(cust.TaxOffice);
                            Service.PrintTextWithFont(profession.DESCRIPTION + "\r\n", "", 26, callback);
                            Service.PrintTextWithFont(cust.Vat + "\r\n", "", 26, callback);
                            Service.PrintTextWithFont(taxoffice.DESCRIPTION + "\r\n", "", 26, callback);
                        }
                        // Both phones share one line separated by a space, so a missing phone
                        // leaves the other one alone with a stray space.
                        Service.PrintTextWithFont(cust.HomePhone + " " + cust.MobilePhone + "\r\n", "", 26, callback);
                        // Guid.Empty means there is no separate delivery address. Any other value
                        // must match an Address row, since add.Name is read directly.
                        if (App.DeliveryAddress != System.Guid.Empty)
                        {
                            PrintLine(Service, callback);
                            AlsaTix.Data.Tables.Address add = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Address>(App.DeliveryAddress);
                            Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x01 }, callback);
                            Service.PrintTextWithFont("Διεύθυνση παραλαβής\r\n", "", 26, callback);
                            Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x00 }, callback);
                            Service.PrintTextWithFont(add.Name + "\r\n", "", 26, callback);
                        }
                    }
                    PrintLine(Service, callback);
                }
                catch (Exception ex) { throw ex; }
            }
            /// <summary>
            /// Prints one fixed-width row per incoming line, sorted by Carpet: the five-digit
            /// carpet code, category with quality, size code, service code and keep letter. One
            /// indented row per carpet remark follows each line. Categories, services and sizes
            /// come from the cached Helper.dbHelper lists, while quality comes from a database
            /// lookup, so each line's quality row must exist.
            /// </summary>
            public void PrintBody(IWoyouService Service, ICallback callback, bool detailed)
            {
                try
                {
                    Service.LineWrap(0, callback);
                    // OrderBy sorts a copy, so Inc keeps its stored order for PrintPrices and
                    // BodyDetailed.
                    foreach (AlsaTix.Data.Tables.Incoming Lines in Inc.OrderBy(x => x.Carpet).ToList())
                    {
                        int index = Inc.IndexOf(Lines);

                        // Keeps characters 8 to 12 of the number zero-padded to 12 digits, which
                        // for numbers of up to 12 digits is the last five. 1234567 becomes
                        // "000001234567" and then "34567", and 42 becomes "00042". PadLeft never
                        // shortens, so the 13-digit 1234567890123 gives "89012", not its last five
                        // digits.
                        string car = Lines.Carpet.ToString().PadLeft(12, '0').Substring(7, 5);
                        AlsaTix.Data.Tables.Quality qu = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Quality>(Lines.Quality);
                        AlsaTix.Data.Tables.Categorie cat = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Categorie>(Lines.Category);
                        AlsaTix.Data.Tables.Size size = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Size>(Lines.Size);
                        AlsaTix.Data.Tables.Service serv = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Service>(Lines.Service);

                        // A Quality row whose OID is Guid.Empty stands for "no quality" and adds
                        // no text.
                        string quality = qu.OID == Guid.Empty ? "" : qu.DESCRIPTION;
                        string category = Helper.dbHelper.Categories.Where(x => x.OID == Lines.Category).FirstOrDefault().DESCRIPTION;
                        // TrimEnd removes the space the format leaves when quality is empty:
                        // category "Rug" with no quality gives "Rug", not "Rug ".
                        category = (string.Format("{0} {1}", category, quality)).TrimEnd();
                        // Cut to at most 15 characters and then padded to exactly 15. The {1,-12}
                        // alignment below only sets a minimum width, so this column stays 15 wide.
                        category = category.Substring(0, category.Length > 15 ? 15 : category.Length).PadRight(15, ' ');

                        string serviceDesc = "";
                        string sizeDesc = "--";
                        string keep = null;

                        // A line with no service of its own, or with the appointment's main
                        // service, shows the main service's code. FirstOrDefault gives null when
                        // the cached list has no such OID, and reading CODE then throws.
                        if (Lines.Service == Guid.Empty || Lines.Service == App.MainService)
                        {
                            serviceDesc = Helper.dbHelper.Services.Where(x => x.OID == App.MainService).FirstOrDefault().CODE;
                        }
                        else
                        {
                            serviceDesc = Helper.dbHelper.Services.Where(x => x.OID == Lines.Service).FirstOrDefault().CODE;
                        }

                        // Service and size codes end up exactly two characters wide: "A" becomes
                        // "A " and "ABC" becomes "AB".
                        serviceDesc = serviceDesc.Substring(0, serviceDesc.Length > 2 ? 2 : serviceDesc.Length).PadRight(2, ' ');
                        // An empty size key keeps the "--" placeholder, which is already two
                        // characters wide.
                        if (Lines.Size != Guid.Empty)
                        {
                            sizeDesc = Helper.dbHelper.Sizes.Where(x => x.OID == Lines.Size).FirstOrDefault().CODE;
                        }
                        sizeDesc = sizeDesc.Substring(0, sizeDesc.Length > 2 ? 2 : sizeDesc.Length).PadRight(2, ' ');
                        // Keeping -1 means the line follows App.Keeping: true gives "Φ" and false
                        // gives "Ε". The values 0 and 1 set the letter directly. Any other value
                        // leaves keep null, which string.Format prints as a blank at width 1.
                        if (Lines.Keeping != -1)
                        {
                            switch (Lines.Keeping)
                            {
                                case 0: keep = "Ε"; break;
                                case 1: keep = "Φ"; break;
                                default: break;
                            }
                        }
                        else if (App.Keeping)
                        {
                            keep = "Φ";
                        }
                        else
                        {
                            keep = "Ε";
                        }

                        // Columns are the carpet code right-aligned in 5, the category (15 wide
                        // after the padding above), size and service right-aligned in 2, and the
                        // keep letter in 1, each separated by a single space.
                        string line = string.Format("{0,5} {1,-12} {2,2} {3,2} {4,1}\r\n", car, category, sizeDesc, serviceDesc, keep);


                        // PrintOriginalText takes no size argument, so size 26 is set right before
                        // each row, including after remark rows.
                        Service.SetFontSize(26, callback);
                        Service.PrintOriginalText(line, callback);

                        if (!string.IsNullOrEmpty(Lines.CarpetRemarks))
                        {
                            // CarpetRemarks holds comma-separated CarpetRemark keys. Empty entries
                            // from doubled or trailing commas are dropped, so "a,,b," gives two
                            // entries. Every remaining entry must parse as a Guid and match a row,
                            // or Guid.Parse or rem.DESCRIPTION throws and the receipt stops at
                            // this point.
                            string[] remarks = Lines.CarpetRemarks.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            if (remarks.Count() > 0)
                            {
                                foreach (string r in remarks)
                                {
                                    AlsaTix.Data.Tables.CarpetRemark rem = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.CarpetRemark>(Guid.Parse(r));
                                    // The first argument is five spaces, so each remark starts
                                    // under the category column instead of under the carpet code.
                                    string line2 = string.Format("{0,5} {1,-9} \r\n", ' '.ToString().PadLeft(5, ' '), rem.DESCRIPTION);

                                    Service.SetFontSize(26, callback);
                                    Service.PrintOriginalText(line2, callback);
                                }
                            }
                        }

                    }
                    PrintLine(Service, callback);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Builds the body as one string instead of printing it. Each Inc line, in stored
            /// order, gives the unpadded carpet number, category, a service code, a three-letter
            /// keep word and the repair text from GetRepairs(..., true), and the Line separator
            /// comes last. lines starts null and concatenation treats null as empty, so an empty
            /// Inc gives just the separator.
            /// </summary>
            private string BodyDetailed
            {
                get
                {
                    string lines = null;
                    foreach (AlsaTix.Data.Tables.Incoming Lines in Inc)
                    {
                        string carpet = Lines.Carpet.ToString();
                        string category = Helper.dbHelper.Categories.Where(x => x.OID == Lines.Category).FirstOrDefault().DESCRIPTION;
                        string service;
                        if (Lines.Service == Guid.Empty || Lines.Service != App.MainService)
                        {
                            service = Helper.dbHelper.Services.Where(x => x.OID == App.MainService).FirstOrDefault().CODE;
                        }
                        else
                        {
                            service = Helper.dbHelper.Services.Where(x => x.OID == Lines.Service).FirstOrDefault().CODE;
                        }
                        string repairs = Helper.dbHelper.GetRepairs(Lines.Repairs, true);

                        string keep = null;
                        if (Lines.Keeping != -1)
                        {
                            switch (Lines.Keeping)
                            {
                                case 0: keep = "ΕΠΣ"; break;
                                case 1: keep = "ΦΛΞ"; break;
                                default: break;
                            }
                        }
                        else if (App.Keeping)
                        {
                            keep = "ΦΛΞ";
                        }
                        else
                        {
                            keep = "ΕΠΣ";
                        }

                        string line = string.Format("{0} {1} {2} {3} {4}", carpet, category, service, keep, repairs);

                        lines += line + "\r\n";
                    }
                    lines += Line;
                    return lines;
                }
            }
            /// <summary>
            /// Prints the piece count, advance, discount, main service description and keep flag,
            /// each after a fixed label padded so the colons line up. The delivery month is added
            /// when Settings.PrintMonth is set. The section ends with a separator.
            /// </summary>
            public void PrintSummaries(IWoyouService Service, ICallback callback)
            {
                try
                {

                    // Counts with a fresh query using the same filter as Inc, so the count matches
                    // Inc unless rows changed after the Document was built.
                    int totalPieces = Helper.dbHelper.db.Table<AlsaTix.Data.Tables.Incoming>().Where(o => o.Appointment == App.OID && o.Canceled == false).ToList().Count();
                    // List.Find gives null when no cached service has App.MainService, and reading
                    // DESCRIPTION then throws.
                    string serv = Helper.dbHelper.Services.Find(x => x.OID == App.MainService).DESCRIPTION;
                    string keepingFlag = "";
                    if (App.Keeping)
                    {
                        keepingFlag = "ΝΑΙ";
                    }
                    else
                    {
                        keepingFlag = "ΟΧΙ";
                    }

                    Service.SetAlignment(0, callback);
                    Service.SetFontSize(26, callback);
                    Service.PrintTextWithFont("Τεμάχια     : " + totalPieces.ToString() + "\r\n", "", 26, callback);
                    // Advance and Discount use ToString with the current culture, so their decimal
                    // separator follows the device settings, unlike the prices in PrintPrices.
                    Service.PrintTextWithFont("Προκαταβολή : " + App.Advance.ToString() + " € \r\n", "", 26, callback);
                    Service.PrintTextWithFont("Εκπτωση     : " + App.Discount.ToString() + " % \r\n", "", 26, callback);
                    Service.PrintTextWithFont("Εργασία     : " + serv + "\r\n", "", 26, callback);
                    Service.PrintTextWithFont("Φύλαξη      : " + keepingFlag + "\r\n", "", 26, callback);
                    if (Settings.PrintMonth)
                    {
                        // App.Month must be a valid index into Data.Helper.Months.
                        Service.PrintTextWithFont("Παράδοση    : " + Data.Helper.Months[App.Month] + "\r\n", "", 26, callback);
                    }
                    PrintLine(Service, callback);
                }
                catch (Exception ex) { throw ex; }
            }
            /// <summary>
            /// Collects one text line for each incoming line with non-empty Repairs, in Carpet
            /// order: the five-digit carpet code followed by GetRepairs(..., false). The section
            /// prints, under a bracketed title, only when at least one line was collected.
            /// </summary>
            public void PrintSpecialItems(IWoyouService Service, ICallback callback)
            {
                try
                {
                    string repairLines = "";

                    foreach (AlsaTix.Data.Tables.Incoming Lines in Inc.OrderBy(x => x.Carpet).ToList())
                    {
                        int index = Inc.IndexOf(Lines);

                        // Uses the same five-digit code as PrintBody, so rows in this section can
                        // be matched to body rows.
                        string car = Lines.Carpet.ToString().PadLeft(12, '0').Substring(7, 5);

                        if (!string.IsNullOrEmpty(Lines.Repairs))
                        {
                            string repairs = Helper.dbHelper.GetRepairs(Lines.Repairs, false);
                            string line = string.Format("{0} {1}\r\n", car, repairs);
                            repairLines += line;
                        }
                    }
                    if (repairLines != "")
                    {
                        Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x01 }, callback);
                        Service.PrintTextWithFont("ΕΠΙΣΚΕΥΕΣ\r\n", "", 26, callback);
                        Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x00 }, callback);
                        PrintLine(Service, callback);

                        // All repair lines go out in one PrintOriginalText call, and each one
                        // already ends in CR LF.
                        Service.PrintOriginalText(repairLines, callback);
                        PrintLine(Service, callback);
                    }
                }
                catch (Exception) { throw; }
            }
            /// <summary>
            /// Prints one row per distinct combination of pricelist, category, quality and service
            /// found among Inc's lines, showing cleaning and keeping prices. A line's own service
            /// is used unless it is Guid.Empty, in which case App.MainService is used. The title
            /// names the pricelist from App.Pricelist, and the block is skipped when no row was
            /// produced.
            /// </summary>
            public void PrintPrices(IWoyouService Service, ICallback callback)
            {

                try
                {
                    string items = "";
                    AlsaTix.Data.Tables.Pricelist pl = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Pricelist>(App.Pricelist);
                    List<AlsaTix.Data.Tables.Price> Prices = new List<AlsaTix.Data.Tables.Price>();

                    foreach (AlsaTix.Data.Tables.Incoming i in Inc)
                    {
                        Guid servOID = i.Service == Guid.Empty ? App.MainService : i.Service;
                        AlsaTix.Data.Tables.Categorie cat = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Categorie>(i.Category);
                        AlsaTix.Data.Tables.Quality qu = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Quality>(i.Quality);
                        AlsaTix.Data.Tables.Size sz = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Size>(i.Size);
                        // serv must exist: its OID feeds the price query and its CODE fills the
                        // service column.
                        AlsaTix.Data.Tables.Service serv = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Service>(servOID);

                        string catDescription = "";
                        string qualityDescription = "";
                        string categoryQualityDescription = "";
                        string servDescription = "";
                        string sizeDescription = "m2";
                        string Cleaning = "";
                        string Keeping = "";

                        // Takes the first stored price for this pricelist, category, quality and
                        // service. Pr stays null when no such price exists.
                        AlsaTix.Data.Tables.Price Pr = Helper.dbHelper.db.Table<AlsaTix.Data.Tables.Price>().Cast<AlsaTix.Data.Tables.Price>().Where(o => o.Pricelist == App.Pricelist && o.Category == i.Category && o.Quality == i.Quality && o.Service == serv.OID).FirstOrDefault();

                        // Each combination prints once. A stored price is added once, keyed by its
                        // OID. With no stored price, a zero-price placeholder is added once per
                        // key combination. Any later line whose price is already in Prices hits
                        // continue, so two carpets of the same kind give a single row.
                        if (!object.Equals(Pr, null) && Prices.Where(pp => pp.OID == Pr.OID).Count() == 0)
                        {
                            Prices.Add(Pr);
                        }
                        else if (object.Equals(Pr, null) && Prices.Where(o => o.Pricelist == App.Pricelist && o.Category == i.Category && o.Quality == i.Quality && o.Service == serv.OID).Count() == 0)
                        {
                            // The placeholder's new Guid is not written to the database here. It
                            // only lets the zero-price row join Prices so that later lines with
                            // the same keys are skipped.
                            Pr = new AlsaTix.Data.Tables.Price() { OID = Guid.NewGuid(), Pricelist = App.Pricelist, Category = i.Category, Quality = i.Quality, Service = serv.OID, Unit = 0, CleaningPrice = 0, KeepingPrice = 0 };
                            Prices.Add(Pr);
                        }
                        else { continue; }

                        catDescription = cat.DESCRIPTION;
                        // A Quality row with an empty OID counts as no quality, the same rule
                        // PrintBody uses.
                        qualityDescription = qu.OID == Guid.Empty ? "" : qu.DESCRIPTION;

                        // Trims both ends, so an empty category or quality leaves no stray space
                        // before the padding.
                        categoryQualityDescription = (string.Format("{0} {1}", catDescription, qualityDescription)).TrimStart().TrimEnd();
                        // Exactly 13 characters after the cut and pad. The {0,8} width below is
                        // only a minimum and does not shorten it.
                        categoryQualityDescription = categoryQualityDescription.Substring(0, categoryQualityDescription.Length > 13 ? 13 : categoryQualityDescription.Length).PadRight(13, ' ');

                        servDescription = serv.CODE;

                        // Formats with two decimals, turns a comma separator into a dot, and
                        // right-aligns in five. For example, 7.5 gives "7.50" and then " 7.50",
                        // and in a comma culture "7,50" also ends as " 7.50". Values of 100 or
                        // more give six characters and are not cut, because the Substring spans
                        // the whole string.
                        Cleaning = Pr.CleaningPrice.ToString("0.00").Substring(0, Pr.CleaningPrice.ToString("0.00").Length).PadLeft(5, ' ').Replace(',', '.');

                        Keeping = Pr.KeepingPrice.ToString("0.00").Substring(0, Pr.KeepingPrice.ToString("0.00").Length).PadLeft(5, ' ').Replace(',', '.');

                        // The size column always shows the fixed "m2". These rows end in LF only,
                        // while other sections end their lines with CR LF.
                        string line = string.Format("{0,8} {1,3} {2,2} {3,5} {4,5}\n", categoryQualityDescription, servDescription, sizeDescription, Cleaning, Keeping);

                        items += line;
                    }

                    if (items != "")
                    {
                        string title = string.Format("ΤΙΜΟΚΑΤΑΛΟΓΟΣ : {0}\n", pl.DESCRIPTION);
                        Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x01 }, callback);
                        Service.PrintTextWithFont(title, "", 26, callback);
                        Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x00 }, callback);

                        PrintLine(Service, callback);

                        // Size 24 is set before the block because PrintOriginalText has no size
                        // argument.
                        Service.SetFontSize(24, callback);
                        Service.PrintOriginalText(items, callback);
                        PrintLine(Service, callback);
                    }
                }
                catch (Exception ex) { throw ex; }

            }
            /// <summary>
            /// Prints the document type's first footer and, when Settings.PrintTerms is set, its
            /// terms in a smaller font, then one line feed. The DocumentType row for App.Type must
            /// exist, since its fields are read without checks.
            /// </summary>
            public void PrintFooter(IWoyouService Service, ICallback callback)
            {
                try
                {
                    AlsaTix.Data.Tables.DocumentType doc = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.DocumentType>(App.Type);

                    Service.PrintTextWithFont(doc.FirstFooter + "\r\n", "", 22, callback);
                    if (Settings.PrintTerms)
                    {
                        Service.PrintTextWithFont(doc.Terms + "\r\n", "", 21, callback);
                    }
                    Service.LineWrap(1, callback);
                }
                catch (Exception ex) { throw ex; }
            }
            /// <summary>
            /// Leaves three blank lines as signing space, draws the rule through PrintLine (which
            /// sets alignment 0), and only then switches to alignment 1 for the centered label.
            /// </summary>
            public void PrintSignature(IWoyouService Service, ICallback callback)
            {
                Service.LineWrap(3, callback);
                PrintLine(Service, callback);
                Service.SetAlignment(1, callback);
                Service.PrintTextWithFont("ΥΠΟΓΡΑΦΗ ΠΕΛΑΤΗ\n", "", 26, callback);
            }
            /// <summary>
            /// Prints a fixed credit line between the same raw byte pair that brackets the
            /// headings.
            /// </summary>
            public void PrintedBy(IWoyouService Service, ICallback callback)
            {
                Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x01 }, callback);
                Service.PrintTextWithFont("Powered by www.ixtara.example" + "\r\n", "", 26, callback);
                Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x00 }, callback);
            }
            /// <summary>
            /// Returns a single space, whatever the appointment holds.
            /// </summary>
            string Remarks
            {
                get
                {
                    return " ";
                }
            }
        }
        /// <summary>
        /// Holds a block of text for PrintDraft, which sends it with PrintText between the same raw
        /// byte pair used for headings. Only the string constructor assigns text.
        /// </summary>
        class Invoice
        {
            string text;

            public Invoice(Guid OID)
            {

            }
            public Invoice(string text)
            {
                this.text = text;
            }
            public void PrintDraft(IWoyouService Service, ICallback callback)
            {
                Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x01 }, callback);
                Service.PrintText(text, callback);
                Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x00 }, callback);
            }
        }


        private IWoyouService woyouService;
        /// <summary>
        /// Passed to every service call. initPrinter sets it to null and nothing in this class
        /// assigns it another value, so the service always receives null.
        /// </summary>
        private ICallback callback;
        /// <summary>
        /// Application context captured once in the constructor. StartService, BindService and
        /// UnbindService all go through it.
        /// </summary>
        private Context context;

        private Guid OrderID = Guid.Empty;

        /// <summary>
        /// Created during static initialization, so first use of the type starts and binds the
        /// service. This field must stay below connService for the reason given there.
        /// </summary>
        private static Sunmi printer = new Sunmi();
        private Sunmi()
        {
            context = Android.App.Application.Context;
            initPrinter();
        }
        /// <summary>
        /// Returns the instance created at type initialization, the same object on every call.
        /// </summary>
        public static Sunmi getInstance()
        {
            return printer;
        }
        /// <summary>
        /// Starts the service and binds connService with Bind.AutoCreate, using an intent that
        /// names both package and action. SetPackage makes the intent explicit, which Android
        /// requires for starting and binding services on current versions. PrintCarpets and
        /// PrintInvoice call this again at the start of each of their jobs, and every call resets
        /// callback to null.
        /// </summary>
        public void initPrinter()
        {
            try
            {
                Intent intent = new Intent();
                intent.SetPackage("woyou.aidlservice.jiuiv5");
                intent.SetAction("woyou.aidlservice.jiuiv5.IWoyouService");
                context.StartService(intent);
                context.BindService(intent, connService, Bind.AutoCreate);
                callback = null;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Unbinds the static connService from the application context. Only a later initPrinter
        /// call binds it again.
        /// </summary>
        public void Dispose()
        {
            context.UnbindService(connService);
        }
        /// <summary>
        /// Prints the full receipt for appointment OID. The Runnable resets the printer and builds
        /// a Document. It then prints advertisement, logo and/or company block, header, customer,
        /// body, repairs and summaries, followed by the prices, QR codes, terms and signature that
        /// the settings enable, and ends with the credit line and three feeds. Detailed is only
        /// passed on to PrintBody.
        /// </summary>
        public void PrintDocument(Guid OID, bool Detailed)
        {
            // The Runnable captures OID and Detailed. All printer calls happen inside it, and
            // PrintDocument itself makes none.
            ThreadPoolManager.getInstance().executeTask(new Runnable(
            () =>
            {

                // When the connection holds no service, only the failure message is shown and
                // nothing is sent to the printer.
                if (connService.Service != null)
                {
                    // PrinterInit comes before any formatting call, so the alignment and fonts set
                    // below are the ones in force after the reset.
                    connService.Service.PrinterInit(callback);
                    try
                    {
                        Document ord = new Document(OID);

                        // Alignment 1 covers the advertisement, logo and company sections. The
                        // first PrintLine inside a section switches to 0.
                        connService.Service.SetAlignment(1, callback);
                        if (Settings.PrintAdvertisement)
                        {
                            ord.PrintAdv(connService.Service, callback);
                        }

                        // The company block prints unless the logo already carries the details:
                        // with the logo off, only the firm block prints. With the logo on and
                        // containing details, only the logo prints. With the logo on but without
                        // details, the logo prints and then the firm block.
                        if (Settings.PrintLogo)
                        {
                            ord.PrintLogo(connService.Service, callback);
                            if (!Settings.LogoContainsDetails)
                            {
                                ord.PrintFirm(connService.Service, callback);
                            }
                        }
                        else
                        {
                            ord.PrintFirm(connService.Service, callback);
                        }

                        ord.PrintHeader(connService.Service, callback);
                        ord.PrintCustomer(connService.Service, callback);
                        ord.PrintBody(connService.Service, callback, Detailed);
                        ord.PrintSpecialItems(connService.Service, callback);
                        ord.PrintSummaries(connService.Service, callback);
                        if (Settings.PrintPrices)
                        {
                            ord.PrintPrices(connService.Service, callback);
                        }
                        // The QR content is the company's page_prices, reached through the
                        // appointment's customer, branch and company, each of which must exist.
                        // The size 4 and the level argument 2 are passed as written.
                        if (Settings.PrintPricesQR)
                        {
                            AlsaTix.Data.Tables.Customer cust = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Customer>(ord.App.Customer);
                            AlsaTix.Data.Tables.Branch branch = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Branch>(cust.Branch);
                            AlsaTix.Data.Tables.Company comp = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Company>(branch.Company);
                            var page_prices = comp.page_prices;
                            connService.Service.SetAlignment(1, callback);
                            connService.Service.PrintQRCode(page_prices
                                , 4
                                , 2/*ErrorLevel*/
                                , callback);
                            connService.Service.PrintTextWithFont("ΤΙΜΟΚΑΤΑΛΟΓΟΣ" + "\n", "", 26, callback);
                        }

                        // The terms print here straight from the appointment's document type, with
                        // their own heading, rather than through Document.PrintFooter. Alignment 1
                        // is set after the heading and applies to the terms text.
                        if (Settings.PrintTerms)
                        {
                            AlsaTix.Data.Tables.DocumentType dt = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.DocumentType>(ord.App.Type);
                            string terms = dt.Terms;
                            connService.Service.PrintTextWithFont("ΟΡΟΙ ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ" + "\n", "", 26, callback);
                            connService.Service.SetAlignment(1, callback);
                            connService.Service.PrintTextWithFont(dt.Terms + "\r\n", "", 22, callback);
                            connService.Service.LineWrap(1, callback);
                        }

                        // Uses comp.page_terms with the same size and level arguments as the price
                        // QR code, and no alignment call of its own.
                        if (Settings.PrintTermsQR)
                        {
                            AlsaTix.Data.Tables.Customer cust = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Customer>(ord.App.Customer);
                            AlsaTix.Data.Tables.Branch branch = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Branch>(cust.Branch);
                            AlsaTix.Data.Tables.Company comp = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Company>(branch.Company);
                            connService.Service.PrintQRCode(comp.page_terms
                                , 4
            , 2/*ErrorLevel*/
                                , callback);
                        }

                        if (Settings.PrintSignature)
                        {
                            ord.PrintSignature(connService.Service, callback);
                        }

                        // The credit line prints on every receipt, whatever the settings.
                        ord.PrintedBy(connService.Service, callback);

                        connService.Service.LineWrap(3, callback);
                    }
                    catch (Exception ex)
                    {
                        // An exception from any section stops the receipt where it happens. Calls
                        // already made are not undone, and the exception leaves the Runnable
                        // instead of producing the failure message.
                        throw ex;
                    }

                }
                else
                    Helper.ShowMessage("Εκτύπωση", "Δεν ήταν δυνατή η εκτύπωση", Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);
            }
            ));

        }
        /// <summary>
        /// Prints a daily item report for today's appointments. It starts with a bracketed title
        /// block holding the date and the truck plate. Then, per appointment, it prints the
        /// customer name, a summary row and one row per incoming line, and it finishes with a
        /// totals row and a signature area. Unlike most jobs, it calls initPrinter again inside the
        /// Runnable before the service check.
        /// </summary>
        public void PrintCarpets()
        {
            // A fixed separator for this report. Unlike Document.Line it has no line break and
            // does not depend on the device model.
            string Line = "--------------------------------------";
            ThreadPoolManager.getInstance().executeTask(new Runnable(

            () =>
            {
                initPrinter();
                if (connService.Service != null)
                {
                    connService.Service.PrinterInit(callback);

                    connService.Service.SetAlignment(1, callback);
                    connService.Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x01 }, callback);
                    connService.Service.SetFontSize(26, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    connService.Service.PrintTextWithFont("ΚΑΤΑΣΤΑΣΗ ΕΙΔΩΝ \n", "", 38, callback);
                    // "dddd" and "MMMM" give the full day and month names in the current culture.
                    connService.Service.PrintTextWithFont(DateTime.Today.ToString("dddd, dd MMMM yy") + "\r\n", "", 26, callback);
                    // Settings.Truck is passed to Find as it stands. The truck must exist because
                    // Plate is read without a check.
                    AlsaTix.Data.Tables.Truck tr = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Truck>(Settings.Truck);
                    connService.Service.PrintTextWithFont(tr.Plate + "\r\n", "", 40, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    connService.Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x00 }, callback);
                    connService.Service.LineWrap(2, callback);

                    connService.Service.SetAlignment(0, callback);
                    int totalItems = 0;
                    int totalAppointments = 0;
                    double totalValue = 0;
                    // DoDate must equal DateTime.Today exactly, so only appointments stored with a
                    // midnight time of today match.
                    foreach (AlsaTix.Data.Tables.Appointment app in Helper.dbHelper.db.Table<AlsaTix.Data.Tables.Appointment>().Where(a => a.DoDate == DateTime.Today).ToList())
                    {
                        // Each appointment has its own try. An exception skips the rest of that
                        // appointment, and rows already sent stay printed. Totals keep any
                        // increments made before the failure, and the loop moves on to the next
                        // appointment.
                        try
                        {
                            AlsaTix.Data.Tables.Customer cust = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Customer>(app.Customer);

                            // This query has no Canceled filter, so canceled lines are listed and
                            // counted here, unlike in Document.
                            List<AlsaTix.Data.Tables.Incoming> Lines = Helper.dbHelper.db.Table<AlsaTix.Data.Tables.Incoming>().Where(x => x.Appointment == app.OID).ToList();

                            AlsaTix.Data.Tables.Service serv = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Service>(app.MainService);
                            // '*' marks an appointment whose Keeping is true. The repairs flag is
                            // '*' when at least one line has a non-null Repairs, and an empty
                            // string still counts.
                            char keepingFlag = app.Keeping ? '*' : ' ';
                            char repairsFlag = Lines.Where(x => x.Repairs != null).Count() > 0 ? '*' : ' ';
                            totalAppointments++;
                            totalItems += Lines.Count;
                            // totalValue sums the advances, not prices.
                            totalValue += app.Advance;

                            string fullName = string.Format("{0} {1}\r\n", cust.LastName, cust.FirstName);
                            connService.Service.PrintOriginalText(fullName, callback);

                            // The row holds the number padded with zeros to five, the line count
                            // right-aligned in three, the advance in currency format with no
                            // decimals, the main service code and the two flags. For example,
                            // number 42 with 3 lines starts "00042   3".
                            string line = string.Format("{0,-5} {1,3} {2,6} {3,3} {4,1} {5,1}\r\n", app.Number.ToString().PadLeft(5, '0'), Lines.Count().ToString().PadLeft(3, ' '), app.Advance.ToString("C0"), serv.CODE, keepingFlag, repairsFlag);
                            connService.Service.PrintOriginalText(line, callback);
                            connService.Service.PrintTextWithFont(Line, "", 20, callback);

                            foreach (AlsaTix.Data.Tables.Incoming inc in Lines)
                            {
                                int index = Lines.IndexOf(inc);

                                string car = inc.Carpet.ToString().PadLeft(12, '0').Substring(7, 5);
                                AlsaTix.Data.Tables.Quality qu = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Quality>(inc.Quality);
                                AlsaTix.Data.Tables.Categorie cat = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Categorie>(inc.Category);
                                AlsaTix.Data.Tables.Size size = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Size>(inc.Size);
                                // serv is reused for each line's own service row; the service
                                // column is still taken from the cached list below.
                                serv = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Service>(inc.Service);

                                string quality = qu.OID == Guid.Empty ? "" : qu.DESCRIPTION;
                                string category = Helper.dbHelper.Categories.Where(x => x.OID == inc.Category).FirstOrDefault().DESCRIPTION;
                                category = (string.Format("{0} {1}", category, quality)).TrimEnd();
                                // Category is cut and padded to 12 here. The {1,-9} alignment in
                                // the row format is only a minimum, so the column stays 12 wide.
                                category = category.Substring(0, category.Length > 12 ? 12 : category.Length).PadRight(12, ' ');

                                string serviceDesc = "";
                                string sizeDesc = "--";
                                string keep = null;
                                // The per-line repairs flag replaces the appointment-level value
                                // used in the summary row.
                                repairsFlag = inc.Repairs != null ? '*' : ' ';

                                if (inc.Service == Guid.Empty || inc.Service == app.MainService)
                                {
                                    serviceDesc = Helper.dbHelper.Services.Where(x => x.OID == app.MainService).FirstOrDefault().CODE;
                                }
                                else
                                {
                                    serviceDesc = Helper.dbHelper.Services.Where(x => x.OID == inc.Service).FirstOrDefault().CODE;
                                }
                                serviceDesc = serviceDesc.Substring(0, serviceDesc.Length > 2 ? 2 : serviceDesc.Length).PadRight(2, ' ');
                                if (inc.Size != Guid.Empty)
                                {
                                    sizeDesc = Helper.dbHelper.Sizes.Where(x => x.OID == inc.Size).FirstOrDefault().CODE;
                                }
                                sizeDesc = sizeDesc.Substring(0, sizeDesc.Length > 2 ? 2 : sizeDesc.Length).PadRight(2, ' ');
                                if (inc.Keeping != -1)
                                {
                                    switch (inc.Keeping)
                                    {
                                        case 0: keep = "Ε"; break;
                                        case 1: keep = "Φ"; break;
                                        default: break;
                                    }
                                }
                                else if (app.Keeping)
                                {
                                    keep = "Φ";
                                }
                                else
                                {
                                    keep = "Ε";
                                }

                                // Same columns as PrintBody's row plus the repairs flag. Size 25
                                // is set before each row because PrintOriginalText takes none.
                                line = string.Format("{0,5} {1,-9} {2,2} {3,2} {4,1} {5,2}\r\n", car, category, sizeDesc, serviceDesc, keep, repairsFlag);


                                connService.Service.SetFontSize(25, callback);
                                connService.Service.PrintOriginalText(line, callback);
                            }
                            // The closing rule prints only when the appointment had lines, so an
                            // appointment with no lines shows just its name, summary row and the
                            // rule under it.
                            if ((Lines.Count > 0))
                                connService.Service.PrintTextWithFont(Line, "", 20, callback);

                        }
                        catch (Exception)
                        {
                        }
                    }
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    // The totals row holds the appointment count, the item count and the summed
                    // advance in the same columns as the summary rows. The last two fields are
                    // empty.
                    string line2 = string.Format("{0,-5} {1,3} {2,6} {3,2} {4,1}\r\n", totalAppointments.ToString().PadLeft(5, ' '), totalItems.ToString().PadLeft(3, ' '), totalValue.ToString("C0"), "", "");
                    connService.Service.PrintOriginalText(line2, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);


                    // Five feeds leave space above the signature rule, and five more follow the
                    // label.
                    connService.Service.LineWrap(5, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    connService.Service.SetAlignment(1, callback);
                    connService.Service.PrintTextWithFont("ΥΠΟΓΡΑΦΗ", "", 30, callback);

                    connService.Service.LineWrap(5, callback);
                }
                else
                {
                    Helper.ShowMessage("Εκτύπωση", "Δεν ήταν δυνατή η εκτύπωση", Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);
                }
            }));

        }
        /// <summary>
        /// Same frame as PrintCarpets, but it lists only lines whose resolved keep letter is not
        /// "Φ". It prints no customer names or summary rows, and its total is the count of listed
        /// lines. It does not call initPrinter first.
        /// </summary>
        public void PrintUrgent()
        {
            string Line = "--------------------------------------";
            ThreadPoolManager.getInstance().executeTask(new Runnable(

            () =>
            {
                if (connService.Service != null)
                {


                    connService.Service.PrinterInit(callback);

                    connService.Service.SetAlignment(1, callback);
                    connService.Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x01 }, callback);
                    connService.Service.SetFontSize(26, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    connService.Service.PrintTextWithFont("ΚΑΤΑΣΤΑΣΗ ΕΠΙΣΤΡΟΦΩΝ \n", "", 38, callback);
                    connService.Service.PrintTextWithFont(DateTime.Today.ToString("dddd, dd MMMM yy") + "\r\n", "", 26, callback);
                    AlsaTix.Data.Tables.Truck tr = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Truck>(Settings.Truck);
                    connService.Service.PrintTextWithFont(tr.Plate + "\r\n", "", 40, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    connService.Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x00 }, callback);
                    connService.Service.LineWrap(2, callback);

                    connService.Service.SetAlignment(0, callback);
                    int totalItems = 0;
                    foreach (AlsaTix.Data.Tables.Appointment app in Helper.dbHelper.db.Table<AlsaTix.Data.Tables.Appointment>().Where(a => a.DoDate == DateTime.Today).ToList())
                    {
                        // Per appointment, as in PrintCarpets, an exception skips the rest of that
                        // appointment and the loop continues.
                        try
                        {
                            List<AlsaTix.Data.Tables.Incoming> Lines = Helper.dbHelper.db.Table<AlsaTix.Data.Tables.Incoming>().Where(x => x.Appointment == app.OID).ToList();

                            char keepingFlag = app.Keeping ? '*' : ' ';
                            char repairsFlag = Lines.Where(x => x.Repairs != null).Count() > 0 ? '*' : ' ';
                            string keep = null;

                            foreach (AlsaTix.Data.Tables.Incoming inc in Lines)
                            {
                                if (inc.Keeping != -1)
                                {
                                    switch (inc.Keeping)
                                    {
                                        case 0: keep = "Ε"; break;
                                        case 1: keep = "Φ"; break;
                                        default: break;
                                    }
                                }
                                else if (app.Keeping)
                                {
                                    keep = "Φ";
                                }
                                else
                                {
                                    keep = "Ε";
                                }

                                // Only lines whose letter is not "Φ" are listed and counted, and
                                // all the lookups and formatting below happen only for those
                                // lines.
                                if (keep != "Φ")
                                {
                                    totalItems++;
                                    int index = Lines.IndexOf(inc);

                                    string car = inc.Carpet.ToString().PadLeft(12, '0').Substring(7, 5);
                                    AlsaTix.Data.Tables.Quality qu = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Quality>(inc.Quality);
                                    AlsaTix.Data.Tables.Categorie cat = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Categorie>(inc.Category);
                                    AlsaTix.Data.Tables.Size size = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Size>(inc.Size);
                                    AlsaTix.Data.Tables.Service serv = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Service>(inc.Service);

                                    string quality = qu.OID == Guid.Empty ? "" : qu.DESCRIPTION;
                                    string category = Helper.dbHelper.Categories.Where(x => x.OID == inc.Category).FirstOrDefault().DESCRIPTION;
                                    category = (string.Format("{0} {1}", category, quality)).TrimEnd();
                                    category = category.Substring(0, category.Length > 12 ? 12 : category.Length).PadRight(12, ' ');

                                    string serviceDesc = "";
                                    string sizeDesc = "--";
                                    repairsFlag = inc.Repairs != null ? '*' : ' ';

                                    if (inc.Service == Guid.Empty || inc.Service == app.MainService)
                                    {
                                        serviceDesc = Helper.dbHelper.Services.Where(x => x.OID == app.MainService).FirstOrDefault().CODE;
                                    }
                                    else
                                    {
                                        serviceDesc = Helper.dbHelper.Services.Where(x => x.OID == inc.Service).FirstOrDefault().CODE;
                                    }
                                    serviceDesc = serviceDesc.Substring(0, serviceDesc.Length > 2 ? 2 : serviceDesc.Length).PadRight(2, ' ');
                                    if (inc.Size != Guid.Empty)
                                    {
                                        sizeDesc = Helper.dbHelper.Sizes.Where(x => x.OID == inc.Size).FirstOrDefault().CODE;
                                    }
                                    sizeDesc = sizeDesc.Substring(0, sizeDesc.Length > 2 ? 2 : sizeDesc.Length).PadRight(2, ' ');

                                    string line = string.Format("{0,5} {1,-9} {2,2} {3,2} {4,1} {5,2}\r\n", car, category, sizeDesc, serviceDesc, keep, repairsFlag);


                                    connService.Service.SetFontSize(25, callback);
                                    connService.Service.PrintOriginalText(line, callback);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    // The totals row keeps the five-column shape, with only the item count filled
                    // in.
                    string line2 = string.Format("{0,-5} {1,3} {2,6} {3,2} {4,1}\r\n", "".PadLeft(5, ' '), totalItems.ToString().PadLeft(3, ' '), "", "", "");
                    connService.Service.PrintOriginalText(line2, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);


                    connService.Service.LineWrap(5, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    connService.Service.SetAlignment(1, callback);
                    connService.Service.PrintTextWithFont("ΥΠΟΓΡΑΦΗ", "", 30, callback);

                    connService.Service.LineWrap(5, callback);
                }
                else
                {
                    Helper.ShowMessage("Εκτύπωση", "Δεν ήταν δυνατή η εκτύπωση", Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);
                }
            }));

        }
        /// <summary>
        /// Same frame as PrintUrgent, but it lists the lines that have repairs, whatever their keep
        /// letter, and counts them. The Quality, Category, Size and Service lookups run for every
        /// line, before the repairs check.
        /// </summary>
        public void PrintRepairs()
        {
            string Line = "--------------------------------------";
            ThreadPoolManager.getInstance().executeTask(new Runnable(

            () =>
            {
                if (connService.Service != null)
                {
                    connService.Service.PrinterInit(callback);

                    connService.Service.SetAlignment(1, callback);
                    connService.Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x01 }, callback);
                    connService.Service.SetFontSize(26, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    connService.Service.PrintTextWithFont("ΚΑΤΑΣΤΑΣΗ ΕΠΙΣΚΕΥΩΝ \n", "", 38, callback);
                    connService.Service.PrintTextWithFont(DateTime.Today.ToString("dddd, dd MMMM yy") + "\r\n", "", 26, callback);
                    AlsaTix.Data.Tables.Truck tr = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Truck>(Settings.Truck);
                    connService.Service.PrintTextWithFont(tr.Plate + "\r\n", "", 40, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    connService.Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x00 }, callback);
                    connService.Service.LineWrap(2, callback);

                    connService.Service.SetAlignment(0, callback);
                    int totalItems = 0;
                    foreach (AlsaTix.Data.Tables.Appointment app in Helper.dbHelper.db.Table<AlsaTix.Data.Tables.Appointment>().Where(a => a.DoDate == DateTime.Today).ToList())
                    {
                        try
                        {
                            List<AlsaTix.Data.Tables.Incoming> Lines = Helper.dbHelper.db.Table<AlsaTix.Data.Tables.Incoming>().Where(x => x.Appointment == app.OID).ToList();

                            char keepingFlag = app.Keeping ? '*' : ' ';
                            char repairsFlag = Lines.Where(x => x.Repairs != null).Count() > 0 ? '*' : ' ';
                            string keep = null;

                            foreach (AlsaTix.Data.Tables.Incoming inc in Lines)
                            {
                                if (inc.Keeping != -1)
                                {
                                    switch (inc.Keeping)
                                    {
                                        case 0: keep = "Ε"; break;
                                        case 1: keep = "Φ"; break;
                                        default: break;
                                    }
                                }
                                else if (app.Keeping)
                                {
                                    keep = "Φ";
                                }
                                else
                                {
                                    keep = "Ε";
                                }

                                string car = inc.Carpet.ToString().PadLeft(12, '0').Substring(7, 5);
                                AlsaTix.Data.Tables.Quality qu = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Quality>(inc.Quality);
                                AlsaTix.Data.Tables.Categorie cat = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Categorie>(inc.Category);
                                AlsaTix.Data.Tables.Size size = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Size>(inc.Size);
                                AlsaTix.Data.Tables.Service serv = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Service>(inc.Service);

                                string quality = qu.OID == Guid.Empty ? "" : qu.DESCRIPTION;
                                string category = Helper.dbHelper.Categories.Where(x => x.OID == inc.Category).FirstOrDefault().DESCRIPTION;
                                category = (string.Format("{0} {1}", category, quality)).TrimEnd();
                                category = category.Substring(0, category.Length > 12 ? 12 : category.Length).PadRight(12, ' ');

                                string serviceDesc = "";
                                string sizeDesc = "--";
                                repairsFlag = inc.Repairs != null ? '*' : ' ';

                                // A non-null Repairs value, even an empty string, counts as a
                                // repair here, while PrintSpecialItems requires a non-empty value.
                                if (repairsFlag == '*')
                                {
                                    totalItems++;
                                    if (inc.Service == Guid.Empty || inc.Service == app.MainService)
                                    {
                                        serviceDesc = Helper.dbHelper.Services.Where(x => x.OID == app.MainService).FirstOrDefault().CODE;
                                    }
                                    else
                                    {
                                        serviceDesc = Helper.dbHelper.Services.Where(x => x.OID == inc.Service).FirstOrDefault().CODE;
                                    }
                                    serviceDesc = serviceDesc.Substring(0, serviceDesc.Length > 2 ? 2 : serviceDesc.Length).PadRight(2, ' ');
                                    if (inc.Size != Guid.Empty)
                                    {
                                        sizeDesc = Helper.dbHelper.Sizes.Where(x => x.OID == inc.Size).FirstOrDefault().CODE;
                                    }
                                    sizeDesc = sizeDesc.Substring(0, sizeDesc.Length > 2 ? 2 : sizeDesc.Length).PadRight(2, ' ');

                                    string line = string.Format("{0,5} {1,-9} {2,2} {3,2} {4,1} {5,2}\r\n", car, category, sizeDesc, serviceDesc, keep, repairsFlag);


                                    connService.Service.SetFontSize(25, callback);
                                    connService.Service.PrintOriginalText(line, callback);
                                }
                            }

                        }
                        catch (Exception)
                        {
                        }
                    }
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    string line2 = string.Format("{0,-5} {1,3} {2,6} {3,2} {4,1}\r\n", "".PadLeft(5, ' '), totalItems.ToString().PadLeft(3, ' '), "", "", "");
                    connService.Service.PrintOriginalText(line2, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);


                    connService.Service.LineWrap(5, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    connService.Service.SetAlignment(1, callback);
                    connService.Service.PrintTextWithFont("ΥΠΟΓΡΑΦΗ", "", 30, callback);

                    connService.Service.LineWrap(5, callback);
                }
                else
                {
                    Helper.ShowMessage("Εκτύπωση", "Δεν ήταν δυνατή η εκτύπωση", Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);
                }
            }));

        }
        /// <summary>
        /// Resource strings read from the application context during static initialization.
        /// PrintDeliveryNotes shows success and failed.
        /// </summary>
        public static string success = Application.Context.GetString(Resource.String.txt_printSuccess);
        public static string wait = Application.Context.GetString(Resource.String.txt_printWaiting);
        public static string OUT_OF_PAPER_ACTION = "woyou.aidlservice.jiuv5.OUT_OF_PAPER_ACTION";
        public static string ERROR_ACTION = "woyou.aidlservice.jiuv5.ERROR_ACTION";
        public static string NORMAL_ACTION = "woyou.aidlservice.jiuv5.NORMAL_ACTION";
        public static string COVER_OPEN_ACTION = "woyou.aidlservice.jiuv5.COVER_OPEN_ACTION";
        public static string COVER_ERROR_ACTION = "woyou.aidlservice.jiuv5.COVER_ERROR_ACTION";
        public static string failed = Application.Context.GetString(Resource.String.txt_printFail);
        public static string KNIFE_ERROR_1_ACTION = "woyou.aidlservice.jiuv5.KNIFE_ERROR_ACTION_1";
        public static string KNIFE_ERROR_2_ACTION = "woyou.aidlservice.jiuv5.KNIFE_ERROR_ACTION_2";
        public static string OVER_HEATING_ACTION = "woyou.aidlservice.jiuv5.OVER_HEATING_ACITON";
        public static string FIRMWARE_UPDATING_ACTION = "woyou.aidlservice.jiuv5.FIRMWARE_UPDATING_ACITON";
        /// <summary>
        /// Returns null for any OID.
        /// </summary>
        public string PreviewText(Guid OID)
        {
            return null;
        }

        /// <summary>
        /// Prints a summary note for the given items. A title block holds the date, truck plate and
        /// four fixed transport lines. Then comes one row per category description with its piece
        /// count, sorted by description, followed by the total and a signature area.
        /// </summary>
        public void PrintOutgoings(List<AlsaTix.Deliveries.Carpet> items)
        {
            string Line = "--------------------------------------";
            ThreadPoolManager.getInstance().executeTask(new Runnable(

            () =>
            {
                if (connService.Service != null)
                {
                    connService.Service.PrinterInit(callback);

                    connService.Service.SetAlignment(1, callback);
                    connService.Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x01 }, callback);
                    connService.Service.SetFontSize(26, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    connService.Service.PrintTextWithFont("ΣΥΓΚΕΝΤΡΩΤΙΚΟ ΔΕΛΤΙΟ" + "\n", "", 38, callback);
                    connService.Service.PrintTextWithFont(DateTime.Today.ToString("dddd, dd MMMM yy") + "\r\n", "", 26, callback);
                    AlsaTix.Data.Tables.Truck tr = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Truck>(Settings.Truck);
                    connService.Service.PrintTextWithFont(tr.Plate + "\r\n", "", 40, callback);
                    connService.Service.SetAlignment(0, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    // string.Format gets no arguments and the text has no placeholders, so it
                    // returns the four fixed lines joined together.
                    string Data = string.Format("Τόπος αποσ. : ΕΔΡΑ ΜΑΣ" + "\r\n" + "Τόπος προορ.: ΔΙΕΥΘ.ΠΕΛΑΤΩΝ" + "\r\n" + "Τρόπος αποσ.: ΟΔΙΚΩΣ" + "\r\n" + "Σκοπός διακ.: ΕΠΙΣΤΡΟΦΗ" + "\r\n");
                    connService.Service.PrintTextWithFont(Data, "", 25, callback);

                    connService.Service.SetAlignment(0, callback);
                    connService.Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x00 }, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    connService.Service.LineWrap(2, callback);
                    int totalItems = 0;
                    // Groups by Category.Description, so two categories with the same description
                    // merge into one row. Every item needs a non-null Category, or the grouping
                    // throws outside the per-row try.
                    foreach (var i in items.GroupBy(n => n.Category.Description).Select(n => new { Category = n.Key, Pieces = n.Count() }).OrderBy(n => n.Category))
                    {
                        try
                        {
                            totalItems += i.Pieces;

                            string category = "";
                            int pieces = 0;

                            // PadRight followed by Substring gives exactly 20 characters: "Rug"
                            // gains 17 spaces, and a 25-character name keeps its first 20.
                            category = i.Category.PadRight(20, ' ').Substring(0, 20);
                            pieces = i.Pieces;

                            // {0,0} adds no padding, so the 20 category characters set the column,
                            // and the count follows left-aligned in three.
                            string line = string.Format("{0,0} {1,-3} \r\n", category, pieces);
                            connService.Service.SetFontSize(25, callback);
                            connService.Service.PrintOriginalText(line, callback);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    string line2 = string.Format("{0,-5} {1,3} {2,6} {3,2} {4,1}\r\n", "".PadLeft(5, ' '), totalItems.ToString().PadLeft(3, ' '), "", "", "");
                    connService.Service.PrintOriginalText(line2, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);


                    connService.Service.LineWrap(5, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    connService.Service.SetAlignment(1, callback);
                    connService.Service.PrintTextWithFont("ΥΠΟΓΡΑΦΗ", "", 30, callback);
                    connService.Service.LineWrap(5, callback);
                }
                else
                {
                    Helper.ShowMessage("Εκτύπωση", "Δεν ήταν δυνατή η εκτύπωση", Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);
                }
            }));

        }
        /// <summary>
        /// Finds appointments for the truck in Settings.Truck on the given day that have a
        /// non-empty Delivery, ordered by Group and then Sort, and prints each appointment's OID as
        /// text. The query runs on the calling thread before anything is queued. With no rows, it
        /// shows a message and returns without queuing a job.
        /// </summary>
        public void PrintDeliveryNotes(Guid Truck, DateTime Day)
        {
            List<AlsaTix.Library.Data.Appointment> rows = new List<AlsaTix.Library.Data.Appointment>();
            Guid truck = Guid.Empty;
            // TryParse leaves truck as Guid.Empty when Settings.Truck is not a GUID, and then only
            // appointments whose Truck is empty match.
            Guid.TryParse(Settings.Truck, out truck);
            // Rows are wrapped in the Library.Data Appointment type after loading, and the Group
            // and Sort used for ordering are read from those wrappers.
            rows = Helper.dbHelper.db.Table<AlsaTix.Data.Tables.Appointment>().Where(o => o.Truck == truck && o.DoDate == Day && o.Delivery != Guid.Empty).ToList().Select(o => new AlsaTix.Library.Data.Appointment(o)).ToList().OrderBy(x => x.Group).ThenBy(x => x.Sort).ToList();
            if (rows.Count == 0)
            {
                Helper.ShowMessage("Εκτύπωση δελτίων", "Δεν βρέθηκαν παραστατικά για εκτύπωση", Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);

                return;
            }
            ThreadPoolManager.getInstance().executeTask(new Runnable(

            () =>
            {
                if (connService.Service != null)
                {
                    connService.Service.PrinterInit(callback);
                    connService.Service.SetAlignment(1, callback);
                    connService.Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x01 }, callback);
                    // Each OID goes out in its own PrintOriginalText call with no line break
                    // added.
                    foreach (AlsaTix.Library.Data.Appointment app in rows)
                    {
                        connService.Service.PrintOriginalText(app.OID.ToString(), callback);
                    }

                    connService.Service.LineWrap(5, callback);
                    // The success message follows the last call in the job and does not depend on
                    // any result from the printer.
                    Helper.ShowMessage("Εκτύπωση", success, Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);
                }
                else
                {
                    Helper.ShowMessage("Εκτύπωση", failed, Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);
                }
            }));

        }
        /// <summary>
        /// Prints a daily summary like PrintCarpets but without customer names or item rows. Each
        /// of today's appointments gives one row with number, line count, advance, main service
        /// code and three flags, the third being '+' when app.Additional is set. The totals row and
        /// a signature area follow.
        /// </summary>
        public void PrintRouteDetails()
        {
            string Line = "--------------------------------------";
            ThreadPoolManager.getInstance().executeTask(new Runnable(

            () =>
            {
                if (connService.Service != null)
                {
                    connService.Service.PrinterInit(callback);

                    connService.Service.SetAlignment(1, callback);
                    connService.Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x01 }, callback);
                    connService.Service.SetFontSize(26, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    connService.Service.PrintTextWithFont("ΗΜΕΡΗΣΙΑ ΚΑΤΑΣΤΑΣΗ" + "\n", "", 38, callback);
                    connService.Service.PrintTextWithFont(DateTime.Today.ToString("dddd, dd MMMM yy") + "\r\n", "", 26, callback);
                    AlsaTix.Data.Tables.Truck tr = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Truck>(Settings.Truck);
                    connService.Service.PrintTextWithFont(tr.Plate + "\r\n", "", 40, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    connService.Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x00 }, callback);
                    connService.Service.LineWrap(2, callback);

                    connService.Service.SetAlignment(0, callback);
                    int totalItems = 0;
                    int totalAppointments = 0;
                    double totalValue = 0;
                    foreach (AlsaTix.Data.Tables.Appointment app in Helper.dbHelper.db.Table<AlsaTix.Data.Tables.Appointment>().Where(a => a.DoDate == DateTime.Today).ToList())
                    {
                        try
                        {
                            AlsaTix.Data.Tables.Customer cust = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Customer>(app.Customer);

                            List<AlsaTix.Data.Tables.Incoming> Lines = Helper.dbHelper.db.Table<AlsaTix.Data.Tables.Incoming>().Where(x => x.Appointment == app.OID).ToList();

                            AlsaTix.Data.Tables.Service serv = Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Service>(app.MainService);
                            char keepingFlag = app.Keeping ? '*' : ' ';
                            char repairsFlag = Lines.Where(x => x.Repairs != null).Count() > 0 ? '*' : ' ';
                            // The third flag is the only column this report adds to the
                            // PrintCarpets summary row.
                            char additionalFlag = app.Additional ? '+' : ' ';

                            totalAppointments++;
                            totalItems += Lines.Count;
                            totalValue += app.Advance;

                            string line = string.Format("{0,-5} {1,3} {2,6} {3,3} {4,1} {5,1} {6,1}\r\n", app.Number.ToString().PadLeft(5, '0'), Lines.Count().ToString().PadLeft(3, ' '), app.Advance.ToString("C0"), serv.CODE, keepingFlag, repairsFlag, additionalFlag);
                            connService.Service.PrintOriginalText(line, callback);

                        }
                        catch (Exception)
                        {
                        }
                    }
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    string line2 = string.Format("{0,-5} {1,3} {2,6} {3,2} {4,1}\r\n", totalAppointments.ToString().PadLeft(5, ' '), totalItems.ToString().PadLeft(3, ' '), totalValue.ToString("C0"), "", "");
                    connService.Service.PrintOriginalText(line2, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);


                    connService.Service.LineWrap(5, callback);
                    connService.Service.PrintTextWithFont(Line, "", 20, callback);
                    connService.Service.SetAlignment(1, callback);
                    connService.Service.PrintTextWithFont("ΥΠΟΓΡΑΦΗ", "", 30, callback);

                    connService.Service.LineWrap(5, callback);
                }
                else
                {
                    Helper.ShowMessage("Εκτύπωση", "Δεν ήταν δυνατή η εκτύπωση", Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);
                }
            }));

        }
        /// <summary>
        /// Prints ready-made invoice text with an optional logo above it and an optional QR code
        /// below it, then the credit line and three feeds. The logo needs both Settings.PrintLogo
        /// and a non-null bitmap, and the QR code needs a non-empty string. Like PrintCarpets, it
        /// calls initPrinter at the start of the job.
        /// </summary>
        public void PrintInvoice(string Invoice, string QRCode, Bitmap Logo)
        {
            ThreadPoolManager.getInstance().executeTask(new Runnable(
            () =>
            {

                initPrinter();
                if (connService.Service != null)
                {
                    connService.Service.PrinterInit(callback);
                    connService.Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x01 }, callback);
                    connService.Service.SetFontSize(23, callback);
                    if (Settings.PrintLogo && !object.Equals(Logo, null))
                    {
                        connService.Service.PrintBitmap(Logo, callback);
                        connService.Service.LineWrap(1, callback);
                    }
                    // The invoice text is sent as it is, so its line breaks and column layout must
                    // already be in the string.
                    connService.Service.PrintOriginalText(Invoice, callback);

                    if (!string.IsNullOrEmpty(QRCode))
                    {
                        // Alignment 1 is set only for the QR code, after the invoice text has
                        // printed.
                        connService.Service.SetAlignment(1, callback);
                        connService.Service.PrintQRCode(QRCode
                            , 3
                            , 3/*ErrorLevel*/
                            , callback);
                    }

                    connService.Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x01 }, callback);
                    connService.Service.PrintTextWithFont("Powered by www.ixtara.example" + "\r\n", "", 26, callback);
                    connService.Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x00 }, callback);

                    connService.Service.LineWrap(3, callback);
                }
                else
                    Helper.ShowMessage("Εκτύπωση", "Δεν ήταν δυνατή η εκτύπωση", Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);


            }
            ));
        }
        /// <summary>
        /// Resets the printer and prints only the given QR code, with size 4 and level argument 3,
        /// then five line feeds. The content is not checked for null or empty here, unlike the QR
        /// step in PrintInvoice.
        /// </summary>
        public void PrintQRCode(string QRCode)
        {
            ThreadPoolManager.getInstance().executeTask(new Runnable(
            () =>
            {

                if (connService.Service != null)
                {
                    connService.Service.PrinterInit(callback);
                    connService.Service.SendRAWData(new byte[] { 0x1B, 0x45, 0x01 }, callback);
                    connService.Service.SetFontSize(23, callback);
                    connService.Service.PrintQRCode(QRCode
                        , 4
                        , 3/*ErrorLevel*/
                        , callback);
                    connService.Service.LineWrap(5, callback);
                }
                else
                    Helper.ShowMessage("Εκτύπωση", "Δεν ήταν δυνατή η εκτύπωση", Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);


            }
            ));
        }
    }
}
