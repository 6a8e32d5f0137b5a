/*
 * Displays the outcome of a payment handed back to the app as a callback URI. Android starts the
 * activity for a VIEW intent whose URI matches the filter below. OnCreate inflates the layout,
 * binds every view field, then reads the status and message query parameters from Intent.Data. The
 * status picks one of four branches that set the icon, a toast and the text views. On success it
 * also writes the whole URI onto the newest Viva row for the delivery Guid in clientTransactionId,
 * then shows the transaction fields. The Up arrow closes the screen.
 */
using Android.App;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using System;
using Android.Views;
using Android.Provider;
using Android.Text;
using Android.Text.Style;
using Android.Views.InputMethods;
using Android.Graphics;
using AlsaTix.Data.Tables;
using AlsaTix.Library;
using static Android.App.ActionBar;

namespace AlsaTix
{
    /// <summary>
    /// Exported with a VIEW filter in the BROWSABLE and DEFAULT categories, so an app or browser
    /// link using scheme mycallbackscheme and host result starts this activity with that URI as
    /// Intent.Data. Name fixes the Java class name the manifest refers to, and Label is the screen
    /// title.
    /// </summary>
    [Activity(Name="gr.nortavan.alsatix.URLResponseActivity",
        Label = "Αποτέλεσμα συναλλαγής",
        Icon = "@drawable/icon",
        Theme = "@style/NortaVan",
        Exported = true
    )]
    [IntentFilter(new string[] { "android.intent.action.VIEW" },
        Categories = new string[] { "android.intent.category.BROWSABLE", "android.intent.category.DEFAULT" },
        DataScheme = "mycallbackscheme",
        DataHost = "result",AutoVerify=true
    )]
    public class URLResponseActivity : AppCompatActivity
    {
        // Each view field is bound in OnCreate to the layout view with the same id, except
        // tidCodeTxt, which uses tidTxt. The status branches write only the status, message and
        // transaction-detail views; the others keep whatever the layout gives them.
        TextView virtualIdTxt;
        TextView sourceTerminalIdTxt;
        TextView merchantIDTxt;
        TextView statusTxt;
        TextView msgTxt;
        TextView actionTxt;
        TextView activationCodeTxt;
        TextView transactionTypeTxt;
        TextView clientTransactionIdTxt;
        TextView amountTxt;
        TextView tipAmountTxt;
        TextView verificationMethodTxt;
        TextView rrnTxt;
        TextView cardTypeTxt;
        TextView referenceNumberTxt;
        TextView authorisationCodeTxt;
        TextView tidCodeTxt;
        TextView accountNumbertTxt;
        TextView orderCodeTxt;
        TextView shortOrderCodeTxt;
        TextView dateTxt;
        TextView installmentsTxt;
        TextView transactionIdTxt;
        TextView billPaymentTokenTxt;
        TextView customerTrnsTxt;
        TextView fullNameTxt;
        TextView businessDescriptionType;
        TextView printLogoOnMerchantReceipt;
        TextView printVATOnMerchantReceipt;
        TextView isBarcodeEnabled;
        TextView businessDescriptionEnabled;
        TextView printAddressOnReceipt;
        TextView isMerchantReceiptEnabled;
        TextView isCustomerReceiptEnabled;
        TextView ISV_amount;
        TextView ISV_clientId;
        TextView ISV_clientSecret;
        TextView ISV_sourceCode;
        TextView ISV_merchantId;
        TextView ISV_currencyCode;
        TextView ISV_MerchantSourceCode;
        TextView ISV_customerTrns;
        TextView ISV_ClientTransactionId;
        TextView loyaltyMerchant;
        TextView loyaltyTerminal;
        TextView loyaltyPacketNo;
        TextView loyaltyTransactionNo;
        TextView loyaltyRedemptionAmount;
        TextView loyaltyPaymentAmount;
        TextView loyaltyFinalAmount;
        TextView loyaltyPointsCollected;
        TextView loyaltyPointsRedeemed;
        TextView loyaltyPointsPrevBalance;
        TextView loyaltyPointsNewBalance;
        TextView loyaltyExtraMessage;
        TextView loyaltyProgramId;
        TextView loyaltyLogoUrl;

