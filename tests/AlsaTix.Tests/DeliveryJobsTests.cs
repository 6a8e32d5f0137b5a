using System;
using System.IO;
using System.Linq;
using AlsaTix.Activities;
using AlsaTix.Deliveries;
using AlsaTix.Fragments;
using AlsaTix.Library;
using AlsaTix.Library.Adapters;
using Android.Content;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Host;
using Newtonsoft.Json;
using StandIn;
using Xunit;
using Delivery = AlsaTix.Activities.Delivery;
using OnComplete = AlsaTix.Library.Data.Helper.OnComplete;
using Tables = AlsaTix.Data.Tables;

namespace AlsaTix.Tests
{
    /// <summary>
    /// Deliveries and card payments: the delivery from a route row, a Viva sale answered by the Viva
    /// app stand-in, the result link and the Viva screen, through the app as the host runs it.
    /// </summary>
    [Collection("App")]
    public class DeliveryJobsTests : IDisposable
    {
        // Truck 2's route today: row 0 has delivery 3 (three carpets, 20.00 cash and 95.00 credit), row 2 delivery 4.
        const string Truck = "13000000-0000-4000-8000-000000000002";
        static readonly Guid Delivery3 = new Guid("23000000-0000-4000-8000-000000000003");
        static readonly Guid Delivery4 = new Guid("23000000-0000-4000-8000-000000000004");
        static readonly Guid Appointment4 = new Guid("22000000-0000-4000-8000-000000000004");

        readonly Session session;
        /// <summary>
        /// Read when the instance is built, before the test changes Settings.Truck; Dispose writes
        /// it back.
        /// </summary>
        readonly string truck = Settings.Truck;

        public DeliveryJobsTests(AppFixture fixture)
        {
            session = fixture.Session;
        }

        public void Dispose()
        {
            Settings.Truck = truck;
            // Tests that set fail or abort would otherwise leave the next test's sale failing.
            session.Viva.Outcome = "success";
        }

        static SQLite.SQLiteConnection Db => Helper.dbHelper.db;

        /// <summary>
        /// The file where the local server writes one line for each print.
        /// </summary>
        static string Prints => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "server", "prints.jsonl");

        /// <summary>
        /// Number of lines in prints.jsonl, 0 when the file does not exist yet.
        /// </summary>
        static int PrintCount => File.Exists(Prints) ? File.ReadAllLines(Prints).Length : 0;

        /// <summary>
        /// The latest Viva row stored for the delivery, ordered by Created; First throws when the
        /// delivery has none.
        /// </summary>
        static Tables.Viva Newest(Guid delivery) => Db.Table<Tables.Viva>().Where(v => v.Delivery == delivery).OrderByDescending(v => v.Created).First();

        /// <summary>
        /// Currency format with two decimals in the current culture, the same way the screen shows
        /// sums, so strings compare equal.
        /// </summary>
        static string Money(decimal value) => value.ToString("c2");

        /// <summary>Logs in as truck 2 and opens today's route, downloaded from the server with the regions and floors it shows.</summary>
        void OpenRoute()
        {
            AppFixture.LogIn(session);
            Settings.Truck = Truck;
            // The route needs these two downloads before it can show its rows.
            AppFixture.Download(OnComplete.Deliveries_RegionsCompleted, OnComplete.Deliveries_FloorsCompleted);
            session.Drawer("left_drawer_apps");
            session.Refresh("my_recycler_view");
            // Waits up to 5000 ms for the route list to show its three rows.
            Assert.True(Device.WaitFor(() => Device.Run(() => session.Find<RecyclerView>("my_recycler_view").ChildCount == 3), 5000));
        }

        /// <summary>Opens the delivery of that route row, types the amount and taps the Viva row; returns the screen.</summary>
        string PayByViva(int row, string amount)
        {
            OpenRoute();
            session.Tap("btnDelivery", row);
            // The amount is typed with a decimal comma, and position 1 of the payment rows must be
            // Viva before it is tapped.
            session.Type("deliveryAmount", amount);
            Assert.Equal("Viva", session.Find<TextView>("Description", 1).Text);
            return session.Execute("tap deliveryPayments 1");
        }

