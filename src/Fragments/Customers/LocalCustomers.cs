/*
 * Shows customers stored in the local database and lets the user reload them from the server.
 * OnResume fills da from Locals(), which reads the Customer table sorted by last name.
 * Pull-to-refresh clears the list and starts GetContactsAsync, and the answer arrives in
 * Deliveries_GetContactsCompleted, which is attached only between OnStart and OnStop. That handler
 * maps the server rows into Customer objects, upper-casing text fields and turning null strings
 * into empty ones. When there are rows, a Snackbar asks whether to keep them: Yes replaces the
 * local table and reloads it, No only shows the fetched list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;

using Google.Android.Material.Snackbar;

using AlsaTix.Data.Tables;
using AlsaTix.Deliveries;
using AlsaTix.Library;
using AlsaTix.Library.Adapters;

using Xamarin.Essentials;

using Customer = AlsaTix.Data.Tables.Customer;
using Collaborator = AlsaTix.Data.Tables.Collaborator;

namespace AlsaTix.Fragments.Customers {
    public class LocalCustomers : CustomersFragment {
        public override void OnCreate(Android.OS.Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
            // The spinner starts off; it is turned on by the user's pull and turned off by the
            // completion handler or the error paths.
            refresher.Refreshing = false;
            refresher.Refresh += HandleRefresh;

            // da is created here with an empty list so that OnResume has something to fill.
            if ( object.Equals(da, null) ) {
                try {
                    da = new Library.Adapters.CustomersAdapter(new System.Collections.Generic.List<Data.Tables.Customer>());
                    rv.SetAdapter(da);
                } catch (Exception) {
                }
            }
            return view;
        }

        /// <summary>
        /// Returns an empty list instead of throwing when the database read fails, so callers can
        /// pass the result straight to SetData.
        /// </summary>
        protected List<Customer> Locals() {
            try {
                return Helper.dbHelper.db.Table<Customer>().OrderBy(x => x.LastName).ToList();
            } catch (Exception) {
                return new List<Customer>();
            }
        }

        /// <summary>
        /// Paired with the removal in OnStop, so a stopped fragment does not handle contact
        /// downloads.
        /// </summary>
        public override void OnStart() {
            Helper.Deliveries.GetContactsCompleted += Deliveries_GetContactsCompleted;
            base.OnStart();
        }

        public override void OnStop() {
            Helper.Deliveries.GetContactsCompleted -= Deliveries_GetContactsCompleted;
            base.OnStop();
        }

        /// <summary>
        /// Runs on every resume, so a fetched list that was shown but not saved (the No answer) is
        /// replaced by the stored rows once the fragment comes back.
        /// </summary>
        public override void OnResume() {
            base.OnResume();
            try {
                if ( !object.Equals(da, null) ) {
                    da.ClearData();
                }
                da.SetData(Locals());
                refresher.Refreshing = false;
            } catch (Exception) {
                refresher.Refreshing = false;
            }
        }

        /// <summary>
        /// On success the spinner is left running; the completion handler stops it.
        /// </summary>
        private void HandleRefresh(object sender, EventArgs e) {
            try {
                if ( !object.Equals(da, null) ) {
                    da.ClearData();
                }
                // The request sends only Helper.DID; the results arrive through
                // GetContactsCompleted.
                Helper.Deliveries.GetContactsAsync(Helper.DID);
            } catch (Exception) {
                refresher.Refreshing = false;
            }
        }

        private void Deliveries_GetContactsCompleted(object sender, GetContactsCompletedEventArgs e) {
            if ( !object.Equals(e.Error, null) ) {
                View See = ((Activities.Customers)Activity).pager;
                // GetType().Equals matches WebException exactly, so a subclass of it takes the
                // plain-message branch below.
                if ( e.Error.GetType().Equals(typeof(System.Net.WebException)) ) {
                    Activity.RunOnUiThread(() => {
                        var snakmesg = $"Πρόβλημα επικοινωνίας με κεντρικό.\n{e.Error.Message}";
                        Snackbar.Make(See, snakmesg, Snackbar.LengthLong).Show();
                        refresher.Refreshing = false;
                    });
                } else {
                    Activity.RunOnUiThread(() => {
                        Snackbar.Make(See, e.Error.Message, Snackbar.LengthLong).Show();
                        refresher.Refreshing = false;
                    });
                }
                return;
            }

            if ( object.Equals(da, null) ) {
                try {
                    da = new CustomersAdapter(new System.Collections.Generic.List<Customer>());
                    rv.SetAdapter(da);
                } catch (Exception) {
                }
            }

            if ( !object.Equals(e.Result, null) ) {
                try {
                    var regions = (from o in e.Result select o.Region).Distinct().ToList();
                    var floors = (from o in e.Result select o.Floor).Distinct().ToList();
                    var professions = (from o in e.Result select o.Profession).Distinct().ToList();
                    var collaborators = (from o in e.Result select o.Collaborator).Distinct().ToList();
                    // Address, door bell, names and remarks are upper-cased, and phones and Vat
                    // are copied as they are; each null becomes "". For example FirstName "maria"
                    // becomes "MARIA" and a null HomePhone becomes "". Profession, Region, Floor
                    // and TaxOffice are copied unchanged, and Color is null when no Collaborator
                    // row has that key.
                    var cust = e.Result.ToList().Select(o => new Customer() {
                        OID = o.OID,
                        Address = o.Address != null ? o.Address.ToUpper() : "",
                        Created = o.Created,
                        DoorBell = o.DoorBel != null ? o.DoorBel.ToUpper() : "",
                        FirstName = o.FirstName != null ? o.FirstName.ToUpper() : "",
                        Floor = o.Floor,
                        HomePhone = o.HomePhone != null ? o.HomePhone : "",
                        LastName = o.LastName != null ? o.LastName.ToUpper() : "",
                        Lat = o.Lat,
                        Lon = o.Lon,
                        MobilePhone = o.MobilePhone != null ? o.MobilePhone : "",
                        OtherPhone = o.OtherPhone != null ? o.OtherPhone : "",
                        Profession = o.Profession,
                        Region = o.Region,
                        Remark1 = o.Remark1 != null ? o.Remark1.ToUpper() : "",
                        Remark2 = o.Remark2 != null ? o.Remark2.ToUpper() : "",
                        Remark3 = o.Remark3 != null ? o.Remark3.ToUpper() : "",
                        Sort = 0,
                        TaxOffice = o.TaxOffice,
                        Updated = o.Updated,
                        Vat = o.Vat != null ? o.Vat : "",
                        WorkPhone = o.WorkPhone != null ? o.WorkPhone : "",
                        Collaborator = o.Collaborator,
                        Color = Helper.dbHelper.db.Find<Collaborator>(o.Collaborator)?.COLOR,
                        Branch = o.Branch,
                        Pricelist = o.Pricelist,
                        Advertisement = o.Advertisement,
                        ExtraPhone1 = o.ExtraPhone1 != null ? o.ExtraPhone1 : "",
                        ExtraPhone2 = o.ExtraPhone2 != null ? o.ExtraPhone2 : ""
                    }).ToList();
                    // With no rows from the server, the stored rows are shown instead of an empty
                    // list.
                    if ( cust.Count > 0 ) {
                        // The Snackbar is anchored to the current activity's content view rather
                        // than to the pager used for errors.
                        View view = Platform.CurrentActivity.FindViewById(Android.Resource.Id.Content);
                        Platform.CurrentActivity.RunOnUiThread(() => {
                            // LengthIndefinite keeps the prompt open until Yes or No dismisses it;
                            // its own text is empty because the inflated layout carries the title
                            // and question.
                            Snackbar snakbar = Snackbar.Make(view, "", Snackbar.LengthIndefinite);
                            var layout = (Snackbar.SnackbarLayout)snakbar.View;
                            View snackView = LayoutInflater.Inflate(Resource.Layout.dialog_yes_no_delete, null);
                            TextView tvtitle = snackView.FindViewById<TextView>(Resource.Id.snackbar_title);
                            TextView tvmsg = snackView.FindViewById<TextView>(Resource.Id.snackbar_text);
                            Button yes = snackView.FindViewById<Button>(Resource.Id.snackbar_yes);
                            Button no = snackView.FindViewById<Button>(Resource.Id.snackbar_no);
                            string sktitle = $"Φόρτωση επαφών";
                            string skmsg = $"Θέλετε να αποθηκευτούν τοπικά";

                            // Yes wipes the Customer table and stores the fetched list, replacing
                            // existing rows on key clash, then reloads from disk.
                            yes.Click += (s, v) => {
                                snakbar.Dismiss();
                                Helper.dbHelper.db.DeleteAll<AlsaTix.Data.Tables.Customer>();
                                Helper.dbHelper.db.InsertAll(cust, true);
                                // Reloading through Locals shows the saved rows sorted by last
                                // name rather than in server order.
                                da.SetData(Locals());
                                refresher.Refreshing = false;
                            };
                            no.Click += (s, v) => {
                                snakbar.Dismiss();
                                // No writes nothing to the database and shows the fetched rows in
                                // server order.
                                da.SetData(cust);
                                refresher.Refreshing = false;
                            };
                            tvtitle.Text = sktitle;
                            tvmsg.Text = skmsg;
                            layout.AddView(snackView);
                            snakbar.Show();
                        });
                    } else {
                        da.SetData(Locals());
                    }
                    // This stops the spinner as soon as the prompt is posted, before the user
                    // answers; Yes and No stop it again.
                    refresher.Refreshing = false;
                } catch (Exception ex) {
                    // Mapping failures are shown as a message and the spinner is stopped so the
                    // list can be pulled again.
                    Helper.ShowMessage("Αναζήτηση πελάτη", ex.Message, Snackbar.LengthShort, MessageBoxButtons.OK, false);
                    refresher.Refreshing = false;
                }
            }
        }
    }
}
