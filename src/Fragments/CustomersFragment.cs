/*
 * Lists customers and turns a tap into a new appointment for the hosting Customers activity. A tap
 * makes sure the chosen customer is stored in the local database. It then builds an appointment
 * for the day given in the activity's APPDAY extra and inserts it. The new appointment's OID is
 * returned as the activity result, and the activity finishes.
 */
using System;
using System.Collections.Generic;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.Core.Content.Resources;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Google.Android.Material.Snackbar;
using AlsaTix.Activities;
using AlsaTix.Data.Tables;
using AlsaTix.Library;
using AlsaTix.Library.Adapters;
using AlsaTix.Library.Adapters.Utils;
using Xamarin.Essentials;
using Appointment = AlsaTix.Data.Tables.Appointment;
using Customer = AlsaTix.Data.Tables.Customer;

namespace AlsaTix.Fragments
{
    public class CustomersFragment : AndroidX.Fragment.App.Fragment
    {
        public RecyclerView rv;
        protected RecyclerView.LayoutManager lm;
        public CustomersAdapter da;
        public SwipeRefreshLayout refresher;

        public CustomersFragment()
        {

        }
        
        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.CustomersFragment, container, false);
            rv = view.FindViewById<RecyclerView>(Resource.Id.reyclerViewCustomers);
            Drawable d = ResourcesCompat.GetDrawable(Resources, Resource.Drawable.divider_drawable, null);
            rv.AddItemDecoration(new DividerItemDecoration(d));

            lm = new LinearLayoutManager(Activity);
            rv.SetLayoutManager(lm);

            refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
            refresher.Refreshing = false;

            // The adapter starts empty, and its click handlers are attached each time the view is
            // created.
            da = new CustomersAdapter(new List<Customer>());
            rv.SetAdapter(da);
            da.ItemClick += Adapter_ItemClick;
            da.ItemLongClick += Adapter_ItemLongClick;
            
            return view;
        }

        /// <summary>
        /// A long press opens the customer's card.
        /// </summary>
        private void Adapter_ItemLongClick(object sender, CustomersAdapterClickEventArgs e)
        {
            var intent = new Android.Content.Intent(Activity, typeof(Activities.Customer));
            intent.PutExtra(Activities.Customer.EXTRA_OID, da.item(e.Position).OID.ToString());
            Activity.StartActivity(intent);
        }

        /// <summary>
        /// Requires the host to be Activities.Customers with an APPDAY extra, and Settings.Truck to
        /// name a truck stored locally, since both are read without checks.
        /// </summary>
        private void Adapter_ItemClick(object sender, CustomersAdapterClickEventArgs e)
        {
            var customer = this.da.item(e.Position);

            // A customer not yet stored locally, looked up by OID, is inserted first, so the
            // appointment refers to a saved row.
            if (Library.Helper.dbHelper.db.Find<Customer>(customer.OID) == null)
            {
                var region = Library.Helper.dbHelper.db.Find<Region>(customer.Region);
                var floor = Library.Helper.dbHelper.db.Find<Floor>(customer.Floor);
                var taxoffice = Library.Helper.dbHelper.db.Find<TaxOffice>(customer.TaxOffice);
                var profession = Library.Helper.dbHelper.db.Find<Profession>(customer.Profession);
                Library.Helper.dbHelper.db.Insert(customer);
            }

            // Convert.ToDateTime turns a missing extra (null) into DateTime.MinValue and throws on
            // text it cannot parse; only the Date part is used below.
            var date = Convert.ToDateTime(((Activities.Customers)(Activity)).Intent.GetStringExtra("APPDAY"));
            var truck = Library.Helper.dbHelper.db.Find<Truck>(Settings.Truck);
            // Each appointment gets fresh OID and Receipt GUIDs, and its receipt type and series
            // come from the truck; Truck is parsed from Settings.Truck, which throws if that is
            // not a GUID string.
            var appointment = new Appointment
            {
                OID = Guid.NewGuid(),
                Customer = customer.OID,
                DoDate = date.Date,
                Start = DateTime.Now,
                Finish = DateTime.Now,
                Advance = 0,
                CallBefore = false,
                Keeping = false,
                MainService = Library.Settings.DefaultService,
                Month = (short)DateTime.Today.Month,
                Receipt = Guid.NewGuid(),
                Delivery = Guid.Empty,
                Created = DateTime.Now,
                Truck = System.Guid.Parse(Library.Settings.Truck),
                Route = Guid.Empty,
                DeliveryAddress = Guid.Empty,
                Type = truck.ReceiptType,
                Serie = truck.Serie,
                Pricelist = Guid.Empty,
                Status = 0,
                ExtraWork = false,
                Group = 0,
                Counter = 0,
                Distance = 0,
                Sort = 0,
                SecondCopyPrinted = false,
                Description = "",
                UseSpare = false,
                Discount = 0,
                Additional = true
            };
            var app = new Library.Data.Appointment(appointment);
            Library.Helper.dbHelper.db.Insert(appointment);
            var intent = new Android.Content.Intent();
            // The OID returned to the caller is read from the Library.Data.Appointment wrapper
            // built from the inserted row.
            intent.PutExtra("OID", app.OID.ToString());
            // The caller receives the appointment OID under the "OID" extra together with
            // Result.Ok.
            Activity.SetResult(Android.App.Result.Ok, intent);
            Activity.Finish();
        }
    }

}
