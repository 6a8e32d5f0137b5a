using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AlsaTix.Library;
using AlsaTix.Data.Tables;
using static AlsaTix.Library.Helper;
using Android.Net;
using Newtonsoft.Json;
using TextView = Android.Widget.TextView;

namespace AlsaTix.Activities
{
    /// <summary>
    /// Being exported with this intent filter, the activity can be started by any app with a
    /// browsable VIEW link of scheme paymentcallback and host result; OnCreate tells this case
    /// apart by Intent.Data.
    /// </summary>
    [Activity(Label = "Απόδειξη είσπραξης", Theme = "@style/UltraClean", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Exported = true)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView }, Categories = new[] { Android.Content.Intent.CategoryBrowsable, Android.Content.Intent.CategoryDefault }, DataScheme = "paymentcallback", DataHost = "result", AutoVerify = true)]
    public class PayByCard : AppCompatActivity
    {
        // Key of the string extra that carries the order id on an in-app start, when there is no
        // callback link.
        public const string EXTRA_NAME = "OID";
        // Order id used for printing, taken from the extra or, on a callback, set only when the
        // parsed OID is a valid Guid.
        private string OID;
        TextView DocumentText;
        private Toolbar toolBar;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.paybycard);
            DocumentText = FindViewById<TextView>(Resource.Id.paybycard_text);
            Uri data = Intent.Data;
            // Null Data means a plain in-app start, so no callback is stored or printed.
            if (Equals(data, null))
                OID = Intent.GetStringExtra(EXTRA_NAME);
            else
            {
                var ep = JsonConvert.DeserializeObject(data.GetQueryParameter("clientTransactionId"), typeof(clientTransactionId)) as clientTransactionId;
                // Only the Viva app's answer to a sale that Delivery started carries back that sale's secret.
                if (ep?.Secret != Settings.viva_secret)
                {
                    // Returning right after Finish stops anything from being stored or printed.
                    Finish();
                    return;
                }
                // The id is rewritten in the Guid's standard text form, and gOID also becomes the
                // record's Delivery key.
                if (System.Guid.TryParse(ep.OID, out var gOID))
                    OID = gOID.ToString();
                // Result keeps the whole callback URI next to the mapped fields; amount goes
                // through Convert.ToInt32, so a missing value becomes 0.
                var t = new Viva
                {
                    aid = data.GetQueryParameter("aid"),
                    status = data.GetQueryParameter("status"),
                    message = data.GetQueryParameter("message"),
                    action = data.GetQueryParameter("action"),
                    clientTransactionId = data.GetQueryParameter("clientTransactionId"),
                    Delivery = gOID,
                    amount = System.Convert.ToInt32(data.GetQueryParameter("amount")),
                    rrn = data.GetQueryParameter("rrn"),
                    verificationMethod = data.GetQueryParameter("verificationMethod"),
                    cardType = data.GetQueryParameter("cardType"),
                    accountNumber = data.GetQueryParameter("accountNumber"),
                    referenceNumber = data.GetQueryParameter("referenceNumber"),
                    authorisationCode = data.GetQueryParameter("authorisationCode"),
                    tid = data.GetQueryParameter("tid"),
                    orderCode = data.GetQueryParameter("orderCode"),
                    transactionId = data.GetQueryParameter("transactionId"),
                    paymentMethod = data.GetQueryParameter("paymentMethod"),
                    shortOrderCode = data.GetQueryParameter("shortOrderCode"),
                    aadeTransactionId = data.GetQueryParameter("aadeTransactionId"),
                    Result = data.ToString(),
                    Created = System.DateTime.Now,
                };
                // The insert comes before the status switch, so failed and aborted answers are
                // recorded too.
                dbHelper.db.Insert(t);
                DocumentText.Text = data.GetQueryParameter("status");
                // Upper-casing makes the match case-insensitive; any other status only shows the
                // raw text set above.
                switch (data.GetQueryParameter("status").ToUpper())
                {
                    case "FAIL":
                        ShowMessage("Viva wallet", "Η είσπραξη με κάρτα απέτυχε");
                        break;
                    case "ABORTED":
                        ShowMessage("Viva wallet", "Η είσπραξη με κάρτα απορρίφθηκε");
                        break;
                    case "SUCCESS":
                        var serializedString = JsonConvert.SerializeObject(t);
                        // The printer receives the same record as JSON. PrintAsync is not awaited,
                        // so the success message appears without waiting for printing.
                        Helper.Deliveries.PrintAsync(OID, Settings.Truck, (short)PrintType.RECEIPT_VIVA, serializedString, DID);
                        ShowMessage("Viva wallet", "Η είσπραξη με κάρτα ολοκληρώθηκε επιτυχώς");
                        break;
                }
              
            }
            // This toolbar setup runs only when the secret check did not end the activity.
            toolBar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolBar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up arrow enabled in OnCreate arrives as the Home id and closes the activity.
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                Finish();
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
