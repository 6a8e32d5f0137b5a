using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using AlsaTix.Library;
using AlsaTix.Library.Adapters;
using AlsaTix.Library.Adapters.Delivery;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace AlsaTix.Activities
{
    /// <summary>
    /// The delivery document whose OID comes in the "OID" extra: the items it brings back and the
    /// totals paid per payment method. The document is read from the web service.
    /// </summary>
    [Activity(Label = "Παράδοση", Theme = "@style/UltraClean", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Delivery : AppCompatActivity
    {
        public const string EXTRA_OID = "OID";

        /// <summary>
        /// The document; null when the web service could not give it.
        /// </summary>
        public AlsaTix.Deliveries.Delivery data;
        RecyclerView items;
        ListView payments;
        DeliveryItemsAdapter itemsAdapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.delivery);
            SetSupportActionBar(FindViewById<Toolbar>(Resource.Id.toolbar));
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            try
            {
                data = (AlsaTix.Deliveries.Delivery)Helper.Deliveries.GetObject("Delivery", Intent.GetStringExtra(EXTRA_OID), Helper.DID);
            }
            catch (Exception ex)
            {
                Helper.ErrorMessage("Παραστατικό παράδοσης", ex.Message);
            }

            items = FindViewById<RecyclerView>(Resource.Id.deliveryItems);
            items.SetLayoutManager(new LinearLayoutManager(this));
            itemsAdapter = new DeliveryItemsAdapter();
            items.SetAdapter(itemsAdapter);
            if (data?.Outgoings != null)
            {
                itemsAdapter.SetData(data.Outgoings.ToList());
            }

            // The payment rows read their totals from data, so it is set before they are built.
            payments = FindViewById<ListView>(Resource.Id.deliveryPayments);
            payments.Adapter = new PaymentAdapter(this);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
