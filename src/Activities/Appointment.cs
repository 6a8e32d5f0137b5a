/*
 * Activity that shows a single appointment in a portrait screen with a toolbar. OnCreate reads an
 * optional OID string from the intent. If one is there, it loads the matching Appointment row from
 * Helper.dbHelper.db. If not, it builds a new unsaved appointment dated today. It then binds the
 * views, and InitFields copies the item into them, so the views must be found before InitFields
 * runs. The toolbar's up arrow closes the activity.
 */
using System;
using System.Data;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Java.Util;
using AlsaTix.Library;
using AlsaTix.Data.Tables;
using AndroidX.AppCompat.App;

namespace AlsaTix.Activities
{
    [Activity(Label = "Ραντεβού", Theme = "@style/UltraClean", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Appointment : AppCompatActivity
    {
        /// <summary>
        /// Intent extra key whose value is the appointment's OID as a Guid string; leaving it out
        /// opens a new appointment instead.
        /// </summary>
        public const string EXTRA_OID = "OID";
        /// <summary>
        /// Stays null when the OID matches no row, and InitFields then leaves the views as the
        /// layout sets them.
        /// </summary>
        protected internal AlsaTix.Data.Tables.Appointment _Item;
        private AppCompatAutoCompleteTextView Day;
        private AppCompatAutoCompleteTextView Customer;
        private AppCompatAutoCompleteTextView HourGroup;
        private AppCompatAutoCompleteTextView Address;
        private ToggleButton button_check_strosimo;
        private ToggleButton button_check_callbefore;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            var _Oid = this.Intent.GetStringExtra(EXTRA_OID);
            var GID = new Guid();
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Appointment);

            AndroidX.AppCompat.Widget.Toolbar tb = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbaru);
            SetSupportActionBar(tb);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            
            if (!Equals(_Oid, null))
            {
                // The Guid constructor throws a FormatException if the extra is not a valid Guid
                // string, and nothing here catches it.
                GID = new Guid(_Oid);
                // SingleOrDefault gives null when no row has this OID and throws if more than one
                // does.
                _Item = Helper.dbHelper.db.Table<AlsaTix.Data.Tables.Appointment>().Where(c => c.OID == GID).SingleOrDefault();
            }        
            else
            { 
                try {
                    GID = Guid.NewGuid(); 
                    _Item = new AlsaTix.Data.Tables.Appointment() { OID = GID, DoDate = DateTime.Today } ;
                }
                catch (Exception ex)
                {
                    Helper.ShowMessage("Καταχώρηση ραντεβού", ex.Message, Google.Android.Material.Snackbar.Snackbar.LengthShort, MessageBoxButtons.OK);
                }
            }

            Day = FindViewById<AppCompatAutoCompleteTextView>(Resource.Id.txtDayRepresentative);
            Customer = FindViewById<AppCompatAutoCompleteTextView>(Resource.Id.txtCustomerRepresentative);
            HourGroup = FindViewById<AppCompatAutoCompleteTextView>(Resource.Id.txtHourGroupRepresentative);
            Address = FindViewById<AppCompatAutoCompleteTextView>(Resource.Id.txtAddressRepresentative);
            button_check_strosimo = FindViewById<ToggleButton>(Resource.Id.button_check_strosimo);
            button_check_callbefore = FindViewById<ToggleButton>(Resource.Id.button_check_callbefore);
            // Must run after the FindViewById calls above, because InitFields writes into those
            // views.
            InitFields();
        }

        private void InitFields()
        {
            if (!Equals(this._Item, null))
            { 
                // ToLongDateString formats with the device's current culture, so the text depends
                // on the locale.
                Day.Text = this._Item.DoDate.ToLongDateString();
                Customer.Text = "Παπαδάκης Νίκος";
                HourGroup.Text = "Πρωινό";
                Address.Text = "Εδρα πελάτη";
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // This is the up arrow turned on by SetDisplayHomeAsUpEnabled; Finish closes this
            // activity without saving anything.
            if (item.ItemId == global::Android.Resource.Id.Home) 
            {
                Finish();
            }

            return base.OnOptionsItemSelected(item);
        }

    }

}