        [Fact]
        public void TheDeliveryButtonOpensTheDeliveryWithItsCarpetsNumberedAndTheSumsPerPaymentMethod()
        {
            OpenRoute();
            session.Tap("btnDelivery", 0);

            var delivery = Assert.IsType<Delivery>(Device.CurrentActivity);
            Assert.Equal(Delivery3, delivery.data.OID);
            Assert.Equal(new[] { "1", "2", "3" }, Enumerable.Range(0, 3).Select(i => session.Find<TextView>("textNo_view", i).Text));
            // The item numbers count from 1 in list order, while the codes are the carpets' own.
            Assert.Equal(new[] { "00031", "00032", "00033" }, Enumerable.Range(0, 3).Select(i => session.Find<TextView>("textC_view", i).Text));
            var rows = Enumerable.Range(0, 3).Select(i => session.Find<TextView>("Description", i).Text + " " + session.Find<TextView>("Summary", i).Text);
            Assert.Equal(new[] { "Μετρητά " + Money(20), "Viva " + Money(0), "Πίστωση " + Money(95) }, rows);
        }

        [Fact]
        public void PaymentRowsSumEachMethodAloneAndADeliveryTheServerLacksShowsNothing()
        {
            OpenRoute();
            session.Tap("btnDelivery", 0);
            // Replaces the open delivery's data with one holding only the given payments and
            // builds a PaymentAdapter on it, on the device's thread.
            PaymentAdapter Rows(params (paymentMethod method, decimal value)[] payments) => Device.Run(() =>
            {
                var activity = (Delivery)Device.CurrentActivity;
                activity.data = new Deliveries.Delivery { Payments = payments.Select(p => new Payment { Method = new PaymentMethod { Method = p.method }, Value = p.value }).ToArray() };
                return new PaymentAdapter(activity);
            });

            // Cash sums 5 and 7.5 into 12.5, Viva has 3 and Credit 2, while the 100 paid by
            // paymentMethod_0 appears in none of the three rows; the Credit row is disabled.
            var adapter = Rows((paymentMethod.paymentMethod_3, 5), (paymentMethod.paymentMethod_7, 3), (paymentMethod.paymentMethod_3, 7.5m),
                (paymentMethod.paymentMethod_5, 2), (paymentMethod.paymentMethod_0, 100));
            Assert.Equal(new[] { "Cash", "Viva", "Credit" }, Enumerable.Range(0, 3).Select(i => adapter.RowFromPosition(i).servicer.ToString()));
            Assert.Equal(new[] { 12.5m, 3, 2 }, Enumerable.Range(0, 3).Select(i => adapter.RowFromPosition(i).Summary));
            Assert.False(adapter.RowFromPosition(2).Enabled);

            // Opens a delivery whose OID is a new Guid the server has no record of: data stays
            // null, no items show and all three sums are zero.
            Device.Run(() => Device.CurrentActivity.StartActivity(new Intent(Device.CurrentActivity, typeof(Delivery)).PutExtra(Delivery.EXTRA_OID, Guid.NewGuid().ToString())));
            Device.WaitIdle();
            Assert.Null(((Delivery)Device.CurrentActivity).data);
            Assert.Equal(0, session.Find<RecyclerView>("deliveryItems").ChildCount);
            Assert.All(Enumerable.Range(0, 3), i => Assert.Equal(Money(0), session.Find<TextView>("Summary", i).Text));
        }

        [Fact]
        public void ALockedDeliveryDoesNotOpen()
        {
            OpenRoute();
            // Locks appointment 4 in the database; finally unlocks it so later tests can open the
            // delivery.
            var app = Db.Find<Tables.Appointment>(Appointment4);
            app.Locked = true;
            Db.Update(app);
            try
            {
                session.Drawer("left_drawer_apps");
                // After returning to the route, the tap must leave Root in front and show the
                // locked message.
                var screen = session.Execute("tap btnDelivery 0");

                Assert.IsType<Root>(Device.CurrentActivity);
                Assert.Contains("Παραστατικό παράδοσης\\nΤο παραστατικό είναι κλειδωμένο", screen);
            }
            finally
            {
                app.Locked = false;
                Db.Update(app);
            }
        }

