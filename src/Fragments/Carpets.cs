/*
 * Shows outgoing carpets for the current day in two swipeable tabs and, on devices whose
 * manufacturer reports SUNMI, prints the tab on screen. The Carpets host fragment holds a
 * ViewPager backed by CarpetsPageAdapter, which keeps its two CarpetsFragment pages in the frags
 * array so the print action can reach the adapter of the visible page. Each page loads deliveries
 * through the shared Library.Helper.Deliveries service: it subscribes to the completion event on
 * resume, starts the request, and unsubscribes on stop. The completion handler flattens the
 * outgoings of every delivery into the page's carpet list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using Google.Android.Material.Snackbar;
using Android.Graphics.Drawables;
using AndroidX.RecyclerView.Widget;
using static AndroidX.RecyclerView.Widget.RecyclerView;
using AndroidX.SwipeRefreshLayout.Widget;
using Android.Widget;
using Xamarin.Essentials;
using AlsaTix.Library.Printing;
using System.Threading.Tasks;
using Tasks = System.Threading.Tasks;
using Android.Content.Res;
using AndroidX.Core.Content.Resources;
using AlsaTix.Library;

namespace AlsaTix.Fragments
{
    public class Carpets : Fragment
    {
        SwipeRefreshLayout refresher;
        RecyclerView recycler;
        RecyclerView.LayoutManager lm;

        AlsaTix.Library.Adapters.RouteItemsAdapter _da = null;

        ViewPager pager;
        CarpetsPageAdapter adapter;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // HasOptionsMenu must be set for OnCreateOptionsMenu to be called at all; the next
            // line requires the host activity to be Activities.Root, or the cast throws.
            HasOptionsMenu = true;
            ((Activities.Root)Activity).mToolbar.Visibility = ViewStates.Visible;

        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.CarpetsFragment, container, false);

            // ChildFragmentManager is used because the pages live inside this fragment; the
            // adapter creates both pages in its constructor.
            this.adapter = new CarpetsPageAdapter(ChildFragmentManager);
            this.pager = (ViewPager)view.FindViewById(Resource.Id.viewpager);
            this.pager.Adapter = this.adapter;
            return view;
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Only a device reporting SUNMI as its manufacturer gets the print item, and id 9997
            // is the value OnOptionsItemSelected matches.
            if (DeviceInfo.Manufacturer == "SUNMI")
            {
                var printItem = menu.Add(0, 9997, 1, Resource.String.print);
                printItem.SetIcon(Resource.Drawable.ic_print_black_24dp);
                printItem.SetShowAsAction(ShowAsAction.Always);
            }
        }
        /// <summary>
        /// Returns true for every item, whether or not it is the print item.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var Wait = Context.GetString(Resource.String.wait);
            var Success = Context.GetString(Resource.String.success);
            var Error = Context.GetString(Resource.String.error);

            if (item.ItemId == 9997)
            {
                Activity.RunOnUiThread(() =>
                {
                    var message = Context.GetString(Resource.String.printingOutgoings);

                    // The wait message stays up indefinitely until the next ShowMessage call
                    // replaces it with a short one.
                    Library.Helper.ShowMessage(message, Wait, Snackbar.LengthIndefinite, MessageBoxButtons.OK);

                    PrintOutgoings();

                    Library.Helper.ShowMessage(message, Success, Snackbar.LengthShort, MessageBoxButtons.OK);
                });

                return true;
            }


            return true;
        }

        public async void PrintOutgoings()
        {
            // The carpets of the tab on screen.
            var shown = adapter.frags[pager.CurrentItem].da;
            // The carpets are copied into a list on the calling thread before Task.Run, so the
            // printer call on the pool thread never reads the adapter; for example, an adapter
            // with 3 items yields item(0), item(1) and item(2) in that order.
            var carpets = Enumerable.Range(0, shown.ItemCount).Select(shown.item).ToList();
            await Tasks.Task.Run(() =>
            {
                Sunmi.getInstance().PrintOutgoings(carpets);
            });
        }

        #region > RecyclerView Components <

        /// <summary>
        /// Created from Activity on first read and reused on every later read.
        /// </summary>
        protected Library.Adapters.RouteItemsAdapter Adapter
        {
            get
            {
                if (_da == null)
                {
                    _da = new Library.Adapters.RouteItemsAdapter(Activity);
                }
                return _da;
            }
        }
        public async void HandleRefresh(object sender, EventArgs e)
        {
            if (Helper.IsConnected)
            {
                Adapter.ClearData();
                refresher.Refreshing = false;
            }
            else
            {
                Snackbar.Make(((Activities.Root)Activity).fragmentContainer, "Δεν υπάρχει σύνδεση", Snackbar.LengthLong).Show();
                refresher.Refreshing = false;
            }
        }
        #endregion
    }

    /// <summary>
    /// Count comes from pages while GetItem and InstantiateItem index frags, so both arrays must
    /// keep the same length; here both hold two entries, for positions 0 and 1.
    /// </summary>
    class CarpetsPageAdapter : FragmentPagerAdapter
    {
        string[] pages = new[] { "Πελάτης", "Ράφι" };
        public CarpetsFragment[] frags;

        public CarpetsPageAdapter(FragmentManager fm) : base(fm)
        {
            // Both pages are built up front so that frags is already filled before the pager asks
            // for any position.
            frags = new CarpetsFragment[] { new CarpetsFragment(), new CarpetsFragment() };
        }
        public override int Count
        {
            get
            {
                return pages.Length;
            }
        }

        /// <summary>
        /// The fragment manager calls this only when it holds no fragment for the position, so
        /// after a restore the instance returned here may not be the one on screen.
        /// </summary>
        public override Fragment GetItem(int position)
        {
            return frags[position];
        }

        /// <summary>
        /// Puts in the array the page the fragment manager restored itself, so frags holds the
        /// pages on screen.
        /// </summary>
        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            // The cast relies on every page the manager restores being a CarpetsFragment.
            frags[position] = (CarpetsFragment)base.InstantiateItem(container, position);
            return frags[position];
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(pages[position]);
        }
    }

    /// <summary>
    /// Each instance is one tab's list of carpets, refilled from the deliveries service on every
    /// resume and on every pull to refresh.
    /// </summary>
    class CarpetsFragment : Fragment
    {
        RecyclerView recycler;
        protected RecyclerView.LayoutManager lm;
        public Library.Adapters.CarpetsAdapter da;
        public SwipeRefreshLayout refresher;
        public int Group; // 0:'customer' | 1:'shelf'
        public CarpetsFragment()
        {

        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.CarpetsFragment2, container, false);
            try
            {
                recycler = view.FindViewById<RecyclerView>(Resource.Id.reyclerViewItems);
                // The adapter starts empty; Deliveries_GetDeliveriesCompleted later replaces its
                // data through SetData.
                da = new Library.Adapters.CarpetsAdapter(new List<Deliveries.Carpet>());
                recycler.SetAdapter(da);
                Drawable d = ResourcesCompat.GetDrawable(Resources, Resource.Drawable.divider_drawable, null);
                recycler.AddItemDecoration(new Library.Adapters.Utils.DividerItemDecoration(d));
                lm = new LinearLayoutManager(Activity);
                recycler.SetLayoutManager(lm);

                refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
                refresher.Refreshing = false;
                refresher.SetColorSchemeResources(Resource.Color.autoblue, Resource.Color.himmel, Resource.Color.emerald, Resource.Color.smoke);
                // A pull gesture reloads the list through HandleRefresh.
                refresher.Refresh += HandleRefresh;
            }
            catch (Exception)
            {
                throw;
            }

            return view;
        }
        public override void OnResume()
        {
            base.OnResume();
            try
            {
                recycler.SetAdapter(da);
                // Subscribing before the request starts means the completion event cannot be
                // missed; OnStop removes this subscription again.
                Library.Helper.Deliveries.GetDeliveriesCompleted += new Deliveries.GetDeliveriesCompletedEventHandler(Deliveries_GetDeliveriesCompleted);
                refresher.Refreshing = true;
                // The request covers the truck in Settings.Truck and today's date, and asks for
                // logo details only when both PrintLogo and LogoContainsDetails are set.
                Library.Helper.Deliveries.GetDeliveriesAsync((Library.Settings.Truck), DateTime.Today, (Library.Settings.PrintLogo && Library.Settings.LogoContainsDetails), Library.Helper.DID);
            }
            catch (Exception ex)
            {
                // A failure while starting the request is shown with an empty title, and the list
                // keeps its current data.
                Library.Helper.ErrorMessage("", ex.Message);
            }
            finally
            {
                // The indicator is cleared as soon as the call returns or throws, not when the
                // completion event arrives.
                refresher.Refreshing = false;
            }
        }
        public override void OnStop()
        {
            // A new delegate for the same method on the same instance compares equal, so this
            // removes the handler that OnResume added.
            Library.Helper.Deliveries.GetDeliveriesCompleted -= new Deliveries.GetDeliveriesCompletedEventHandler(Deliveries_GetDeliveriesCompleted);
            base.OnStop();
        }
        async void HandleRefresh(object sender, EventArgs e)
        {
            // Only a connected device clears and reloads the list, and the results arrive through
            // the handler subscribed in OnResume; when offline, a snackbar is shown in the root
            // activity's fragmentContainer and the old data stays.
            if (Helper.IsConnected)
            {
                da.ClearData();
                Library.Helper.Deliveries.GetDeliveriesAsync((Library.Settings.Truck), DateTime.Today, (Library.Settings.PrintLogo && Library.Settings.LogoContainsDetails), Library.Helper.DID);
                refresher.Refreshing = false;
            }
            else
            {
                Snackbar.Make(((Activities.Root)Activity).fragmentContainer, "Δεν υπάρχει σύνδεση", Snackbar.LengthLong).Show();
                refresher.Refreshing = false;
            }
        }

        private void Deliveries_GetDeliveriesCompleted(object sender, Deliveries.GetDeliveriesCompletedEventArgs e)
        {
            if (!(e.Error == null))
            {
                // The type check is exact, so only a plain WebException gets the communication
                // message, not a subclass of it.
                if (e.Error.GetType() == typeof(System.Net.WebException))
                {
                    Activity.RunOnUiThread(() =>
                    {
                        // The server's own error text is appended after a line break.
                        var message = string.Format("Πρόβλημα επικοινωνίας με κεντρικό.\n{0}", e.Error.Message);
                        Library.Helper.ErrorMessage("Φόρτωση ραντεβού", message);
                    });
                }
                else
                {
                    Activity.RunOnUiThread(() =>
                    {
                    });
                }
                // On any error the list is left as it was.
                return;
            }
            // Deliveries are flattened in order; for example, two deliveries with 3 and 2
            // outgoings give 5 carpets, with the first three coming from the first delivery.
            da.SetData(e.Result.SelectMany(x => x.Outgoings.Select(y => y.Carpet)).ToList());
            foreach (var delivery in e.Result)
            {
                foreach (var carpet in delivery.Outgoings)
                {
                    switch (Group)
                    {
                        case 0: // by customer
                            new Tuple<int, string, Deliveries.Carpet>(0, "", carpet.Carpet);
                            break;
                        case 1: // by shelf
                            break;
                    }
                }
            }
        }
    }
}
