/*
 * Searches customers on the server by the text in the search box and shows the results without
 * storing them. Pull-to-refresh runs HandleRefresh, which clears the list, awaits the activity's
 * location lookup and then starts FindContactAsync. The answer comes back later in
 * Deliveries_FindContactCompleted, which is attached only between OnStart and OnStop. That handler
 * shows errors in a Snackbar on the UI thread, creates da if needed, maps each result into a
 * Customer with its collaborator color from the local database, and passes the list to da.
 */
using System;
using System.Linq;

using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.SwipeRefreshLayout.Widget;

using Google.Android.Material.Snackbar;

using AlsaTix.Activities;
using AlsaTix.Data.Tables;
using AlsaTix.Deliveries;
using AlsaTix.Library;
using Collaborator = AlsaTix.Data.Tables.Collaborator;

namespace AlsaTix.Fragments.Customers {
    public class FindCustomers : CustomersFragment {
        /// <summary>
        /// Holds the search term; it is set in OnCreateView, so HandleRefresh relies on the view
        /// having been created.
        /// </summary>
        EditText search;

        public override void OnCreate(Android.OS.Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
            search = view.FindViewById<EditText>(Resource.Id.txtSearch);
            search.Visibility = ViewStates.Visible;
            refresher.Refresh += HandleRefresh;
            return view;
        }
        public override void OnStart() {
            // Paired with the removal in OnStop, so a stopped fragment does not handle search
            // completions.
            Helper.Deliveries.FindContactCompleted += Deliveries_FindContactCompleted;
            base.OnStart();
        }

        public override void OnStop() {
            Helper.Deliveries.FindContactCompleted -= Deliveries_FindContactCompleted;
            base.OnStop();
        }

        private void Deliveries_FindContactCompleted(object sender, FindContactCompletedEventArgs e) {
            if ( !object.Equals(e.Error, null) ) {
                View See = ((Activities.Customers)Activity).pager;
                // GetType().Equals matches WebException exactly, so a subclass of it takes the
                // plain-message branch below.
                if ( e.Error.GetType().Equals(typeof(System.Net.WebException)) ) {
                    // UI work is posted to the activity's UI thread rather than done directly in
                    // the event handler.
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
                // On error nothing is mapped, and the list stays as HandleRefresh left it
                // (cleared).
                return;
            }

            // If creating the adapter fails silently, da stays null and SetData below throws into
            // the catch that shows a message.
            if ( object.Equals(da, null) ) {
                try {
                    da = new Library.Adapters.CustomersAdapter(new System.Collections.Generic.List<Data.Tables.Customer>());
                    rv.SetAdapter(da);
                } catch (Exception) {
                }
            }

            // A null result leaves the list empty and shows no message.
            if ( !object.Equals(e.Result, null) ) {
                try {
                    var regions = (from o in e.Result select o.Region).Distinct().ToList();
                    var floors = (from o in e.Result select o.Floor).Distinct().ToList();
                    var professions = (from o in e.Result select o.Profession).Distinct().ToList();
                    var collaborators = (from o in e.Result select o.Collaborator).Distinct().ToList();
                    // Find returns null for an unknown collaborator, whose customers then get no
                    // color.
                    var cust = e.Result.ToList().Select(o => new Data.Tables.Customer() {
                        OID = o.OID,
                        Address = o.Address,
                        Created = o.Created,
                        DoorBell = o.DoorBel,
                        FirstName = o.FirstName,
                        Floor = o.Floor,
                        HomePhone = o.HomePhone,
                        LastName = o.LastName,
                        Lat = o.Lat,
                        Lon = o.Lon,
                        MobilePhone = o.MobilePhone,
                        OtherPhone = o.OtherPhone,
                        Profession = o.Profession,
                        Region = o.Region,
                        Remark1 = o.Remark1,
                        Remark2 = o.Remark2,
                        Remark3 = o.Remark3,
                        Sort = 0,
                        TaxOffice = o.TaxOffice,
                        Updated = o.Updated,
                        Vat = o.Vat,
                        WorkPhone = o.WorkPhone,
                        Collaborator = o.Collaborator,
                        Color = Helper.dbHelper.db.Find<Collaborator>(o.Collaborator)?.COLOR,
                        Branch = o.Branch,
                        Pricelist = o.Pricelist,
                        Advertisement = o.Advertisement
                    }).ToList();
                    da.SetData(cust);
                } catch (Exception ex) {
                    // Any failure while mapping or setting the data is shown as a short message
                    // instead of escaping the event handler.
                    Helper.ShowMessage("Αναζήτηση πελάτη", ex.Message, Snackbar.LengthShort, MessageBoxButtons.OK, false);
                }
            }
        }

        /// <summary>
        /// Clears the list, asks the activity for the current location and searches the server for
        /// the typed text; the results come back later through FindContactCompleted.
        /// </summary>
        private async void HandleRefresh(object sender, EventArgs e) {
            if ( Helper.IsConnected ) {
                try {
                    if ( !object.Equals(da, null) ) {
                        da.ClearData();
                    }
                    // The location is awaited before the search starts; the request itself carries
                    // only the search text and Helper.DID.
                    await ((Activities.Customers)Activity).GetCurrentLocation();
                    // Only starts the request; the results arrive through FindContactCompleted.
                    Helper.Deliveries.FindContactAsync(search.Text, Helper.DID);
                    // The spinner stops as soon as the request has started, not when the results
                    // arrive.
                    refresher.Refreshing = false;
                } catch (Exception) {
                    // A failure in the location lookup or the request start is ignored, apart from
                    // stopping the spinner.
                    refresher.Refreshing = false;
                }
            } else {
                Snackbar.Make(((Activities.Customers)Activity).pager, "Δεν υπάρχει σύνδεση", Snackbar.LengthLong).Show();
                refresher.Refreshing = false;
            }
        }
    }
}