        TextView commandTxt;
        TextView batchIdTxt;
        TextView batchNameTxt;
        TextView aid;
        TextView vatNumber;
        TextView address;
        TextView businessDescription;
        TextView merchantReceiptPAN;
        TextView cardholderReceiptPAN;
        TextView transactionReceiptAcquirerZone;
        TextView cardholderReceiptText;
        TextView merchantReceiptText;
        TextView cardholderName;
        TextView cardExpirationDate;
        TextView cardholderNameExpirationDateFlags;
        TextView needsSignature;
        TextView addQRCode;
        TextView terminalSerialNumber;
        TextView currency;
        TextView errorText;
        TextView applicationVersion;
        TextView oldBalance;
        TextView newBalance;
        TextView entryMode;


        // Toolbar from the layout, installed as the support action bar so the Up arrow can be
        // enabled and its taps reach OnOptionsItemSelected as Android.Resource.Id.Home.
        private AndroidX.AppCompat.Widget.Toolbar MainBar;
        // Status icon: the fail, ABORTED and success branches each set a different drawable, while
        // any other status leaves the layout's image.
        private ImageView StatusImage;


        // Order matters here. SetContentView must run before any FindViewById, and all bindings
        // must finish before the URI is read, because the status branches write straight into
        // these views.
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_url_response);
            MainBar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.pos_respones_toolbar);
            SetSupportActionBar(MainBar);

            // SupportActionBar is non-null only after SetSupportActionBar above. The Up arrow it
            // enables is handled in OnOptionsItemSelected by finishing the activity.
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            StatusImage = FindViewById<ImageView>(Resource.Id.statusImage);
            // FindViewById returns null when the id is not in activity_url_response, so a layout
            // lacking one of these ids makes the later write to that field throw
            // NullReferenceException.
            virtualIdTxt = FindViewById<TextView>(Resource.Id.virtualIdTxt);
            sourceTerminalIdTxt = FindViewById<TextView>(Resource.Id.sourceTerminalIdTxt);
            merchantIDTxt = FindViewById<TextView>(Resource.Id.merchantIDTxt);
            statusTxt = FindViewById<TextView>(Resource.Id.statusTxt);
            msgTxt = FindViewById<TextView>(Resource.Id.msgTxt);
            actionTxt = FindViewById<TextView>(Resource.Id.actionTxt);
            transactionTypeTxt = FindViewById<TextView>(Resource.Id.transactionTypeTxt);
            activationCodeTxt = FindViewById<TextView>(Resource.Id.activationCodeTxt);
            clientTransactionIdTxt = FindViewById<TextView>(Resource.Id.clientTransactionIdTxt);
            amountTxt = FindViewById<TextView>(Resource.Id.amountTxt);
            tipAmountTxt = FindViewById<TextView>(Resource.Id.tipAmountTxt);
            verificationMethodTxt = FindViewById<TextView>(Resource.Id.verificationMethodTxt);
            rrnTxt = FindViewById<TextView>(Resource.Id.rrnTxt);
            cardTypeTxt = FindViewById<TextView>(Resource.Id.cardTypeTxt);
            referenceNumberTxt = FindViewById<TextView>(Resource.Id.referenceNumberTxt);
            authorisationCodeTxt = FindViewById<TextView>(Resource.Id.authorisationCodeTxt);
            // The field and the id differ in name here: tidCodeTxt is bound to tidTxt, and later
            // shows the tid query parameter.
            tidCodeTxt = FindViewById<TextView>(Resource.Id.tidTxt);
            accountNumbertTxt = FindViewById<TextView>(Resource.Id.accountNumbertTxt);
            orderCodeTxt = FindViewById<TextView>(Resource.Id.orderCodeTxt);
            shortOrderCodeTxt = FindViewById<TextView>(Resource.Id.shortOrderCodeTxt);
            dateTxt = FindViewById<TextView>(Resource.Id.dateTxt);
            installmentsTxt = FindViewById<TextView>(Resource.Id.installmentsTxt);
            transactionIdTxt = FindViewById<TextView>(Resource.Id.transactionIdTxt);
            billPaymentTokenTxt = FindViewById<TextView>(Resource.Id.billPaymentTokenTxt);
            customerTrnsTxt = FindViewById<TextView>(Resource.Id.customerTrnsTxt);
            fullNameTxt = FindViewById<TextView>(Resource.Id.fullNameTxt);
            businessDescriptionType = FindViewById<TextView>(Resource.Id.businessDescriptionType);
            printLogoOnMerchantReceipt = FindViewById<TextView>(Resource.Id.printLogoOnMerchantReceipt);
            printVATOnMerchantReceipt = FindViewById<TextView>(Resource.Id.printVATOnMerchantReceipt);
            isBarcodeEnabled = FindViewById<TextView>(Resource.Id.isBarcodeEnabled);
            businessDescriptionEnabled = FindViewById<TextView>(Resource.Id.businessDescriptionEnabled);
            printAddressOnReceipt = FindViewById<TextView>(Resource.Id.printAddressOnReceipt);
            isMerchantReceiptEnabled = FindViewById<TextView>(Resource.Id.isMerchantReceiptEnabled);
            isCustomerReceiptEnabled = FindViewById<TextView>(Resource.Id.isCustomerReceiptEnabled);
            ISV_amount = FindViewById<TextView>(Resource.Id.ISV_amount);
            ISV_clientId = FindViewById<TextView>(Resource.Id.ISV_clientId);
            ISV_clientSecret = FindViewById<TextView>(Resource.Id.ISV_clientSecret);
            ISV_sourceCode = FindViewById<TextView>(Resource.Id.ISV_sourceCode);
            ISV_merchantId = FindViewById<TextView>(Resource.Id.ISV_merchantId);
            ISV_currencyCode = FindViewById<TextView>(Resource.Id.ISV_currencyCode);
            ISV_MerchantSourceCode = FindViewById<TextView>(Resource.Id.ISV_MerchantSourceCode);
            ISV_customerTrns = FindViewById<TextView>(Resource.Id.ISV_customerTrns);
            ISV_ClientTransactionId = FindViewById<TextView>(Resource.Id.ISV_ClientTransactionId);
            commandTxt = FindViewById<TextView>(Resource.Id.commandTxt);
            batchIdTxt = FindViewById<TextView>(Resource.Id.batchIdTxt);
            batchNameTxt = FindViewById<TextView>(Resource.Id.batchNameTxt);
            aid = FindViewById<TextView>(Resource.Id.aid);
            vatNumber = FindViewById<TextView>(Resource.Id.vatNumber);
            address = FindViewById<TextView>(Resource.Id.address);
            businessDescription = FindViewById<TextView>(Resource.Id.businessDescription);
            merchantReceiptPAN = FindViewById<TextView>(Resource.Id.merchantReceiptPAN);
            cardholderReceiptPAN = FindViewById<TextView>(Resource.Id.cardholderReceiptPAN);
            transactionReceiptAcquirerZone = FindViewById<TextView>(Resource.Id.transactionReceiptAcquirerZone);
            cardholderReceiptText = FindViewById<TextView>(Resource.Id.cardholderReceiptText);
            merchantReceiptText = FindViewById<TextView>(Resource.Id.merchantReceiptText);
            cardholderName = FindViewById<TextView>(Resource.Id.cardholderName);
            cardExpirationDate = FindViewById<TextView>(Resource.Id.cardExpirationDate);
            cardholderNameExpirationDateFlags = FindViewById<TextView>(Resource.Id.cardholderNameExpirationDateFlags);
            needsSignature = FindViewById<TextView>(Resource.Id.needsSignature);
            addQRCode = FindViewById<TextView>(Resource.Id.addQRCode);
            terminalSerialNumber = FindViewById<TextView>(Resource.Id.terminalSerialNumber);
            currency = FindViewById<TextView>(Resource.Id.currency);
            errorText = FindViewById<TextView>(Resource.Id.errorText);
            applicationVersion = FindViewById<TextView>(Resource.Id.applicationVersion);
            oldBalance = FindViewById<TextView>(Resource.Id.oldBalance);
            newBalance = FindViewById<TextView>(Resource.Id.newBalance);
            entryMode = FindViewById<TextView>(Resource.Id.entryMode);

            loyaltyMerchant = FindViewById<TextView>(Resource.Id.loyaltyMerchant);
            loyaltyTerminal = FindViewById<TextView>(Resource.Id.loyaltyTerminal);
            loyaltyPacketNo = FindViewById<TextView>(Resource.Id.loyaltyPacketNo);
            loyaltyTransactionNo = FindViewById<TextView>(Resource.Id.loyaltyTransactionNo);
            loyaltyRedemptionAmount = FindViewById<TextView>(Resource.Id.loyaltyRedemptionAmount);
            loyaltyPaymentAmount = FindViewById<TextView>(Resource.Id.loyaltyPaymentAmount);
            loyaltyFinalAmount = FindViewById<TextView>(Resource.Id.loyaltyFinalAmount);
            loyaltyPointsCollected = FindViewById<TextView>(Resource.Id.loyaltyPointsCollected);
            loyaltyPointsRedeemed = FindViewById<TextView>(Resource.Id.loyaltyPointsRedeemed);
            loyaltyPointsPrevBalance = FindViewById<TextView>(Resource.Id.loyaltyPointsPrevBalance);
            loyaltyPointsNewBalance = FindViewById<TextView>(Resource.Id.loyaltyPointsNewBalance);
            loyaltyExtraMessage = FindViewById<TextView>(Resource.Id.loyaltyExtraMessage);
            loyaltyProgramId = FindViewById<TextView>(Resource.Id.loyaltyProgramId);
            loyaltyLogoUrl = FindViewById<TextView>(Resource.Id.loyaltyLogoUrl);

            // Intent.Data is the callback URI that matched the filter. When the activity is
            // started without one, nothing is filled in and the screen shows only the layout.
            Android.Net.Uri data = Intent.Data;
            if (data != null)
            {
                // GetQueryParameter returns null for a missing key, so a URI without status
                // matches none of the string comparisons below and reaches the final else.
                string status = data.GetQueryParameter("status");
                string message = data.GetQueryParameter("message");

                // The comparisons are exact and case-sensitive: fail and success are lowercase,
                // ABORTED is uppercase. For example, status=Success goes to the final else, which
                // shows only status and message.
                if (status == "fail")
                {
                    StatusImage.SetImageResource(Resource.Drawable.card_cancel_button);
                    Toast.MakeText(this, message, ToastLength.Long).Show();
                    statusTxt.Text = status;
                    msgTxt.Text = message;
                    // OnCreate already runs on the UI thread, so this block runs at once rather
                    // than being queued. Invisible, unlike Gone, keeps each view's space in the
                    // layout, leaving blank rows where the transaction details would be.
                    RunOnUiThread(() =>
                    {
                        actionTxt.Visibility = ViewStates.Invisible;
                        clientTransactionIdTxt.Visibility = ViewStates.Invisible;
                        amountTxt.Visibility = ViewStates.Invisible;
                        tipAmountTxt.Visibility = ViewStates.Invisible;
                        verificationMethodTxt.Visibility = ViewStates.Invisible;
                        rrnTxt.Visibility = ViewStates.Invisible;
                        cardTypeTxt.Visibility = ViewStates.Invisible;
                        referenceNumberTxt.Visibility = ViewStates.Invisible;
                        accountNumbertTxt.Visibility = ViewStates.Invisible;
                        authorisationCodeTxt.Visibility = ViewStates.Invisible;
                        tidCodeTxt.Visibility = ViewStates.Invisible;
                        orderCodeTxt.Visibility = ViewStates.Invisible;
                        dateTxt.Visibility = ViewStates.Invisible;
                        transactionIdTxt.Visibility = ViewStates.Invisible;
                        shortOrderCodeTxt.Visibility = ViewStates.Invisible;
                    });
                }
                else if (status == "ABORTED")
                {
                    // Cancellation uses its own icon and a fixed toast text instead of the message
                    // parameter, but msgTxt still shows message. The detail views stay visible
                    // with their layout text.
                    StatusImage.SetImageResource(Resource.Drawable.card_error_button);
                    Toast.MakeText(this, "Ακυρώθηκε", ToastLength.Long).Show();
                    statusTxt.Text = status;
                    msgTxt.Text = message;;
                }
                else if (status == "success")
                {
                    // The delivery id comes back in clientTransactionId. If it is missing or not a
                    // valid Guid, TryParse returns false and the database step is skipped, yet the
                    // success screen is still shown.
                    if(Guid.TryParse(data.GetQueryParameter("clientTransactionId"),out Guid DLID))
                    {
                        // Several Viva rows can share one Delivery. Ordering by Created descending
                        // and taking the first picks the latest attempt, so only that row gets the
                        // result. No match yields null, and nothing is saved.
                        var trn = AlsaTix.Library.Helper.dbHelper.db.Table<Viva>().Where(x => x.Delivery == DLID).OrderByDescending(x => x.Created).FirstOrDefault();
                        if(trn != null)
                        {
                            // Stores the whole callback URI, with every query parameter, rather
                            // than single fields, then writes the changed row back so the result
                            // outlives this screen.
                            trn.Result = data.ToString();
                            AlsaTix.Library.Helper.dbHelper.db.Update(trn);
                        }
                    }
                    // The screen is filled only after the save, so an exception from the database
                    // calls above leaves OnCreate before anything is shown.
                    StatusImage.SetImageResource(Resource.Drawable.yes_button2);
                    Toast.MakeText(this, message, ToastLength.Long).Show();
                    statusTxt.Text = status;
                    msgTxt.Text = message;
                    // Each detail view shows its query parameter verbatim, with no parsing or
                    // formatting. Amount and tipAmount, for example, appear exactly as the caller
                    // wrote them.
                    actionTxt.Text = data.GetQueryParameter("action");
                    clientTransactionIdTxt.Text = data.GetQueryParameter("clientTransactionId");
                    amountTxt.Text = data.GetQueryParameter("amount");
                    tipAmountTxt.Text = data.GetQueryParameter("tipAmount");
                    verificationMethodTxt.Text = data.GetQueryParameter("verificationMethod");
                    rrnTxt.Text = data.GetQueryParameter("rrn");
                    cardTypeTxt.Text = data.GetQueryParameter("cardType");
                    referenceNumberTxt.Text = data.GetQueryParameter("referenceNumber");
                    accountNumbertTxt.Text = data.GetQueryParameter("accountNumber");
                    authorisationCodeTxt.Text = data.GetQueryParameter("authorisationCode");
                    tidCodeTxt.Text = data.GetQueryParameter("tid");
                    orderCodeTxt.Text = data.GetQueryParameter("orderCode");
                    dateTxt.Text = data.GetQueryParameter("transactionDate");
                    transactionIdTxt.Text = data.GetQueryParameter("transactionId");
                    shortOrderCodeTxt.Text = data.GetQueryParameter("shortOrderCode");
                }
                else
                {
                    // Any other status, including a missing one, shows only status and message,
                    // and leaves the icon and detail views as the layout has them.
                    statusTxt.Text = status;
                    msgTxt.Text = message;
                }
            }
        }

        // Only forwards to the base class. A URI carried by a new intent is not read here, so the
        // views keep what OnCreate showed from the intent that created the activity.
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
        }

        // Passes results straight to the base class; this activity handles none of them itself.
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }

        // The Up arrow finishes the activity, returning to whatever is below it in the task. Every
        // other item also returns true, which marks it handled although nothing is done.
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // Handle back button press
                Finish();
                return true;
            }

            return true;
        }

        // Sets the same fifteen transaction-detail views to Invisible as the fail branch in
        // OnCreate does inline, so a change to one list should be mirrored in the other. It must
        // run after the bindings in OnCreate, since these fields are null before then.
        private void HideTransactionDetails()
        {

                        actionTxt.Visibility = ViewStates.Invisible;
                        clientTransactionIdTxt.Visibility = ViewStates.Invisible;
                        amountTxt.Visibility = ViewStates.Invisible;
                        tipAmountTxt.Visibility = ViewStates.Invisible;
                        verificationMethodTxt.Visibility = ViewStates.Invisible;
                        rrnTxt.Visibility = ViewStates.Invisible;
                        cardTypeTxt.Visibility = ViewStates.Invisible;
                        referenceNumberTxt.Visibility = ViewStates.Invisible;
                        accountNumbertTxt.Visibility = ViewStates.Invisible;
                        authorisationCodeTxt.Visibility = ViewStates.Invisible;
                        tidCodeTxt.Visibility = ViewStates.Invisible;
                        orderCodeTxt.Visibility = ViewStates.Invisible;
                        dateTxt.Visibility = ViewStates.Invisible;
                        transactionIdTxt.Visibility = ViewStates.Invisible;
                        shortOrderCodeTxt.Visibility = ViewStates.Invisible;
        }
    }
}
