/*
 * Shows and edits one Incoming record: the OID string passed in the intent selects the row, and
 * its Appointment is loaded next to supply the default keeping flag, the main service and the
 * printed state. Tapping a field opens a single- or multi-choice dialog whose positive button
 * writes the chosen Guid, or a comma-separated list of Guid strings, into Item and calls the
 * matching Apply method to refresh the label. The Item is written to the database from the save
 * menu entry, which also copies the typed or dictated remarks in; delete removes the row, and both
 * return the OID to the caller. Voice input appends recognized text to the remarks, and the photo
 * entry captures a picture through Xamarin.Essentials into a file named after the Carpet number.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Speech;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Google.Android.Material.Snackbar;
using Java.IO;
using Java.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlsaTix.Data.Tables;
using AlsaTix.Library;
using Xamarin.Essentials;
using AlertDialog = Android.App.AlertDialog;
using Environment = Android.OS.Environment;
using File = Java.IO.File;
using Globalization = System.Globalization;
using Service = AlsaTix.Data.Tables.Service;
using SparseBooleanArray = Android.Util.SparseBooleanArray;
using Task = System.Threading.Tasks.Task;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace AlsaTix.Activities
{
    /// <summary>
    /// Portrait-only screen; callers receive Result.Ok with EXTRA_NAME holding the item OID after
    /// save or delete, and Result.Canceled when the Home arrow is used.
    /// </summary>
    [Activity(Label = "Στοιχεία είδους",
              Theme = "@style/UltraClean",
              ScreenOrientation = ScreenOrientation.Portrait)]    
    public class Carpet : AppCompatActivity
    {
        /// <summary>
        /// Intent extra key used in both directions: the incoming intent carries the OID of the
        /// item to open, and the result intent carries the OID of the item saved or deleted.
        /// </summary>
        public const string EXTRA_NAME = "OID";
        /// <summary>
        /// Appointment the item belongs to, found through Item.Appointment; it supplies the
        /// fallback keeping value, the main service shown when the item has none, and the Printed
        /// flag that hides Delete.
        /// </summary>
        protected internal Data.Tables.Appointment App;
        /// <summary>
        /// In-memory copy of the edited row; every dialog and switch changes this object, and it
        /// reaches the database on save.
        /// </summary>
        protected internal Incoming Item;
        /// <summary>
        /// YEAR, COLLABORATOR and CODE each show one slice of the digits of Item.Carpet, filled by
        /// ApplySerial.
        /// </summary>
        private TextView YEAR;
        private TextView COLLABORATOR;
        private TextView CODE;
        private ImageView PHOTO;
        private TextView CATEGORY;
        private TextView QUALITY;
        private TextView COLOR;
        private TextView SIZE;
        private TextView SERVICE;
        private TextView REPAIRS;
        private TextView REMARKS;
        private TextView MULTIREMS;
        private SwitchCompat KEEPING;
        private SwitchCompat CANCELED;
        private Button RecordNotesButton;
        /// <summary>
        /// When a result arrives with this request code, OnActivityResult reloads the photo view.
        /// </summary>
        private const int RC_TAKE_PICTURE = 102;
        /// <summary>
        /// Backing fields for PhotoDir and PhotoFile, created on first read and reused afterwards.
        /// </summary>
        private File _dir;
        /// <summary>
        /// The file name is taken from Item.Carpet when this is first built, so a later change to
        /// Item.Carpet does not change which file is read or deleted.
        /// </summary>
        private File _file;
        /// <summary>
        /// Request code for the speech recognizer; OnActivityResult tells it apart from
        /// RC_TAKE_PICTURE (102).
        /// </summary>
        readonly int VOICE = 10;

        /// <summary>
        /// The order matters: Item must be loaded before App because the appointment id comes from
        /// Item, all views must be found before ApplyValues fills them, and the handlers are
        /// attached only after ApplyValues so its initial Checked assignments do not run
        /// KEEPING_CheckedChange or CANCELED_CheckedChange and rewrite Item.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.CarpetInfo);
            Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            string oid = Intent.GetStringExtra(EXTRA_NAME);
            Item = Library.Helper.dbHelper.db.Find<Incoming>(oid);
            App = Library.Helper.dbHelper.db.Find<Data.Tables.Appointment>(Item.Appointment);

            // Αντιστοιχηση των στοιχειων
            YEAR = FindViewById<TextView>(Resource.Id.YEAR);
            COLLABORATOR = FindViewById<TextView>(Resource.Id.COLLABORATOR);
            CODE = FindViewById<TextView>(Resource.Id.CODE);
            PHOTO = FindViewById<ImageView>(Resource.Id.PHOTO);
            KEEPING = FindViewById<SwitchCompat>(Resource.Id.KEEPING);
            CATEGORY = FindViewById<TextView>(Resource.Id.CATEGORY);
            QUALITY = FindViewById<TextView>(Resource.Id.QUALITY);
            COLOR = FindViewById<TextView>(Resource.Id.COLOR);
            SIZE = FindViewById<TextView>(Resource.Id.SIZE);
            SERVICE = FindViewById<TextView>(Resource.Id.SERVICE);
            REPAIRS = FindViewById<TextView>(Resource.Id.REPAIRS);
            CANCELED = FindViewById<SwitchCompat>(Resource.Id.CANCELED);
            MULTIREMS = FindViewById<TextView>(Resource.Id.MULTIREMS);
            REMARKS = FindViewById<TextView>(Resource.Id.REMARKS);
            RecordNotesButton = FindViewById<Button>(Resource.Id.RecordNotesButton);
            // Εφαρμογή των τιμών                        
            ApplyValues();

            // Συμπεριφορά των στοιχειων
            CATEGORY.Click += CATEGORY_Click;
            QUALITY.Click += QUALITY_Click;
            COLOR.Click += COLOR_Click;
            SIZE.Click += SIZE_Click;
            SERVICE.Click += SERVICE_Click;
            REPAIRS.Click += REPAIRS_Click;
            MULTIREMS.Click += MULTIREMS_Click;
            KEEPING.CheckedChange += KEEPING_CheckedChange;
            CANCELED.CheckedChange += CANCELED_CheckedChange;
            RecordNotesButton.Click += RecordNotesButton_Click;

            // With barcode scenario 3 the keeping switch still shows the value from ApplyKeeping
            // but cannot be toggled.
            KEEPING.Enabled = Library.Settings.BarCodeSchenario != 3;
        }

		/// <summary>
		/// Starts the system speech recognizer with the VOICE request code; the recognized text
		/// arrives in OnActivityResult and is appended to REMARKS.
		/// </summary>
		private void RecordNotesButton_Click(object sender, EventArgs e)
		{
            // Creating an Intent for Speech Recognition
            Intent i = new Intent(RecognizerIntent.ActionRecognizeSpeech);

            // Specifying the language model
            i.PutExtra(RecognizerIntent.ExtraLanguageModel, "free_form");

            // Option to display a custom prompt. 
            i.PutExtra(RecognizerIntent.ExtraPrompt, RecordNotesButton.Text);

            // Extra Parameters for fine-grained recognition with 
            // acceptable speech-recognition delay, initial and 
            // end-of-speech durations added from Android 4.3
            i.PutExtra("android.speech.extras.SPEECH_INPUT_COMPLETE_SILENCE_LENGTH_MILLIS", 1500);
            // The silence lengths are 1500 ms each and the minimum input length is 15000 ms,
            // passed under the raw extra keys.
            i.PutExtra("android.speech.extras.SPEECH_INPUT_POSSIBLY_COMPLETE_SILENCE_LENGTH_MILLIS", 1500);
            i.PutExtra("android.speech.extras.SPEECH_INPUT_MINIMUM_LENGTH_MILLIS", 15000);
            // One result is requested, and OnActivityResult uses only the first entry of the match
            // list.
            i.PutExtra(RecognizerIntent.ExtraMaxResults, 1);
            i.PutExtra(RecognizerIntent.ExtraLanguage, Java.Util.Locale.Default);
            StartActivityForResult(i, VOICE);
        }

        /// <summary>
        /// Handles the two request codes started from this screen; every result, whatever its code,
        /// is still passed on to the base implementation afterwards.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultVal, Intent? data)
        {
            if(requestCode == VOICE)
			{
                // A cancelled recognizer, or any result other than Ok, leaves REMARKS unchanged.
                if (resultVal == Result.Ok)
                {
                    IList<string> textMatchList = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
                    if (textMatchList.Count != 0)
                    {
                        // The match is appended with no separator, then cut to 500 characters:
                        // with 490 existing characters and a 20-character match the text is 510
                        // long, so the first 500 are kept and the last 10 recognized characters
                        // are dropped.
                        var text = REMARKS.Text + textMatchList[0];

                        if (text.Length > 500)
                        {
                            text = text.Substring(0, 500);
                        }

                        // Only the view is updated here; Item.Remarks takes this text when the
                        // save entry copies REMARKS in.
                        REMARKS.Text = text;
                    }
                    
                }                
            }
			else if (requestCode == RC_TAKE_PICTURE)
			{
                ApplyPhoto();
            }
            base.OnActivityResult(requestCode, resultVal, data);
        }

		/// <summary>
		/// Only the in-memory Item changes; the flag is persisted on save.
		/// </summary>
		private void CANCELED_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
            Item.Canceled = e.IsChecked;
        }

		#region click_events
		// Αλλαγη κατηγοριας
		private void CATEGORY_Click(object sender, EventArgs e)
        {
            string[] _ = { "," };
            // Both projections walk the same Categories sequence, so index i of the description
            // array and index i of the id array describe the same category; the dialog shows
            // descriptions and maps the checked position back to an id.
            IEnumerable<string> values = from s in Library.Helper.dbHelper.Categories select s.DESCRIPTION;
            IEnumerable<string> Values = from s in Library.Helper.dbHelper.Categories select s.OID.ToString();
            string[] CategoryValues = values.ToArray();
            string[] CategoryIds = Values.ToArray();
            // When Item.Category matches no id, FirstOrDefault yields null and IndexOf returns -1,
            // so the dialog opens with no row checked.
            int selected = CategoryIds.ToList().IndexOf(Values.Where(v => v == Item.Category.ToString()).FirstOrDefault());

            EventHandler<DialogClickEventArgs> ds = (s, args) =>
            {
                switch (args.Which)
                {
                    case (int)DialogButtonType.Negative:
                        break;
                    case (int)DialogButtonType.Positive:
                        int selectedPosition = ((AlertDialog)s).ListView.CheckedItemPosition;
                        Guid selectedSerial = Guid.Parse(CategoryIds[selectedPosition]);

                        // Quality and size keep their previous ids; their dialogs build their
                        // lists from the new category, so an old id that is not in the new list
                        // leaves no row preselected.
                        Item.Category = selectedSerial;
                        ApplyCategory();
                        break;
                }
            };
            new AlertDialog.Builder(this).SetTitle(Resource.String.Category).SetPositiveButton("Εντάξει", ds).SetNegativeButton("Ακυρο", ds).SetSingleChoiceItems(CategoryValues, selected, (a, b) =>
            {
            }).Show();
        }

        // Αλλαγη ποιοτητας
        private void QUALITY_Click(object sender, EventArgs e)
        {
            string[] _ = { "," };
            string[] values = new string[0];
            string[] Values = new string[0];
            // The item's category decides which qualities are offered.
            Categorie category = Library.Helper.dbHelper.db.Find<Categorie>(Item.Category);

            // Παιρνε τις ποιοτητες ανα κατηγορια
            List<string> qualities = category.Qualities.Split(',').Select(p => p.Trim()).ToList();
            // Keyed by OID string: a Guid that appears twice in the category's list makes Add
            // throw, and Keys and Values come out in matching order, so index i of both arrays
            // describes the same quality.
            Dictionary<string, string> qualityDetails = new Dictionary<string, string>();
            foreach (string dwebId in qualities)
            {
                Quality qty = Library.Helper.dbHelper.db.Find<Quality>(Guid.Parse(dwebId));
                qualityDetails.Add(qty.OID.ToString(), qty.DESCRIPTION);
            }
            Values = qualityDetails.Keys.ToArray();
            values = qualityDetails.Values.ToArray();
            // Index of the item's current quality in this category's list, or -1 when it is not
            // there.
            int selected = Values.ToList().IndexOf(Values.Where(v => v == Item.Quality.ToString()).FirstOrDefault());
            EventHandler<DialogClickEventArgs> ds = (s, args) =>
            {
                switch (args.Which)
                {
                    case (int)DialogButtonType.Negative:
                        break;
                    case (int)DialogButtonType.Positive:
                        int selectedPosition = ((AlertDialog)s).ListView.CheckedItemPosition;
                        // No row is checked when the item's value is not in this category's list.
                        if (selectedPosition < 0)
                        {
                            break;
                        }
                        string selectedSerial = Values[selectedPosition];

                        Item.Quality = Guid.Parse(selectedSerial);
                        ApplyQuality();
                        break;
                }
            };
            new AlertDialog.Builder(this).SetTitle(Resource.String.Quality).SetPositiveButton("Εντάξει", ds).SetNegativeButton("Ακυρο", ds).SetSingleChoiceItems(values, selected, (a, b) =>
            {
            }).Show();
        }

        // Αλλαγη χρωματος
        private void COLOR_Click(object sender, EventArgs e)
        {
            // Joining Colors against its own OIDs gives the color list in Colors order; that list
            // drives both the labels and the ids below.
            List<Guid> uids = Library.Helper.dbHelper.Colors.Select(i => i.OID).ToList();
            List<AlsaTix.Data.Tables.Color> colors = Library.Helper.dbHelper.Colors.Join(uids, c => c.OID, v => v, (c, v) => c).ToList();

            string[] values = colors.Select(s => s.DESCRIPTION).ToArray();
            string[] Values = colors.Select(s => s.OID.ToString()).ToArray();

            string[] CarpetValues;
            if (!object.Equals(Item.Colors, null))
            {
                // Item.Colors holds comma-separated Guid strings; RemoveEmptyEntries makes an
                // empty string or stray commas give no entries.
                CarpetValues = Item.Colors.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                CarpetValues = "".Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            }
            // One flag per listed color, checked when its OID string appears exactly in
            // Item.Colors, so the stored text must match the Guid.ToString format.
            bool[] boolvalues = Values.Select(c => CarpetValues.Contains(c)).ToArray();

            EventHandler<DialogClickEventArgs> ds = (s, args) =>
            {
                switch (args.Which)
                {
                    case (int)DialogButtonType.Negative:
                        break;
                    case (int)DialogButtonType.Positive:
                        // The sparse array holds positions the list reports as checked or
                        // unchecked, so only entries whose value is true are kept.
                        SparseBooleanArray sparseArray = ((AlertDialog)s).ListView.CheckedItemPositions;

                        string selectedValues = "";

                        for (int i = 0; i < sparseArray.Size(); i++)
                        {
                            bool value = sparseArray.ValueAt(i);
                            int key = sparseArray.KeyAt(i);

                            if (value == true)
                            {
                                // With the first and third colors checked the text grows from ""
                                // to ",a" to ",a,c", and the TrimStart below leaves "a,c".
                                selectedValues = string.Format("{0},{1}", selectedValues, Values[key]);
                            }
                        }

                        // Unchecking every color stores an empty string rather than null, so
                        // ApplyColors shows an empty label instead of "-".
                        Item.Colors = selectedValues.TrimStart(new char[] { ',' });
                        ApplyColors();
                        break;
                }
            };
            EventHandler<DialogMultiChoiceClickEventArgs> dss = (s, args) =>
            {
            };
            new AlertDialog.Builder(this).SetTitle(Resource.String.Color).SetPositiveButton("Εντάξει", ds).SetNegativeButton("Ακυρο", ds).SetMultiChoiceItems(values, boolvalues, dss).Show();
        }

        // Αλλαγη μεγεθους / νουμερου µμ/αυν
        private void SIZE_Click(object sender, EventArgs e)
        {
            string[] _ = { "," };
            List<string> values = new List<string>();
            // Sizes, like qualities, are limited to the list stored on the item's category.
            Categorie category = Library.Helper.dbHelper.db.Find<Categorie>(Item.Category);
            List<string> sizes = category.Sizes.Split(',').Select(p => p.Trim()).ToList();
            // Keyed by OID string, so a size listed twice in the category makes Add throw; keys
            // and values stay in matching order.
            Dictionary<string, string> valueDetails = new Dictionary<string, string>();
            foreach (string dwebId in sizes)
            {
                Size sz = Library.Helper.dbHelper.db.Find<Size>(Guid.Parse(dwebId));
                valueDetails.Add(sz.OID.ToString(), sz.DESCRIPTION);
            }
            string[] Values = valueDetails.Keys.ToArray();
            string[] svalues = valueDetails.Values.ToArray();
            // Index of the item's current size, or -1 when the category does not list it.
            int selected = Values.ToList().IndexOf(Values.Where(v => v == Item.Size.ToString()).FirstOrDefault());

            EventHandler<DialogClickEventArgs> ds = (s, args) =>
            {
                switch (args.Which)
                {
                    case (int)DialogButtonType.Negative:
                        break;
                    case (int)DialogButtonType.Positive:
                        int selectedPosition = ((AlertDialog)s).ListView.CheckedItemPosition;
                        // No row is checked when the item's value is not in this category's list.
                        if (selectedPosition < 0)
                        {
                            break;
                        }
                        var selectedSerial = Guid.Parse(Values[selectedPosition]);

                        Item.Size = selectedSerial;
                        ApplySize();
                        break;
                }
            };
            new AlertDialog.Builder(this).SetTitle(Resource.String.Size).SetPositiveButton("Εντάξει", ds).SetNegativeButton("Ακυρο", ds).SetSingleChoiceItems(svalues, selected, (a, b) =>
            {
            }).Show();
        }

        // Αλλαγη εργασιας
        private void SERVICE_Click(object sender, EventArgs e)
        {
            // The joined list keeps Services order and feeds both the labels and the ids.
            List<Guid> uids = Library.Helper.dbHelper.Services.Select(i => i.OID).ToList();
            List<Service> services = Library.Helper.dbHelper.Services.Join(uids, c => c.OID, v => v, (c, v) => c).ToList();


            string[] _ = { "," };
            string[] values = services.Select(s => s.DESCRIPTION).ToArray();
            string[] Values = services.Select(s => s.OID.ToString()).ToArray();

            int selected = -1;
            // An empty service, or one equal to the appointment's main service, preselects the
            // main service; any other value preselects the item's own service, matching what
            // ApplyService shows.
            if (!object.Equals(Item.Service, Guid.Empty) && !object.Equals(Item.Service, App.MainService))
            {
                selected = Values.ToList().IndexOf(Values.Where(v => v == Item.Service.ToString()).FirstOrDefault());
            }
            else
            {
                selected = Values.ToList().IndexOf(Values.Where(v => v == App.MainService.ToString()).FirstOrDefault());
            }

            EventHandler<DialogClickEventArgs> ds = (s, args) =>
            {
                switch (args.Which)
                {
                    case (int)DialogButtonType.Negative:
                        break;
                    case (int)DialogButtonType.Positive:
                        int selectedPosition = ((AlertDialog)s).ListView.CheckedItemPosition;
                        var selectedSerial = Guid.Parse(Values[selectedPosition]);

                        // Choosing the main service stores its Guid on the item, and ApplyService
                        // still shows it through its main-service branch.
                        Item.Service = selectedSerial;
                        ApplyService();
                        break;
                }
            };
            new AlertDialog.Builder(this).SetTitle(Resource.String.Service).SetPositiveButton("Εντάξει", ds).SetNegativeButton("Ακυρο", ds).SetSingleChoiceItems(values, selected, (a, b) =>
            {
            }).Show();
        }

        // Αλλαγή διορθώσεων
        private void REPAIRS_Click(object sender, EventArgs e)
        {
            // Repair options come from the Repairs list, typed as Service rows, and follow the
            // same checked-list flow as colors.
            List<Guid> uids = Library.Helper.dbHelper.Repairs.Select(i => i.OID).ToList();
            List<Service> services = Library.Helper.dbHelper.Repairs.Join(uids, c => c.OID, v => v, (c, v) => c).ToList();

            string[] _ = { "," };
            string[] values = services.Select(s => s.DESCRIPTION).ToArray();
            string[] Values = services.Select(s => s.OID.ToString()).ToArray();

            string[] CarpetValues;
            if (!object.Equals(Item.Repairs, null))
            {
                CarpetValues = Item.Repairs.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                CarpetValues = "".Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            }
            // Preselects every repair whose OID string appears exactly in Item.Repairs.
            bool[] boolvalues = Values.Select(c => CarpetValues.Contains(c)).ToArray();

            EventHandler<DialogClickEventArgs> ds = (s, args) =>
            {
                switch (args.Which)
                {
                    case (int)DialogButtonType.Negative:
                        break;
                    case (int)DialogButtonType.Positive:
                        SparseBooleanArray sparseArray = ((AlertDialog)s).ListView.CheckedItemPositions;

                        string selectedValues = "";

                        for (int i = 0; i < sparseArray.Size(); i++)
                        {
                            bool value = sparseArray.ValueAt(i);
                            int key = sparseArray.KeyAt(i);

                            if (value == true)
                            {
                                selectedValues = string.Format("{0},{1}", selectedValues, Values[key]);
                            }
                        }

                        // Same building as for colors: checked ids are joined with commas, and an
                        // empty selection stores an empty string.
                        Item.Repairs = selectedValues.TrimStart(new char[] { ',' });
                        ApplyRepairs();
                        break;
                }
            };
            EventHandler<DialogMultiChoiceClickEventArgs> dss = (s, args) =>
            {
            };
            new AlertDialog.Builder(this).SetTitle(Resource.String.Service).SetPositiveButton("Εντάξει", ds).SetNegativeButton("Ακυρο", ds).SetMultiChoiceItems(values, boolvalues, dss).Show();
        }

        // Αλλαγή παρατηρήσεων ειδους
        private void MULTIREMS_Click(object sender, EventArgs e)
        {
            // Remark options are read again from the CarpetRemark table each time the dialog
            // opens.
            List<CarpetRemark> remarks = Library.Helper.dbHelper.db.Table<CarpetRemark>().ToList();

            string[] _ = { "," };
            string[] values = remarks.Select(s => s.DESCRIPTION).ToArray();
            string[] Values = remarks.Select(s => s.OID.ToString()).ToArray();

            string[] CarpetValues;
            if (!object.Equals(Item.CarpetRemarks, null))
            {
                CarpetValues = Item.CarpetRemarks.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                CarpetValues = "".Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            }
            // Preselects every remark whose OID string appears exactly in Item.CarpetRemarks.
            bool[] boolvalues = Values.Select(c => CarpetValues.Contains(c)).ToArray();

            EventHandler<DialogClickEventArgs> ds = (s, args) =>
            {
                switch (args.Which)
                {
                    case (int)DialogButtonType.Negative:
                        break;
                    case (int)DialogButtonType.Positive:
                        SparseBooleanArray sparseArray = ((AlertDialog)s).ListView.CheckedItemPositions;

                        string selectedValues = "";

                        for (int i = 0; i < sparseArray.Size(); i++)
                        {
                            bool value = sparseArray.ValueAt(i);
                            int key = sparseArray.KeyAt(i);

                            if (value == true)
                            {
                                selectedValues = string.Format("{0},{1}", selectedValues, Values[key]);
                            }
                        }

                        // Checked remark ids are joined with commas and the leading comma is
                        // trimmed; an empty selection stores an empty string.
                        Item.CarpetRemarks = selectedValues.TrimStart(new char[] { ',' });
                        ApplyRemarks();
                        break;
                }
            };
            EventHandler<DialogMultiChoiceClickEventArgs> dss = (s, args) =>
            {
            };
            new AlertDialog.Builder(this).SetTitle(Resource.String.ItemRemarks).SetPositiveButton("Εντάξει", ds).SetNegativeButton("Ακυρο", ds).SetMultiChoiceItems(values, boolvalues, dss).Show();
        }

        // Αλλαγή είσπραξης
        private void KEEPING_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Item.Keeping is three-valued: -1 follows the appointment, 0 and 1 are explicit
            // overrides. With App.Keeping true, switching off stores 0, and switching back on
            // matches the appointment and stores -1 again.
            if (App.Keeping == e.IsChecked)
            {
                Item.Keeping = -1;
            }
            else
            {
                Item.Keeping = Convert.ToInt16(e.IsChecked);
            }
            // ApplyKeeping writes back the value the switch already shows, and a CompoundButton
            // raises CheckedChange only on a real change, so this does not run the handler again.
            ApplyKeeping();
        }

        // Αλλαγή κωδικού
        private void OID_Click(object sender, EventArgs e)
        {
            if (App.Printed)
            {
                EventHandler<DialogClickEventArgs> ok = (a, b) => { };
                new AlertDialog.Builder(this).SetTitle("Επιλογή κωδικού").SetPositiveButton("Εντάξει", ok).SetMessage("Το παραστατικό έχει εκτυπωθεί").Show();
                return;
            }
            var rolllist = from r in Library.Helper.dbHelper.db.Table<Roll>().ToList() select r;
            var orderedRoll = rolllist.OrderBy(x => x.Starts);

            List<string> free = new List<string>();
            var all = (from u in Library.Helper.dbHelper.db.Table<Incoming>() select u.Carpet).ToList();

            foreach (Roll rol in orderedRoll)
            {
                for (long i = rol.Starts; i <= rol.Ends; i++)
                {
                    if (!all.Contains(i))
                    {
                        free.Add(i.ToString());
                    }
                }
            }
            EventHandler<DialogClickEventArgs> ds = (s, args) =>
            {
                int selectedPosition = ((AlertDialog)s).ListView.CheckedItemPosition;
                var selectedValue = free[selectedPosition];

                CODE.Text = selectedValue;
                Item.Carpet = Convert.ToInt64(selectedValue);
            };
            new AlertDialog.Builder(this).SetTitle("Επιλογή Κωδικού").SetPositiveButton("Εντάξει", ds).SetNegativeButton("Ακυρο", (a, b) =>
            {
            }).SetSingleChoiceItems(free.ToArray(), 0, (a, b) =>
            {
            }).Show();
        }
        // Διαγραφη του ειδους απο το καροτσακι
        private void OID_LongClick(object sender, View.LongClickEventArgs e)
        {
            Item.Carpet = 0;
            Library.Helper.dbHelper.db.Update(Item);
            ApplySerial();
        }
        #endregion

        #region Apply
        /// <summary>
        /// Fills every view from Item and App; it runs in OnCreate before any handler is attached,
        /// so setting CANCELED.Checked and KEEPING.Checked here does not change Item.
        /// </summary>
        private void ApplyValues()
        {
            ApplySerial();
            ApplyPhoto();
            ApplyKeeping();
            CANCELED.Checked = Item.Canceled;
            ApplyCategory();
            ApplyQuality();
            ApplySize();
            ApplyService();
            ApplyRepairs();
            ApplyRemarks();
            ApplyColors();
            // Remarks are shown as free text, apart from the remark ids listed in MULTIREMS.
            REMARKS.Text = Item.Remarks;
        }

        /// <summary>
        /// Splits the decimal digits of Item.Carpet into year (first 4), collaborator (next 3) and
        /// code (next 5); for example 202401200345 gives "2024", "012" and "00345". The number
        /// needs at least 12 digits or Substring throws, and digits after the twelfth are not
        /// shown.
        /// </summary>
        private void ApplySerial()
        {
            if (!object.Equals(Item.OID, null) && Item.Carpet > 0)
            {
                YEAR.Text = Item.Carpet.ToString().Substring(0, 4);
                COLLABORATOR.Text = Item.Carpet.ToString().Substring(4, 3);
                CODE.Text = Item.Carpet.ToString().Substring(7, 5);
            }
            else
            {
                // With no serial (Carpet 0 or below) the texts are cleared so the resource hints
                // show instead.
                YEAR.Text = null;
                YEAR.Hint = BaseContext.GetString(Resource.String.YEAR);
                COLLABORATOR.Text = null;
                COLLABORATOR.Hint = BaseContext.GetString(Resource.String.COLLABORATOR);
                CODE.Text = null;
                CODE.Hint = BaseContext.GetString(Resource.String.CODE);
            }
        }

        private void ApplyKeeping()
        {
            // Only 0 and 1 are explicit overrides; any other value, such as the -1 written when
            // the switch matches the appointment, falls back to App.Keeping.
            if (Item.Keeping == 0 | Item.Keeping == 1)
            {
                KEEPING.Checked = Convert.ToBoolean(Item.Keeping);
            }
            else
            {
                KEEPING.Checked = App.Keeping;
            }
        }

        /// <summary>
        /// Turns the stored repair ids into a comma-separated list of descriptions: null shows "-",
        /// an empty string shows an empty label, and ids with no matching repair are skipped.
        /// </summary>
        private void ApplyRepairs()
        {
            if (!object.Equals(Item.Repairs, null))
            {
                string Repairs = "";
                foreach (var s in Item.Repairs.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Guid.Parse throws FormatException on an entry that is not a Guid.
                    var rep = Library.Helper.dbHelper.Repairs.Where(rp => rp.OID == Guid.Parse(s)).FirstOrDefault();
                    if (!object.Equals(rep, null))
                    {
                        Repairs = string.Format("{0},{1}", Repairs, rep.DESCRIPTION);
                    }
                }
                REPAIRS.Text = Repairs.TrimStart(new char[] { ',' });
            }
            else
            {
                REPAIRS.Text = "-";
            }
        }

        /// <summary>
        /// Same display rule as repairs, with descriptions taken from the CarpetRemark table.
        /// </summary>
        private void ApplyRemarks()
        {
            if (!object.Equals(Item.CarpetRemarks, null))
            {
                string CarpetRemarks = "";
                foreach (var s in Item.CarpetRemarks.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // The whole CarpetRemark table is loaded again for every stored id.
                    var rem = Library.Helper.dbHelper.db.Table<CarpetRemark>().ToList().Where(rp => rp.OID == Guid.Parse(s)).FirstOrDefault();
                    if (!object.Equals(rem, null))
                    {
                        CarpetRemarks = string.Format("{0},{1}", CarpetRemarks, rem.DESCRIPTION);
                    }
                }
                MULTIREMS.Text = CarpetRemarks.TrimStart(new char[] { ',' });
            }
            else
            {
                MULTIREMS.Text = "-";
            }
        }

        /// <summary>
        /// Same display rule as repairs, with descriptions taken from Colors.
        /// </summary>
        private void ApplyColors()
        {
            if (!object.Equals(Item.Colors, null))
            {
                string Colors = "";
                foreach (var s in Item.Colors.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var col = Library.Helper.dbHelper.Colors.Where(rp => rp.OID == Guid.Parse(s)).FirstOrDefault();
                    if (!object.Equals(col, null))
                    {
                        Colors = string.Format("{0},{1}", Colors, col.DESCRIPTION);
                    }
                }
                COLOR.Text = Colors.TrimStart(new char[] { ',' });
            }
            else
            {
                COLOR.Text = "-";
            }
        }


        /// <summary>
        /// When no file exists for the item, the image view keeps whatever it already shows.
        /// </summary>
        private void ApplyPhoto()
        {
            if (PhotoFile.Exists())
            {
                PHOTO.SetImageURI(Android.Net.Uri.FromFile(PhotoFile));
            }
        }
        /// <summary>
        /// Item.Category must match an entry in Categories, otherwise FirstOrDefault yields null
        /// and reading DESCRIPTION throws; the same holds for the quality and size lookups below.
        /// </summary>
        private void ApplyCategory()
        {
            var cat = Library.Helper.dbHelper.Categories.Where(c => c.OID == Item.Category).FirstOrDefault();
            CATEGORY.Text = cat.DESCRIPTION;
        }
        private void ApplyQuality()
        {
            var quality = Library.Helper.dbHelper.Qualities.Where(c => c.OID == Item.Quality).FirstOrDefault();
            QUALITY.Text = quality.DESCRIPTION;
        }

        private void ApplySize()
        {
            var size = Library.Helper.dbHelper.Sizes.Where(c => c.OID == Item.Size).FirstOrDefault();
            SIZE.Text = size.DESCRIPTION;
        }

        /// <summary>
        /// Mirrors the preselection in SERVICE_Click: an empty service or the main service shows
        /// the appointment's main service; App.MainService must then exist in Services.
        /// </summary>
        private void ApplyService()
        {
            if (!object.Equals(Item.Service, Guid.Empty) && !object.Equals(Item.Service, App.MainService))
            {
                var service = Library.Helper.dbHelper.Services.Where(c => c.OID == Item.Service).FirstOrDefault();
                SERVICE.Text = service.DESCRIPTION;
            }
            else
            {
                var service = Library.Helper.dbHelper.Services.Where(c => c.OID == App.MainService).FirstOrDefault();
                SERVICE.Text = service.DESCRIPTION;
            }
        }
        #endregion
        #region ActionBar
        /// <summary>
        /// Menu ids 9000 (save), 9991 (photo) and 9001 (delete) are matched in
        /// OnOptionsItemSelected; delete is added only while the appointment has not been printed.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Κουμπι αποθηκευσης
            IMenuItem save = menu.Add(0, 9000, 0, Resource.String.Save);
            save.SetIcon(Resource.Drawable.check_box_selected);
            save.SetShowAsAction(ShowAsAction.Always);
            #region Photo
            menu.Add(0, 9991, 0, Resource.String.Photo).SetShowAsAction(ShowAsAction.Never);
            #endregion
            // Κουμπι διαγραφης (μονο αν δεν εχει εκτυπωθει το παραστατικο)
            if (!App.Printed)
            {
                menu.Add(0, 9001, 0, Resource.String.Delete).SetShowAsAction(ShowAsAction.Never);
            }
            return true;
        }

        /// <summary>
        /// Storage permissions are requested together with the camera, although only the camera
        /// permission is checked before a capture.
        /// </summary>
        private static readonly string[] REQUIRED_PERMISSIONS = new string[]
				{
						Android.Manifest.Permission.Camera,
						Android.Manifest.Permission.ReadExternalStorage,
						Android.Manifest.Permission.WriteExternalStorage
				};
        /// <summary>
        /// Request code passed with the permission request.
        /// </summary>
        private static readonly int RC_REQUEST_CAMERA_PERMISSION = 1000;
        /// <summary>
        /// Dispatches the action bar entries; every case except Home ends by falling through to the
        /// base implementation.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Home leaves without writing Item, so unsaved dialog changes are dropped.
                case Android.Resource.Id.Home:
                    SetResult(Result.Canceled);
                    Finish();
                    return true;
                case 9000:
                    {
                        #region Save
                        try
                        {
                            // Remarks reach Item only here, after any typing or dictation into
                            // REMARKS.
                            Item.Remarks = REMARKS.Text;
                            Library.Helper.dbHelper.db.Update(Item);
                            Intent intent = new Intent();
                            intent.PutExtra(EXTRA_NAME, Item.OID.ToString());
                            SetResult(Result.Ok, intent);
                            Finish();
                        }
                        catch (Exception e)
                        {

                            // On failure the exception message is shown and the activity stays
                            // open with its edits.
                            AlertDialog.Builder bs = new AlertDialog.Builder(this);
                            bs.SetNegativeButton("Εντάξει", (a, b) =>
                            {
                            });
                            AlertDialog alert = bs.Create();
                            alert.SetTitle("Αποθήκευση είδους");
                            alert.SetMessage(e.Message);
                            alert.Show();
                        }
                        break;
                        #endregion
                    }
                case 9001:
                    {
                        #region Delete
                        try
                        {
                            // The id is kept before the row is deleted so it can still be returned
                            // to the caller.
                            var id = Item.OID;
                            Library.Helper.dbHelper.db.Delete(Item);
                            Intent intent = new Intent();
                            intent.PutExtra(EXTRA_NAME, id.ToString());
                            SetResult(Result.Ok, intent);
                            Finish();
                        }
                        catch (Exception e)
                        {

                            AlertDialog.Builder bs = new AlertDialog.Builder(this);
                            bs.SetNegativeButton("Εντάξει", (a, b) =>
                            {
                            });
                            AlertDialog alert = bs.Create();
                            alert.SetTitle("Αποθήκευση είδους");
                            alert.SetMessage(e.Message);
                            alert.Show();
                        }
                        break;
                        #endregion
                    }
                case 9991:
                    {
                        #region Photo
                        Android.OS.StrictMode.SetVmPolicy(new Android.OS.StrictMode.VmPolicy.Builder().Build());
                        // Έλεγχος δικαιωματων πριν την λήψη
                        if(ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted)
                        {
                            try
                            {
                                // The Carpets folder must exist before PhotoFile is checked or
                                // written.
                                CreateDirectoryForPictures();
                                // An existing photo is replaced only after confirmation; the read
                                // of PhotoFile here has already set _file, so the Delete in the
                                // positive button acts on that same file.
                                if (!PhotoFile.Exists())
                                {
                                    TakeNewPhoto();
                                }
                                else
                                {
                                    AlertDialog.Builder bs = new AlertDialog.Builder(this);
                                    bs.SetTitle("Λήψη φωτογραφίας");
                                    bs.SetMessage("Υπάρχει ήδη μια φωτογραφία για το είδος. Θέλετε να αντικατασταθεί ?");
                                    bs.SetPositiveButton("Εντάξει", (a, b) =>
                                    {
                                        _file.Delete();

                                        TakeNewPhoto();
                                    });
                                    bs.SetNegativeButton("Ακυρο", (a, b) =>
                                    {
                                    });
                                    bs.Show();
                                }
                            }
                            catch (Exception e)
                            {
                                Library.Helper.ErrorMessage("Λήψη φωτογραφίας είδους", e.Message, false);
                            }
                        }else
						{
                            // Without the camera grant nothing is captured on this tap; the entry
                            // has to be chosen again once permission is given.
                            RequestCameraPermission();
						}

                        break;
                        #endregion
                    }
            }
            return base.OnOptionsItemSelected(item);
        }
        /// <summary>
        /// Starts the async capture and reports on the UI thread: a faulted task shows its
        /// exception message, a completed one shows a success snackbar, and a cancelled task shows
        /// nothing.
        /// </summary>
        private void TakeNewPhoto()
        {
            try
            {
                TakePhotoAsync().ContinueWith(t =>
                {
                    if (t.IsFaulted)
                        Helper.ErrorMessage("Λήψη φωτογραφίας", t.Exception.Message, false);
                    else if (t.IsCompletedSuccessfully)
                        Helper.ShowMessage("Λήψη φωτογραφίας", "Η φωτογραφία είδους αποθηκεύτηκε με επιτυχία", Snackbar.LengthIndefinite, Library.MessageBoxButtons.OK, false);
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception e)
            {
                // Catches only exceptions thrown while the capture is being started, before its
                // first await; later failures arrive through the faulted task.
                Library.Helper.ErrorMessage("Λήψη φωτογραφίας", e.Message, false);
            }
        }

        /// <summary>
        /// The photo is captured through Xamarin.Essentials and copied into CarpetPhotoDir under the
        /// same file name as PhotoFile, which is the item's Carpet number.
        /// </summary>
        private async Task TakePhotoAsync()
        {
            // Awaits the camera UI, passing the item OID as the picker title.
            var photo = await MediaPicker.CapturePhotoAsync(new MediaPickerOptions
            {
                Title = $"{Item.OID}"
            });
            // The copy keeps PhotoFile's name, which is the item's Carpet number.
            var newFile = System.IO.Path.Combine(Library.Settings.CarpetPhotoDir.ToString(), PhotoFile.Name);

            using (var stream = await photo.OpenReadAsync())
            using (var newStream = System.IO.File.OpenWrite(newFile))
                await stream.CopyToAsync(newStream);
        }

		private void RequestCameraPermission()
		{
			// If the camera was denied before, a snackbar explains why and asks for all required
			// permissions from its action; otherwise they are requested directly.
			if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera))
			{
				// Provide an additional rationale to the user. This would happen if the user denied the
				// request previously, but didn't check the "Don't ask again" checkbox.
				Snackbar.Make(FindViewById(Android.Resource.Id.Content), Resource.String.permission_camera_rationale,
											Snackbar.LengthIndefinite)
					.SetAction(Resource.String.permission_camera_ok, delegate
					{
						// Request permission
						ActivityCompat.RequestPermissions(this, REQUIRED_PERMISSIONS,
														RC_REQUEST_CAMERA_PERMISSION);
					})
					.Show();
			}
			else
			{
				// Request permission. It's possible this can be auto answered if device policy
				// sets the permission in a given state or the user denied the permission
				// previously and checked "Never ask again".
				ActivityCompat.RequestPermissions(this, REQUIRED_PERMISSIONS,
												RC_REQUEST_CAMERA_PERMISSION);
			}
		}

		/// <summary>
		/// App-specific external DCIM folder with a Carpets subfolder, created lazily and cached in
		/// _dir.
		/// </summary>
		private File PhotoDir
		{
			get
			{
				if (object.Equals(_dir, null))
				{
                    _dir = new File(BaseContext.GetExternalFilesDir(Environment.DirectoryDcim), "Carpets");
                }
				return _dir;
			}

		}
		private File PhotoFile
		{
			get
			{
				if (object.Equals(_file, null))
				{
					// For example, Carpet 202401200345 gives a file named "202401200345" in
					// PhotoDir; an item with no serial maps to a file named "0".
					_file = new File(PhotoDir, $"{Item.Carpet}");
				}
                return _file;
            }
		}

		/// <summary>
		/// Mkdirs also creates missing parent folders; its boolean result is not checked.
		/// </summary>
		private void CreateDirectoryForPictures()
		{
			try
			{
				if (!PhotoDir.Exists())
				{
					PhotoDir.Mkdirs();
				}
			}
			catch (Exception e)
			{
                throw e;
			}
		}
		#endregion
	}
}
