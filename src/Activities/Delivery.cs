using System;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using AlsaTix.Library;
using AlsaTix.Library.Adapters;
using AlsaTix.Library.Adapters.Delivery;
using Newtonsoft.Json;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace AlsaTix.Activities
{
    /// <summary>
    /// The delivery document whose OID comes in the "OID" extra: the items it brings back and the
    /// totals paid per payment method. The document is read from the web service. The Viva row
    /// takes the typed amount by card.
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
        EditText amount;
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
            payments.ItemClick += Payments_ItemClick;
            amount = FindViewById<EditText>(Resource.Id.deliveryAmount);
        }

        /// <summary>
        /// The Viva row asks the Viva app for a sale of the typed amount (in cents) with the Viva
        /// settings; the app answers through paymentcallback://result, which PayByCard handles.
        /// </summary>
        void Payments_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (((PaymentAdapter)payments.Adapter).RowFromPosition(e.Position).servicer != Servicers.Viva)
            {
                return;
            }
            if (!decimal.TryParse(amount.Text.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out var value) || value <= 0)
            {
                Helper.ShowMessage("Viva wallet", "Πληκτρολογήστε το ποσό");
                return;
            }
            string Flag(bool b) => b ? "true" : "false";
            var id = JsonConvert.SerializeObject(new clientTransactionId { Type = nameof(Delivery), OID = Intent.GetStringExtra(EXTRA_OID), Secret = Settings.viva_secret });
            var sale = "vivapayclient://pay/v1?merchantKey=" + Uri.EscapeDataString(Settings.viva_merchantKey) + "&appId=" + PackageName
                + "&action=sale&clientTransactionId=" + Uri.EscapeDataString(id) + "&amount=" + (int)Math.Round(value * 100) + "&tipAmount=0"
                + "&withInstallments=" + Flag(Settings.viva_withInstallments) + "&preferredInstallments=" + Settings.viva_preferredInstallments
                + "&show_receipt=" + Flag(Settings.viva_show_receipt) + "&show_transaction_result=" + Flag(Settings.viva_show_transaction_result)
                + "&show_rating=" + Flag(Settings.viva_show_rating) + "&callback=" + Uri.EscapeDataString("paymentcallback://result");
            StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(sale)));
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