        [Fact]
        public void AVivaSaleIsStoredAndCountsAsAVivaPaymentOfTheDelivery()
        {
            var secret = Settings.viva_secret;
            // The secret is set before the sale so the stored clientTransactionId can be checked
            // for it; finally restores the old one.
            Settings.viva_secret = "S3";
            try
            {
                var screen = PayByViva(2, "12,30");

                Assert.IsType<PayByCard>(Device.CurrentActivity);
                Assert.Equal("success", session.Find<TextView>("paybycard_text").Text);
                Assert.Contains("Viva wallet\\nΗ είσπραξη με κάρτα ολοκληρώθηκε επιτυχώς", screen);
                var stored = Newest(Delivery4);
                // 12,30 is stored as a sale of 1230, the amount in cents, with a tid set.
                Assert.Equal(("sale", 1230), (stored.action, stored.amount));
                Assert.False(string.IsNullOrEmpty(stored.tid));
                var id = JsonConvert.DeserializeObject<clientTransactionId>(stored.clientTransactionId);
                // The clientTransactionId is JSON carrying the type, the delivery's OID and the
                // secret used for the sale.
                Assert.Equal(("Delivery", Delivery4.ToString(), "S3"), (id.Type, id.OID, id.Secret));

                // Up, then back, returns to the route, and reopening row 2 reloads the delivery:
                // the Viva row's sum must match its Viva payments, one of which is the 12.30 just
                // paid.
                session.Execute("up");
                session.Execute("back");
                session.Tap("btnDelivery", 2);
                Assert.Equal(Money(((Delivery)Device.CurrentActivity).data.Payments.Where(p => p.Method.Method == paymentMethod.paymentMethod_7).Sum(p => p.Value)), session.Find<TextView>("Summary", 1).Text);
                Assert.Contains(((Delivery)Device.CurrentActivity).data.Payments, p => p.Method.Method == paymentMethod.paymentMethod_7 && p.Value == 12.3m);
            }
            finally
            {
                Settings.viva_secret = secret;
            }
        }

        /// <summary>Only the Viva app's answer carries back the secret of the sale; a result link without it is not a payment.</summary>
        [Fact]
        public void AResultLinkWithoutTheSalesSecretIsNotTakenAsAPayment()
        {
            var secret = Settings.viva_secret;
            Settings.viva_secret = "S3";
            try
            {
                var delivery = Guid.NewGuid();
                // The id carries the type and delivery but no Secret; the link below is built with
                // it.
                var id = Uri.EscapeDataString(JsonConvert.SerializeObject(new clientTransactionId { Type = "Delivery", OID = delivery.ToString() }));
                AppFixture.LogIn(session);

                var screen = session.Execute("open paymentcallback://result?status=success&message=OK&action=sale&amount=4500&clientTransactionId=" + id);

                Assert.IsType<Root>(Device.CurrentActivity);
                Assert.DoesNotContain("Viva wallet", screen);
                // The link must neither open the Viva result nor store a row for that delivery.
                Assert.Empty(Db.Table<Tables.Viva>().Where(v => v.Delivery == delivery).ToList());
            }
            finally
            {
                Settings.viva_secret = secret;
            }
        }

        [Fact]
        public void FailedAndAbortedAnswersAreShownAndStoredButNotPrinted()
        {
            // Prints counted before any payment; neither the failed nor the aborted sale may add a
            // line.
            var prints = PrintCount;
            session.Viva.Outcome = "fail";
            var screen = PayByViva(2, "7");
            Assert.Equal("fail", session.Find<TextView>("paybycard_text").Text);
            Assert.Contains("Viva wallet\\nΗ είσπραξη με κάρτα απέτυχε", screen);
            // The failed sale of 7 is still stored, with status fail and amount 700.
            Assert.Equal(("fail", 700), (Newest(Delivery4).status, Newest(Delivery4).amount));

            session.Execute("up");
            session.Viva.Outcome = "abort";
            // Up returns to the delivery, and the same row is tapped again, now answered with an
            // abort, which is stored with no tid.
            screen = session.Execute("tap deliveryPayments 1");
            Assert.Equal("ABORTED", session.Find<TextView>("paybycard_text").Text);
            Assert.Contains("Viva wallet\\nΗ είσπραξη με κάρτα απορρίφθηκε", screen);
            Assert.Equal("ABORTED", Newest(Delivery4).status);
            Assert.Null(Newest(Delivery4).tid);
            Assert.Equal(prints, PrintCount);

            // The result screen: a failure hides the transaction's fields, an abort says so; neither touches the stored row.
            var result = Newest(Delivery4).Result;
            // A failed result shows the cancel image, toasts the message and shows no amount
            // field.
            screen = session.Execute("open mycallbackscheme://result?status=fail&message=Declined&clientTransactionId=" + Delivery4 + "&amount=700");
            Assert.Contains("ImageView statusImage <@drawable/card_cancel_button>", screen);
            Assert.Contains("toast: Declined", screen);
            Assert.DoesNotContain("amountTxt", screen);
            screen = session.Execute("open mycallbackscheme://result?status=ABORTED&message=Aborted&clientTransactionId=" + Delivery4);
            Assert.Contains("ImageView statusImage <@drawable/card_error_button>", screen);
            Assert.Contains("toast: Ακυρώθηκε", screen);
            // Opening either result link must leave the stored Result of the latest row unchanged.
            Assert.Equal(result, Newest(Delivery4).Result);
        }

