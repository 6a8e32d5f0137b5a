using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.ViewPager.Widget;
using Xamarin.Essentials;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace AlsaTix.Activities
{
    /// <summary>
    /// Picks the customer of an extra appointment for the day in the "APPDAY" extra, from three
    /// tabs: the route's customers, a search and the customers nearby. The chosen customer's new
    /// appointment comes back in the "OID" extra (CustomersFragment). Its menu opens the card of a
    /// new customer.
    /// </summary>
    [Activity(Label = "Πελάτες", Theme = "@style/UltraClean", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Customers : AppCompatActivity
    {
        public ViewPager pager;
        CustomersPageAdapter adapter;

        /// <summary>
        /// The device's position as last found by GetCurrentLocation.
        /// </summary>
        public Location Location;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.customers);
            SetSupportActionBar(FindViewById<Toolbar>(Resource.Id.toolbar));
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            pager = FindViewById<ViewPager>(Resource.Id.pager);
            adapter = new CustomersPageAdapter(SupportFragmentManager);
            pager.Adapter = adapter;
        }

        /// <summary>
        /// Finds the device's position and keeps it in Location; false, with Location unchanged,
        /// when there is none.
        /// </summary>
        public async Task<bool> GetCurrentLocation()
        {
            try
            {
                var location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));
                if (location != null)
                {
                    Location = location;
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            menu.Add(0, 9000, 0, Resource.String.NewCustomer).SetShowAsAction(ShowAsAction.Never);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            if (item.ItemId == 9000)
            {
                StartActivity(new Android.Content.Intent(this, typeof(Customer)));
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
