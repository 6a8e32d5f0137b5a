/*
 * Shows an Android screen for creating or editing one customer row in the local database, along
 * with its lookup references and map coordinates. OnCreate picks the customer: it loads an
 * existing one by the OID intent extra, or builds a new one whose references point at rows keyed
 * by Guid.Empty. It then binds the views and fills them through InitFields. Each lookup field
 * opens a single-choice dialog that writes the chosen Guid straight into the shared customer
 * object. The save menu item copies the text fields back, inserts or updates the row and returns
 * its OID to the caller. A location lookup stores device coordinates in the shared location field
 * and fills the address from a reverse-geocoded placemark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ADB = Android.Gms.Maps;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Babel.Licensing;
using Google.Android.Material.TextField;
using AlsaTix;
using AlsaTix.Data.Tables;
using AlsaTix.Library;
using Xamarin.Essentials;
using static AlsaTix.Library.Helper;
using Location = Xamarin.Essentials.Location;
using Task = System.Threading.Tasks.Task;

namespace AlsaTix.Activities
{
    /// <summary>
    /// Registers the screen as an activity locked to portrait; the label is the title Android shows
    /// for it.
    /// </summary>
    [global::Android.App.Activity(Label = "Στοιχεία πελάτη", Theme = "@style/UltraClean", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class Customer : AppCompatActivity
    {        
        /// <summary>
        /// Key of the intent extra carrying the customer's Guid as a string. OnCreate and Item read
        /// it, and the save path writes it back into the result intent.
        /// </summary>
        public const string EXTRA_OID = "OID";

        /// <summary>
        /// The customer being edited. OnCreate sets it, Item may fill it lazily, the dialog
        /// handlers change it and the save branch writes it to the database through this field
        /// directly.
        /// </summary>
        protected internal AlsaTix.Data.Tables.Customer _Item = default; 

        private AppCompatAutoCompleteTextView branch;
        private AppCompatAutoCompleteTextView collaborator;
        private TextInputEditText lastname;
        private TextInputEditText firstname;
        private TextInputEditText address;
        private TextInputEditText areacode;
        private TextInputEditText homephone;
        private TextInputEditText mobilephone;
        private TextInputEditText extraphone1;
        private TextInputEditText extraphone2;
        private AppCompatAutoCompleteTextView region;
        private AppCompatAutoCompleteTextView profession;
        private TextInputEditText vat;
        private AppCompatAutoCompleteTextView taxoffice;
        private AppCompatAutoCompleteTextView pricelist;
        private TextInputEditText remarks;
        private AppCompatAutoCompleteTextView floor;
        private AppCompatAutoCompleteTextView adverticement;
        private AppCompatAutoCompleteTextView payment;
        private TextInputLayout GroupRegion;
        private TextInputLayout mobilewraper;
        /// <summary>
        /// Coordinates saved with the customer. OnCreate parses them from an existing row, and
        /// GetCurrentLocation replaces them. For a new customer this stays null until a location is
        /// fetched, and the save path then writes "0".
        /// </summary>
        private Location location;

        /// <summary>
        /// Returns the cached customer when set. Otherwise it asks Helper.Deliveries for the
        /// customer named by the OID extra, turns the result into a local row, inserts it and
        /// caches it. If nothing comes back, the result stays default (null).
        /// </summary>
        public  AlsaTix.Data.Tables.Customer Item
        {
            get
            {
                if (object.Equals(_Item, default(AlsaTix.Data.Tables.Customer)))
                {                    
                    var itemOID = Intent.GetStringExtra(EXTRA_OID);
                    // The string form of Guid.Empty means there is no customer to fetch, so _Item
                    // stays default.
                    if (itemOID !=  System.Guid.Empty.ToString())
                    {
                        var dr = (AlsaTix.Deliveries.Customer)AlsaTix.Library.Helper.Deliveries.GetObject("Customer", itemOID, DID);
                        if  (!object.Equals(dr, default(AlsaTix.Deliveries.Customer) ) )
                        {
                            var item = new AlsaTix.Data.Tables.Customer(dr);
                            // Inserting here lets the save path find the row by OID, so it takes
                            // the Update branch instead of inserting a duplicate.
                            dbHelper.db.Insert(item);
                            _Item = item;
                        }
                    }
                }
                return _Item;
            }
            private set { 
                _Item = value; 
            }
        }
        
        /// <summary>
        /// The order of steps matters: _Item must exist before the views are filled, and the views
        /// must be found before handlers are attached and InitFields runs.
        /// </summary>
        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {            
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.simple_tabs);
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.tlbTitle);
            SetSupportActionBar(toolbar);
            // The up arrow arrives in OnOptionsItemSelected as the Home item, which closes the
            // screen without saving.
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            var itemOID = Intent.GetStringExtra(EXTRA_OID);

            // An OID extra means an existing customer is edited; without it a new customer is
            // created.
            if (!object.Equals(itemOID, null))
            {
                // The Guid constructor throws FormatException if the extra is not a valid Guid
                // string.
                var GID = new System.Guid(itemOID);
                // SingleOrDefault yields null when no row matches. In that case Item fetches the
                // customer from the server and stores it locally.
                _Item = dbHelper.db.Table<AlsaTix.Data.Tables.Customer>().Where(c => c.OID == GID).SingleOrDefault();
                location = new Location(Convert.ToDouble(Item.Lat?.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture), Convert.ToDouble(Item.Lon?.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture));
            }
            else
            {
                // A new customer gets a fresh Guid, "0" coordinates and references to the rows
                // stored under Guid.Empty in each lookup table. Those rows must exist, because
                // Find returns null otherwise and reading .OID or .COLOR would throw. CreatedByMe
                // marks the row as made on this device.
                var GID = System.Guid.NewGuid();
                _Item = new AlsaTix.Data.Tables.Customer()
                {
                    OID = GID,
                    Region = System.Guid.Empty,
                    Floor = System.Guid.Empty,
                    Profession = System.Guid.Empty,
                    Lat = 0.ToString(),
                    Lon = 0.ToString(),
                    TaxOffice = System.Guid.Empty,
                    Collaborator = dbHelper.db.Find<Collaborator>(System.Guid.Empty).OID,
                    Color = dbHelper.db.Find<Collaborator>(System.Guid.Empty).COLOR,
                    Pricelist = dbHelper.db.Find<Pricelist>(System.Guid.Empty).OID,
                    PaymentMethod = dbHelper.db.Find<PaymentMethod>(System.Guid.Empty).OID,
                    Branch = dbHelper.db.Find<Pricelist>(System.Guid.Empty).OID,
                    Advertisement = dbHelper.db.Find<Advertisement>(System.Guid.Empty).OID,
                    CreatedByMe = true
                };
            }

            // Every id must exist in the simple_tabs layout; a missing view would be null and the
            // handler wiring below would throw.
            collaborator = FindViewById<AppCompatAutoCompleteTextView>(Resource.Id.txtCollaborator);
            lastname = FindViewById<TextInputEditText>(Resource.Id.txtLastname);
            firstname = FindViewById<TextInputEditText>(Resource.Id.txtFirstname);
            address = FindViewById<TextInputEditText>(Resource.Id.txtStreet);
            areacode = FindViewById<TextInputEditText>(Resource.Id.txtCityId);
            homephone = FindViewById<TextInputEditText>(Resource.Id.txtHomephone);
            mobilephone = FindViewById<TextInputEditText>(Resource.Id.txtMobilephone);
            extraphone1 = FindViewById<TextInputEditText>(Resource.Id.txtPhone1);
            extraphone2 = FindViewById<TextInputEditText>(Resource.Id.txtPhone2);
            region = FindViewById<AppCompatAutoCompleteTextView>(Resource.Id.txtRegion);
            vat = FindViewById<TextInputEditText>(Resource.Id.txtVat);
            profession = FindViewById<AppCompatAutoCompleteTextView>(Resource.Id.txtProfession);
            taxoffice = FindViewById<AppCompatAutoCompleteTextView>(Resource.Id.txtTaxOffice);
            pricelist = FindViewById<AppCompatAutoCompleteTextView>(Resource.Id.txtPricelist);
            branch = FindViewById<AppCompatAutoCompleteTextView>(Resource.Id.txtBranch);
            remarks = FindViewById<TextInputEditText>(Resource.Id.txtRemarks);
            floor = FindViewById<AppCompatAutoCompleteTextView>(Resource.Id.txtFloor);
            adverticement = FindViewById<AppCompatAutoCompleteTextView>(Resource.Id.txtAdverticement);
            payment = FindViewById<AppCompatAutoCompleteTextView>(Resource.Id.txtPayment);

            // A tap on any lookup field opens a picker dialog instead of relying on typed text.
            branch.Click += Branch_Click;
            collaborator.Click += Collaborator_Click;
            region.Click += Region_Click;
            profession.Click += Profession_Click;
            taxoffice.Click += Taxoffice_Click;
            pricelist.Click += Pricelist_Click;
            floor.Click += Floor_Click;
            adverticement.Click += Adverticement_Click;
            payment.Click += Payment_Click;

            // These adapters list every row's description in table order, whereas the tap dialogs
            // show only enabled rows with a description, sorted.
            branch.Adapter = new global::Android.Widget.ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleListItemSingleChoice, Branches);
            collaborator.Adapter = new global::Android.Widget.ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleListItemSingleChoice, Collaborators);
            region.Adapter = new global::Android.Widget.ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleListItemSingleChoice, Regions );
            profession.Adapter = new global::Android.Widget.ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleListItemSingleChoice, Professions );
            taxoffice.Adapter = new global::Android.Widget.ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleListItemSingleChoice, TaxOffices );
            pricelist.Adapter = new global::Android.Widget.ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleListItemSingleChoice, Pricelists  );
            floor.Adapter = new global::Android.Widget.ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleListItemSingleChoice, Floors  );
            adverticement.Adapter = new global::Android.Widget.ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleListItemSingleChoice, Adverticements  );
            payment.Adapter = new global::Android.Widget.ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleListItemSingleChoice, Payments  );

            // The end icon of the address input is made pressable and tied to the location lookup,
            // so tapping it can fill the address from the current position.
            var groupAddress = FindViewById<TextInputLayout>(Resource.Id.GroupAddress);
            var rightIcon  = groupAddress.FindViewById<Google.Android.Material.Internal.CheckableImageButton>(Resource.Id.text_input_end_icon);
            rightIcon.Pressable = true;
            rightIcon.Click += Address_RightButton_Click;


            // Fills the fields from Item; this must come after the views above have been found.
            InitFields();
            collaborator.LongClick += Collaborator_LongClick; 
        }

        /// <summary>
        /// An async void handler; the returned bool is ignored, and GetCurrentLocation catches its
        /// own exceptions.
        /// </summary>
        private async void Address_RightButton_Click(object sender, EventArgs e) => await GetCurrentLocation() ;

        /// <summary>
        /// Builds two parallel arrays, Names and Values, from enabled floors that have a
        /// description, sorted by description, so one index addresses both. It opens a
        /// single-choice dialog with the current floor preselected, and on OK writes the chosen
        /// Guid into Item.Floor and its name into the field. Nothing reaches the database until
        /// Save.
        /// </summary>
        private  void Floor_Click(object sender, EventArgs e)
        {
            var Items = dbHelper.db.Table<AlsaTix.Data.Tables.Floor>().Where(x => x.ENABLED == true && !string.IsNullOrEmpty(x.DESCRIPTION)).OrderBy(x  => x.DESCRIPTION).ToList();
            var Names = Items.Select(s => s.DESCRIPTION).ToArray();
            var Values = Items.Select(s => s.OID.ToString() ).ToArray();
            int currentIndex = -1;
            // Example: Values = [A, B, C] and Item.Floor equals B, so currentIndex is 1. If the
            // current Guid is not in the list (e.g. Guid.Empty), FirstOrDefault gives null,
            // IndexOf(null) gives -1 and no row is preselected.
            currentIndex=Values.ToList().IndexOf ( Values.Where(v => (v == Item.Floor.ToString() )).FirstOrDefault() );
                
            // Both buttons share this handler, but only the Positive case changes anything;
            // Negative leaves Item as it was.
            EventHandler<global::Android.Content.DialogClickEventArgs> PositiveButton = (object s, global::Android.Content.DialogClickEventArgs args) => {
                    int Index;
                    Guid Value;
                switch (args.Which)
                {
                    case (int)global::Android.Content.DialogButtonType.Positive:
                        // CheckedItemPosition is -1 when no row is checked, e.g. nothing was
                        // preselected and the user pressed OK without tapping a row, so nothing is
                        // changed.
                        Index = ((global::Android.App.AlertDialog)s).ListView.CheckedItemPosition;
                        if (Index < 0)
                            break;
                        // Index is valid for Values and Names alike because both come from the
                        // same Items list in the same order.
                        Value = Guid.Parse(Values[Index]);
                        Item.Floor = Value;
                        floor.Text = Names[Index];
                        break;
                    case (int)global::Android.Content.DialogButtonType.Negative:
                        break;
                }
            };
            _ = new global::Android.App.AlertDialog.Builder(this)
            .SetTitle(Resource.String.SelectFloor)
            .SetPositiveButton ("Εντάξει" , PositiveButton)
            .SetNegativeButton("Ακυρο" , PositiveButton)
            .SetSingleChoiceItems(Names , currentIndex, (object a, global::Android.Content.DialogClickEventArgs b) => { })
            .Show();
        }

        /// <summary>
        /// Same picker flow as Floor_Click, over enabled branches, writing Item.Branch and the
        /// branch field.
        /// </summary>
        private void Branch_Click(object sender, EventArgs e)
        {
            var Items = dbHelper.db.Table<AlsaTix.Data.Tables.Branch>().Where(x => x.ENABLED == true && !string.IsNullOrEmpty(x.DESCRIPTION)).OrderBy(x  => x.DESCRIPTION).ToList();
            var Names = Items.Select(s => s.DESCRIPTION).ToArray();
            var Values = Items.Select(s => s.OID.ToString() ).ToArray();
            int currentIndex = -1;
            currentIndex=Values.ToList().IndexOf ( Values.Where(v => (v == Item.Branch.ToString() )).FirstOrDefault() );
                
            EventHandler<global::Android.Content.DialogClickEventArgs> PositiveButton = (object s, global::Android.Content.DialogClickEventArgs args) => {
                    int Index;
                    Guid Value;
                switch (args.Which)
                {
                    case (int)global::Android.Content.DialogButtonType.Positive:
                        Index = ((global::Android.App.AlertDialog)s).ListView.CheckedItemPosition;
                        if (Index < 0)
                            break;
                        Value = Guid.Parse(Values[Index]);
                        Item.Branch = Value;
                        branch.Text = Names[Index];
                        break;
                    case (int)global::Android.Content.DialogButtonType.Negative:
                        break;
                }
            };
            _ = new global::Android.App.AlertDialog.Builder(this)
            .SetTitle(Resource.String.SelectBranch)
            .SetPositiveButton ("Εντάξει" , PositiveButton)
            .SetNegativeButton("Ακυρο" , PositiveButton)
            .SetSingleChoiceItems(Names , currentIndex, (object a, global::Android.Content.DialogClickEventArgs b) => { })
            .Show();
        }

        /// <summary>
        /// Same picker flow as Floor_Click, over enabled price lists, writing Item.Pricelist and
        /// the price list field.
        /// </summary>
        private void Pricelist_Click(object sender, EventArgs e)
        {
            var Items = dbHelper.db.Table<AlsaTix.Data.Tables.Pricelist>().Where(x => x.ENABLED == true && !string.IsNullOrEmpty(x.DESCRIPTION)).OrderBy(x  => x.DESCRIPTION).ToList();
            var Names = Items.Select(s => s.DESCRIPTION).ToArray();
            var Values = Items.Select(s => s.OID.ToString() ).ToArray();
            int currentIndex = -1;
            currentIndex=Values.ToList().IndexOf ( Values.Where(v => (v == Item.Pricelist.ToString() )).FirstOrDefault() );
                
            EventHandler<global::Android.Content.DialogClickEventArgs> PositiveButton = (object s, global::Android.Content.DialogClickEventArgs args) => {
                    int Index;
                    Guid Value;
                switch (args.Which)
                {
                    case (int)global::Android.Content.DialogButtonType.Positive:
                        Index = ((global::Android.App.AlertDialog)s).ListView.CheckedItemPosition;
                        if (Index < 0)
                            break;
                        Value = Guid.Parse(Values[Index]);
                        Item.Pricelist = Value;
                        pricelist.Text = Names[Index];
                        break;
                    case (int)global::Android.Content.DialogButtonType.Negative:
                        break;
                }
            };
            _ = new global::Android.App.AlertDialog.Builder(this)
            .SetTitle(Resource.String.SelectPricelist)
            .SetPositiveButton ("Εντάξει" , PositiveButton)
            .SetNegativeButton("Ακυρο" , PositiveButton)
            .SetSingleChoiceItems(Names , currentIndex, (object a, global::Android.Content.DialogClickEventArgs b) => { })
            .Show();
        }

        /// <summary>
        /// Same picker flow as Floor_Click, over enabled tax offices that have a description,
        /// writing Item.TaxOffice and the tax office field.
        /// </summary>
        private  void Taxoffice_Click(object sender, EventArgs e)
        {
            var Items = dbHelper.db.Table<AlsaTix.Data.Tables.TaxOffice>().Where(x => x.ENABLED == true  && !string.IsNullOrEmpty(x.DESCRIPTION)).Where(x => x.ENABLED == true).OrderBy(x  => x.DESCRIPTION).ToList();
            var Names = Items.Select(s => s.DESCRIPTION).ToArray();
            var Values = Items.Select(s => s.OID.ToString() ).ToArray();
            int currentIndex = -1;
            currentIndex=Values.ToList().IndexOf ( Values.Where(v => (v == Item.TaxOffice.ToString() )).FirstOrDefault() );
                
            EventHandler<global::Android.Content.DialogClickEventArgs> PositiveButton = (object s, global::Android.Content.DialogClickEventArgs args) => {
                    int Index;
                    Guid Value;
                switch (args.Which)
                {
                    case (int)global::Android.Content.DialogButtonType.Positive:
                        Index = ((global::Android.App.AlertDialog)s).ListView.CheckedItemPosition;
                        if (Index < 0)
                            break;
                        Value = Guid.Parse(Values[Index]);
                        Item.TaxOffice = Value;
                        taxoffice.Text = Names[Index];
                        break;
                    case (int)global::Android.Content.DialogButtonType.Negative:
                        break;
                }
            };
            _ = new global::Android.App.AlertDialog.Builder(this)
            .SetTitle(Resource.String.SelectTaxOffice)
            .SetPositiveButton ("Εντάξει" , PositiveButton)
            .SetNegativeButton("Ακυρο" , PositiveButton)
            .SetSingleChoiceItems(Names , currentIndex, (object a, global::Android.Content.DialogClickEventArgs b) => { })
            .Show();
        }

        /// <summary>
        /// Same picker flow as Floor_Click, over enabled professions, writing Item.Profession and
        /// the profession field.
        /// </summary>
        private  void Profession_Click(object sender, EventArgs e)
        {

            var Items = dbHelper.db.Table<AlsaTix.Data.Tables.Profession>().Where(x => x.ENABLED == true  && !string.IsNullOrEmpty(x.DESCRIPTION)).OrderBy(x  => x.DESCRIPTION).ToList();
            var Names = Items.Select(s => s.DESCRIPTION).ToArray();
            var Values = Items.Select(s => s.OID.ToString() ).ToArray();
            int currentIndex = -1;
            currentIndex=Values.ToList().IndexOf ( Values.Where(v => (v == Item.Profession.ToString() )).FirstOrDefault() );
                
            EventHandler<global::Android.Content.DialogClickEventArgs> PositiveButton = (object s, global::Android.Content.DialogClickEventArgs args) => {
                    int Index;
                    Guid Value;
                switch (args.Which)
                {
                    case (int)global::Android.Content.DialogButtonType.Positive:
                        Index = ((global::Android.App.AlertDialog)s).ListView.CheckedItemPosition;
                        if (Index < 0)
                            break;
                        Value = Guid.Parse(Values[Index]);
                        Item.Profession = Value;
                        profession.Text = Names[Index];
                        break;
                    case (int)global::Android.Content.DialogButtonType.Negative:
                        break;
                }
            };
            _ = new global::Android.App.AlertDialog.Builder(this)
            .SetTitle(Resource.String.SelectProfession)
            .SetPositiveButton ("Εντάξει" , PositiveButton)
            .SetNegativeButton("Ακυρο" , PositiveButton)
            .SetSingleChoiceItems(Names , currentIndex, (object a, global::Android.Content.DialogClickEventArgs b) => { })
            .Show();
        }

        /// <summary>
        /// Same picker flow as Floor_Click, over enabled collaborators, writing Item.Collaborator
        /// and the collaborator field. It does not change Item.Color.
        /// </summary>
        private  void Collaborator_Click(object sender, EventArgs e)
        {
            var Items = dbHelper.db.Table<AlsaTix.Data.Tables.Collaborator>().Where(x => x.ENABLED == true && !string.IsNullOrEmpty(x.DESCRIPTION)).OrderBy(x => x.DESCRIPTION).ToList();
            var Names = Items.Select(s => s.DESCRIPTION).ToArray();
            var Values = Items.Select(s => s.OID.ToString() ).ToArray();
            int currentIndex = -1;
            currentIndex=Values.ToList().IndexOf ( Values.Where(v => (v == Item.Collaborator.ToString() )).FirstOrDefault() );
                
            EventHandler<global::Android.Content.DialogClickEventArgs> PositiveButton = (object s, global::Android.Content.DialogClickEventArgs args) => {
                    int Index;
                    Guid Value;
                switch (args.Which)
                {
                    case (int)global::Android.Content.DialogButtonType.Positive:
                        Index = ((global::Android.App.AlertDialog)s).ListView.CheckedItemPosition;
                        if (Index < 0)
                            break;
                        Value = Guid.Parse(Values[Index]);
                        Item.Collaborator = Value;
                        collaborator.Text = Names[Index];
                        break;
                    case (int)global::Android.Content.DialogButtonType.Negative:
                        break;
                }
            };
            _ = new global::Android.App.AlertDialog.Builder(this)
            .SetTitle(Resource.String.SelectCollaborator)
            .SetPositiveButton ("Εντάξει" , PositiveButton)
            .SetNegativeButton("Ακυρο" , PositiveButton)
            .SetSingleChoiceItems(Names , currentIndex, (object a, global::Android.Content.DialogClickEventArgs b) => { })
            .Show();
        }

        /// <summary>
        /// Same picker flow as Floor_Click, over enabled regions, writing Item.Region and the
        /// region field.
        /// </summary>
        private  void Region_Click(object sender, EventArgs e)
        {
            var Items = dbHelper.db.Table<AlsaTix.Data.Tables.Region>().Where(x => x.ENABLED == true && !string.IsNullOrEmpty(x.DESCRIPTION)).OrderBy(x => x.DESCRIPTION).ToList();
            var Names = Items.Select(s => s.DESCRIPTION).ToArray();
            var Values = Items.Select(s => s.OID.ToString() ).ToArray();
            int currentIndex = -1;
            currentIndex=Values.ToList().IndexOf ( Values.Where(v => (v == Item.Region.ToString() )).FirstOrDefault() );
                
            EventHandler<global::Android.Content.DialogClickEventArgs> PositiveButton = (object s, global::Android.Content.DialogClickEventArgs args) => {
                    int Index;
                    Guid Value;
                switch (args.Which)
                {
                    case (int)global::Android.Content.DialogButtonType.Positive:
                        Index = ((global::Android.App.AlertDialog)s).ListView.CheckedItemPosition;
                        if (Index < 0)
                            break;
                        Value = Guid.Parse(Values[Index]);
                        Item.Region = Value;
                        region.Text = Names[Index];
                        break;
                    case (int)global::Android.Content.DialogButtonType.Negative:
                        break;
                }
            };
            _ = new global::Android.App.AlertDialog.Builder(this)
            .SetTitle(Resource.String.SelectRegion)
            .SetPositiveButton ("Εντάξει" , PositiveButton)
            .SetNegativeButton("Ακυρο" , PositiveButton)
            .SetSingleChoiceItems(Names , currentIndex, (object a, global::Android.Content.DialogClickEventArgs b) => { })
            .Show();
        }
        
        /// <summary>
        /// Same picker flow as Floor_Click, over enabled advertisement rows, writing
        /// Item.Advertisement and the matching field.
        /// </summary>
        private void Adverticement_Click(object sender, EventArgs e)
        {
            var Items = dbHelper.db.Table<AlsaTix.Data.Tables.Advertisement>().Where(x => x.ENABLED == true && !string.IsNullOrEmpty(x.DESCRIPTION)).OrderBy(x  => x.DESCRIPTION).ToList();
            var Names = Items.Select(s => s.DESCRIPTION).ToArray();
            var Values = Items.Select(s => s.OID.ToString() ).ToArray();
            int currentIndex = -1;
            currentIndex=Values.ToList().IndexOf ( Values.Where(v => (v == Item.Advertisement.ToString() )).FirstOrDefault() );
                
            EventHandler<global::Android.Content.DialogClickEventArgs> PositiveButton = (object s, global::Android.Content.DialogClickEventArgs args) => {
                    int Index;
                    Guid Value;
                switch (args.Which)
                {
                    case (int)global::Android.Content.DialogButtonType.Positive:
                        Index = ((global::Android.App.AlertDialog)s).ListView.CheckedItemPosition;
                        if (Index < 0)
                            break;
                        Value = Guid.Parse(Values[Index]);
                        Item.Advertisement = Value;
                        adverticement.Text = Names[Index];
                        break;
                    case (int)global::Android.Content.DialogButtonType.Negative:
                        break;
                }
            };
            _ = new global::Android.App.AlertDialog.Builder(this)
            .SetTitle(Resource.String.StartAdvertisement)
            .SetPositiveButton ("Εντάξει" , PositiveButton)
            .SetNegativeButton("Ακυρο" , PositiveButton)
            .SetSingleChoiceItems(Names , currentIndex, (object a, global::Android.Content.DialogClickEventArgs b) => { })
            .Show();
        }

        /// <summary>
        /// Same picker flow as Floor_Click, over enabled payment methods, writing
        /// Item.PaymentMethod and the payment field.
        /// </summary>
        private void Payment_Click(object sender, EventArgs e)
        {
            var Items = dbHelper.db.Table<AlsaTix.Data.Tables.PaymentMethod>().Where(x => x.ENABLED == true && !string.IsNullOrEmpty(x.DESCRIPTION)).OrderBy(x  => x.DESCRIPTION).ToList();
            var Names = Items.Select(s => s.DESCRIPTION).ToArray();
            var Values = Items.Select(s => s.OID.ToString() ).ToArray();
            int currentIndex = -1;
            currentIndex=Values.ToList().IndexOf ( Values.Where(v => (v == Item.PaymentMethod.ToString() )).FirstOrDefault() );
                
            EventHandler<global::Android.Content.DialogClickEventArgs> PositiveButton = (object s, global::Android.Content.DialogClickEventArgs args) => {
                    int Index;
                    Guid Value;
                switch (args.Which)
                {
                    case (int)global::Android.Content.DialogButtonType.Positive:
                        Index = ((global::Android.App.AlertDialog)s).ListView.CheckedItemPosition;
                        if (Index < 0)
                            break;
                        Value = Guid.Parse(Values[Index]);
                        Item.PaymentMethod = Value;
                        payment.Text = Names[Index];
                        break;
                    case (int)global::Android.Content.DialogButtonType.Negative:
                        break;
                }
            };
            _ = new global::Android.App.AlertDialog.Builder(this)
            .SetTitle(Resource.String.StartAdvertisement)
            .SetPositiveButton ("Εντάξει" , PositiveButton)
            .SetNegativeButton("Ακυρο" , PositiveButton)
            .SetSingleChoiceItems(Names , currentIndex, (object a, global::Android.Content.DialogClickEventArgs b) => { })
            .Show();
        }

        /// <summary>
        /// Each of these properties queries its table on every read and returns all descriptions
        /// unfiltered, in table order. They feed the dropdown adapters in OnCreate.
        /// </summary>
        string[] Professions { get => dbHelper.db.Table<Profession>().Select(x => x.DESCRIPTION).ToArray(); } 
        string[] Regions { get => dbHelper.db.Table<Region>().Select(x => x.DESCRIPTION ).ToArray(); } 
        string[] TaxOffices { get => dbHelper.db.Table<TaxOffice>().Select(x => x.DESCRIPTION ).ToArray(); } 
        string[] Pricelists { get => dbHelper.db.Table<Pricelist>().Select(x => x.DESCRIPTION ).ToArray(); } 
        string[] Floors { get => dbHelper.db.Table<Floor>().Select(x => x.DESCRIPTION ).ToArray(); } 
        string[] Adverticements { get => dbHelper.db.Table<Advertisement>().Select(x => x.DESCRIPTION ).ToArray(); } 
        string[] Payments { get => Library.Helper.dbHelper .db.Table<PaymentMethod>().Select(x => x.DESCRIPTION ).ToArray(); } 
        string[] Branches { get => Library.Helper.dbHelper .db.Table<Branch>().Select(x => x.DESCRIPTION ).ToArray(); } 
        string[] Collaborators { get => Library.Helper.dbHelper .db.Table<Collaborator>().Select(x => x.DESCRIPTION ).ToArray(); }
        
        

        /// <summary>
        /// A long press lists every collaborator in table order, with no enabled filter, and
        /// preselects the first row.
        /// </summary>
        private void Collaborator_LongClick(object sender, global::Android.Views.View.LongClickEventArgs e)
        {
            var Items = Library.Helper.dbHelper.db.Table<Collaborator>().ToList().Select(c => c.DESCRIPTION ).ToArray();
            int currentIndex=0;
            new global::Android.App.AlertDialog.Builder(this)
            .SetTitle("Επιλογή συνεργάτη")
            .SetPositiveButton("Εντάξει", (object a, global::Android.Content.DialogClickEventArgs b) => {
                int Index=((global::Android.App.AlertDialog)a).ListView.CheckedItemPosition;
            })
            .SetNegativeButton( "Ακυρο", (object a, global::Android.Content.DialogClickEventArgs b) => { })
            .SetSingleChoiceItems(Items, currentIndex , (object a, global::Android.Content.DialogClickEventArgs b) => { })
            .Show();
        }

        /// <summary>
        /// Ids 9000 (save) and 9001 (fetch location) must match the cases in OnOptionsItemSelected;
        /// both items always show as toolbar actions.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            var newCustomerItem = menu.Add(0, 9000, 0  , Resource.String.SAVE  );
            newCustomerItem.SetIcon(Resource.Drawable.ic_action_new_light );
            newCustomerItem.SetShowAsAction(ShowAsAction.Always);

            var createLocationItem = menu.Add(0, 9001, 0 , Resource.String.ADD_LOCATION  );
            createLocationItem.SetIcon(Resource.Drawable.ic_action_location_found );
            createLocationItem.SetShowAsAction(ShowAsAction.Always);

            return true;
        }
        
        /// <summary>
        /// Handles save (9000), fetch location (9001) and the up arrow (Home); any other id goes
        /// only to the base implementation.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case 9000:
                    {
                        // Only the free-text fields are copied here. The lookup references were
                        // already written into the customer by the dialog handlers.
                        if (lastname.Text != _Item.LastName)                
                            _Item.LastName = lastname.Text;                        
                        if (firstname.Text != _Item.FirstName )                
                            _Item.FirstName = firstname.Text;    
                        if (homephone.Text != _Item.HomePhone )                
                            _Item.HomePhone = homephone.Text;    
                        if (mobilephone.Text  != _Item.MobilePhone)
                            _Item.MobilePhone = mobilephone.Text;    
                        if (extraphone1.Text != _Item.ExtraPhone1 )                
                            _Item.ExtraPhone1 = extraphone1.Text;    
                        if (extraphone2.Text !=_Item.ExtraPhone2 )                
                            _Item.ExtraPhone2 = extraphone2.Text;    
                        if (remarks.Text != _Item.Remark1 )                
                            _Item.Remark1 = remarks.Text;    
                        if (address.Text != _Item.Address)                
                            _Item.Address = address.Text;    
                        if (areacode.Text != _Item.AreaCode)                
                            _Item.AreaCode = areacode.Text;    
                        if (vat.Text  != _Item.Vat)
                            _Item.Vat = vat.Text;  
                        // Local time of this edit.
                        _Item.Updated = DateTime.Now;
                        // Without a fetched or loaded location, both coordinates become "0".
                        // Otherwise ToString uses the current culture and may write a comma
                        // decimal mark, which OnCreate turns back into a dot when it reads the
                        // value.
                        _Item.Lat = !object.Equals(location, default(Location)) ?  location.Latitude.ToString() : 0.ToString() ;
                        _Item.Lon =  !object.Equals(location, default(Location)) ? location.Longitude.ToString() : 0.ToString();    
                        // Marks the row as changed on this device.
                        _Item.UpdatedByMe = true;
                        // Looks the OID up to choose between insert and update: a new customer is
                        // inserted once, and any later save of it, or of a fetched or stored
                        // customer, updates the row.
                        if ( object.Equals(dbHelper.db.Table<AlsaTix.Data.Tables.Customer>().Where(c => c.OID == _Item.OID).SingleOrDefault(),default(AlsaTix.Data.Tables.Customer)))
                        {                            
                            dbHelper.db.Insert(_Item);
                        }
                        else
                        {
                            dbHelper.db.Update(_Item);    
                        }
                        // The result intent carries the saved customer's OID so the calling screen
                        // can find it; Finish then closes this screen.
                        var intent = new global::Android.Content.Intent();
		                intent.PutExtra(EXTRA_OID, _Item.OID.ToString() );
		                this.SetResult(global::Android.App.Result.Ok, intent);
		                this.Finish();
                        break;
                    }
                case 9001:
                    {
                        // Not awaited, so the lookup runs on after this handler returns; its
                        // result is ignored.
                        GetCurrentLocation();
                        break;
                    }
                // The up arrow closes the screen without writing the edits to the database.
                case global::Android.Resource.Id.Home:
                {            
                    this.Finish();
                    break;
                }
            }
            return base.OnOptionsItemSelected(item);
        } 

        /// <summary>
        /// Backing field for placemark, the last reverse-geocoded place.
        /// </summary>
        Placemark _placemark;
		public Placemark placemark 
		{
			get=>_placemark;
			// Setting a placemark overwrites the address field with street name then street
			// number. A null value would throw here; ReverseGeocodeLocation only assigns non-null
			// placemarks.
			private set { 
				_placemark=value;
				address.Text = $"{value.Thoroughfare} {value.SubThoroughfare}" ;
			}
		}


        /// <summary>
        /// Requests a medium-accuracy position through Xamarin.Essentials. On success it stores the
        /// position in the field used by save, then tries reverse geocoding. It returns true even
        /// if geocoding finds nothing, and false when no position comes back or any exception, such
        /// as unsupported feature or denied permission, is caught.
        /// </summary>
        public async Task<bool> GetCurrentLocation()
		{	
			try 
			{
                var request = new GeolocationRequest(GeolocationAccuracy.Medium);
                // This local variable hides the field of the same name, so the assignment below
                // uses this.location.
                var location = await Geolocation.GetLocationAsync(request);

                if (location is not null)
                {
                    this.location = location;
                    await ReverseGeocodeLocation();
                    // Awaiting Task.FromResult just yields the value.
                    return await Task.FromResult(true);
                }
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (PermissionException)
            {
            }
            catch (Exception)
            {
            }
            
            return await Task.FromResult(false);
        }

        /// <summary>
        /// Turns the stored location into a placemark, fills the address field through the
        /// placemark setter and shows the found place in a message. It returns false when no
        /// placemark is found or any exception is caught, including a null location.
        /// </summary>
        public async Task<bool> ReverseGeocodeLocation()
		{
			try
			{
				double latitude = location.Latitude;
                double longitude = location.Longitude;
                
                IEnumerable<Placemark> placemarks = await Geocoding.GetPlacemarksAsync(latitude, longitude);

                // Only the first placemark is used; a null result or an empty list leaves
                // placemark null and leads to false.
                Placemark placemark = placemarks?.FirstOrDefault();
                if (placemark != null)
                {
                    // This text from street, feature name, postal code and locality is used only
                    // for the message; the address field gets the shorter form built by the
                    // placemark setter.
                    string addr =  " " + placemark.Thoroughfare  + "  " + placemark.FeatureName + ", " +placemark.PostalCode + "  " + placemark.Locality;
					this.placemark = placemark; 
						
                    // A Snackbar with LengthIndefinite stays until dismissed, so the user sees the
                    // detected place and can check it.
                    AlsaTix.Library.Helper.ShowMessage("Εντοπίστηκε ως ..", addr, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite, MessageBoxButtons.OK,false   );
                    return await Task.FromResult(true);
                }
                
			}
			catch (FeatureNotSupportedException)
			{
			}
			catch  (Exception)
			{
			}
            
            return await Task.FromResult(false);
        }
        
        /// <summary>
        /// Copies Item into the views. Reading Item may trigger the fetch. Each lookup field shows
        /// the description of the row its Guid points to; Find returns null when no row has that
        /// key, and reading DESCRIPTION would then throw, so every referenced Guid, Guid.Empty
        /// included, needs a row.
        /// </summary>
        private void InitFields()
        {
            if (!object.Equals(Item, default(AlsaTix.Data.Tables.Customer)))
			{
                lastname.Text=Item.LastName;
                firstname.Text=Item.FirstName;
                address.Text=Item.Address;
                areacode.Text=Item.AreaCode;
                homephone.Text=Item.HomePhone;
                mobilephone.Text=Item.MobilePhone;
                extraphone1.Text=Item.ExtraPhone1;
                extraphone2.Text=Item.ExtraPhone2;
                vat.Text=Item.Vat;
               
                region.Text  = dbHelper.db.Find<Region>(Item.Region).DESCRIPTION;
                profession.Text  =  dbHelper.db.Find<Profession>(Item.Profession).DESCRIPTION;
                taxoffice.Text = dbHelper.db.Find<TaxOffice>(Item.TaxOffice).DESCRIPTION;
                pricelist.Text = dbHelper.db.Find<Pricelist>(Item.Pricelist).DESCRIPTION;
                collaborator.Text = dbHelper.db.Find<Collaborator>(Item.Collaborator).DESCRIPTION;
                branch.Text= dbHelper.db.Find<Branch>(Item.Branch).DESCRIPTION;
                
                floor.Text = dbHelper.db.Find<Floor>(Item.Floor).DESCRIPTION;
                adverticement.Text = dbHelper.db.Find<Advertisement>(Item.Advertisement).DESCRIPTION;
                payment.Text  = dbHelper.db.Find<PaymentMethod>(Item.PaymentMethod).DESCRIPTION;

                // Remark1 is the same field the save path fills from this view.
                remarks.Text=Item.Remark1;
			}
        }
        
        /// <summary>
        /// OnStart and OnResume only call the base implementations.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
        }
        
        protected override void OnResume()
        {
            base.OnResume();        
        }



    }
}
