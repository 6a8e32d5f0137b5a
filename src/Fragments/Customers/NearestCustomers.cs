/*
 * Lists customers near the device's current position, using the refresher, rv and da fields it
 * gets from CustomersFragment. The host activity must be AlsaTix.Activities.Customers, which
 * supplies the location and the pager used for snackbars. The server's completion event is
 * subscribed only between OnStart and OnStop, so replies that arrive while stopped are dropped.
 * OnResume and pull-to-refresh both read the location and start the search. The handler turns
 * results into Customer objects for the adapter without storing them, or shows the error.
 */
using Android.OS;
using Android.Views;
using AlsaTix.Activities;
using AlsaTix.Data.Tables;
using AlsaTix.Library.Adapters;
using AlsaTix.Library;
using System;
using System.Linq;
using Customer = AlsaTix.Data.Tables.Customer;

namespace AlsaTix.Fragments.Customers
{
    public class NearestCustomers : CustomersFragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// The refresh handler is attached after the base has created refresher, once per created
        /// view.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View v = base.OnCreateView(inflater, container, savedInstanceState);
            // Now subscribe it: 
            refresher.Refresh += HandleRefresh;

            return v;
        }

        /// <summary>
        /// Subscribed before base.OnStart, so the handler is in place before OnResume starts the
        /// request.
        /// </summary>
        public override void OnStart()
        {
            Helper.Deliveries.FindNearbyCustomersCompleted += Deliveries_FindNearbyCustomersCompleted;
            base.OnStart();
        }

        /// <summary>
        /// The location is awaited before the search starts; a failure there, or a failed cast of
        /// Activity, only stops the spinner.
        /// </summary>
        public async override void OnResume()
        {
            base.OnResume();


            // Check if it's online
            if (Helper.IsConnected)
            {
                try
                {
                    // The spinner is stopped before the request, so it does not stay on while
                    // waiting for the server.
                    refresher.Refreshing = false;
                    AlsaTix.Activities.Customers act = (AlsaTix.Activities.Customers)Activity;
                    // Get location
                    await act.GetCurrentLocation();
                    Helper.Deliveries.FindNearbyCustomersAsync(act.Location.Latitude, act.Location.Longitude,
                    Helper.DID);
                }
                catch (Exception)
                {
                    refresher.Refreshing = false;
                }
            }
            else
            {
                Google.Android.Material.Snackbar.Snackbar
                         .Make(((AlsaTix.Activities.Customers)Activity).pager, "Δεν υπάρχει σύνδεση", Google.Android.Material.Snackbar.Snackbar.LengthLong).Show();
                refresher.Refreshing = false;
            }
        }

        /// <summary>
        /// Paired with OnStart so the static service event does not keep calling a stopped
        /// fragment.
        /// </summary>
        public override void OnStop()
        {
            Helper.Deliveries.FindNearbyCustomersCompleted -= Deliveries_FindNearbyCustomersCompleted;
            base.OnStop();
        }

        /// <summary>
        /// UI work on the error path is posted with RunOnUiThread. A WebException gets a
        /// communication-problem prefix before its message, and after any error the current list is
        /// left unchanged.
        /// </summary>
        void Deliveries_FindNearbyCustomersCompleted(object sender, AlsaTix.Deliveries.FindNearbyCustomersCompletedEventArgs e)
        {
            if (!object.Equals(e.Error, null))
            {
                Android.Views.View v = ((AlsaTix.Activities.Customers)Activity).pager;
                if (e.Error.GetType() == typeof(System.Net.WebException))
                {

                    Activity.RunOnUiThread(() =>
                    {
                        string s1 = string.Format("Πρόβλημα επικοινωνίας με κεντρικό.\n{0}", e.Error.Message);
                        Google.Android.Material.Snackbar.Snackbar.Make(v, s1, Google.Android.Material.Snackbar.Snackbar.LengthLong).Show();
                        refresher.Refreshing = false;
                    });
                }
                else
                {

                    Activity.RunOnUiThread(() =>
                    {
                        Google.Android.Material.Snackbar.Snackbar.Make(v, e.Error.Message, Google.Android.Material.Snackbar.Snackbar.LengthLong).Show();
                        refresher.Refreshing = false;
                    });


                }
                return;
            }


            // If no adapter exists yet, an empty one is attached first so the results below have
            // somewhere to go.
            if (object.Equals(da, null))
            {
                try
                {
                    da = new CustomersAdapter(new System.Collections.Generic.List<Customer>());
                    rv.SetAdapter(da);
                    refresher.Refreshing = false;
                }
                catch (Exception)
                {
                }
            }

            if (!object.Equals(e.Result, null))
            {
                // Sort is forced to 0 because server results carry no route order; Color comes
                // from the local Collaborator table and is null if that collaborator is not stored
                // locally.
                var l = e.Result.ToList().Select(o =>
                {
                    return new Customer
                    {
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
                    };
                }).ToList<Customer>();

                // SetData replaces the whole list with this result set.
                da.SetData(l);

            }

        }

        /// <summary>
        /// Pull-to-refresh clears the list and searches again at the location just read, as
        /// OnResume does.
        /// </summary>
        async void HandleRefresh(object sender, EventArgs e)
        {
            // Check if it's online
            if (Helper.IsConnected)
            {
                // The old list is cleared first so stale results disappear while the new location
                // and search run; the spinner stops once the location is read, before the server
                // replies.
                try
                {
                    if (!object.Equals(da, null))
                    {
                        this.da.ClearData();
                    }
                    AlsaTix.Activities.Customers act = (AlsaTix.Activities.Customers)Activity;
                    // Get location
                    await act.GetCurrentLocation();
                    refresher.Refreshing = false;
                    Helper.Deliveries.FindNearbyCustomersAsync(act.Location.Latitude, act.Location.Longitude, Helper.DID);
                }
                catch (Exception)
                {
                    refresher.Refreshing = false;
                }
            }
            else
            {
                Google.Android.Material.Snackbar.Snackbar
                         .Make(((AlsaTix.Activities.Customers)Activity).pager, "Δεν υπάρχει σύνδεση", Google.Android.Material.Snackbar.Snackbar.LengthLong).Show();
                refresher.Refreshing = false;
            }
        }



    }
}