        [Fact]
        public void TheResultLinkShowsTheTransactionAndKeepsItOnTheStoredPayment()
        {
            var delivery = Guid.NewGuid();
            // This id carries the current secret, so the paymentcallback link below is taken as a
            // sale answer and stored for the new delivery.
            var id = Uri.EscapeDataString(JsonConvert.SerializeObject(new clientTransactionId { Type = "Delivery", OID = delivery.ToString(), Secret = Settings.viva_secret }));
            session.Launch();
            session.Execute("open paymentcallback://result?status=success&message=OK&action=sale&amount=4500&tid=77&clientTransactionId=" + id);
            var link = "mycallbackscheme://result?status=success&message=Approved&action=sale&clientTransactionId=" + delivery + "&amount=4500&tid=77&cardType=VISA&transactionId=T1";

            var screen = session.Execute("open " + link);

            Assert.IsType<URLResponseActivity>(Device.CurrentActivity);
            Assert.Contains("ImageView statusImage <@drawable/yes_button2>", screen);
            Assert.Equal(new[] { "success", "Approved", "sale", delivery.ToString(), "4500", "77", "VISA", "T1" },
                new[] { "statusTxt", "msgTxt", "actionTxt", "clientTransactionIdTxt", "amountTxt", "tidTxt", "cardTypeTxt", "transactionIdTxt" }.Select(n => session.Find<TextView>(n).Text));
            // The whole mycallbackscheme link must end up in the Result of the sale stored by the
            // paymentcallback link.
            Assert.Equal(link, Newest(delivery).Result);
        }

        [Fact]
        public void TheVivaScreenListsTheCompletedTransactionsNewestFirstInBothTabs()
        {
            PayByViva(2, "3,10");
            session.Viva.Outcome = "fail";
            session.Execute("up");
            session.Execute("tap deliveryPayments 1");
            // The Viva list is expected to hold exactly the rows that have a tid, so this count is
            // taken after both payments.
            var withTid = Db.Table<Tables.Viva>().ToList().Count(v => !string.IsNullOrEmpty(v.tid));
            AppFixture.LogIn(session);

            session.Drawer("left_drawer_Viva");
            string Row(int i) => session.Find<TextView>("vivaAmount", i).Text + " " + session.Find<TextView>("vivaStatus", i).Text;
            Assert.Equal(withTid, session.Find<RecyclerView>("receiptApp").ChildCount);
            // The newest row shown must be the 3,10 sale, as 310 success, even though the failed
            // attempt came after it.
            Assert.Equal("310 success", Row(0));
            session.Execute("swipe viewpager 1");
            Assert.Contains("page 1 of 2 \"Ολοκληρωμένες\"", session.Screen());
            Assert.Equal(withTid, session.Find<RecyclerView>("receiptApp").ChildCount);
            Assert.Equal("310 success", Row(0));

            // A pull on the list must keep the same rows in the same order.
            session.Refresh("receiptApp");
            Assert.Equal(withTid, session.Find<RecyclerView>("receiptApp").ChildCount);
            Assert.Equal("310 success", Row(0));
        }
    }
}
