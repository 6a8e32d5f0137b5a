/*
 * Feeds a tabbed pager three customer fragments, built once in the constructor and returned by
 * position, with tab titles taken from a parallel string array.
 */
using Android.Gms.Maps.Model;
using AndroidX.Fragment.App;
using Grpc.Core;
using Java.Lang;
using AlsaTix.Fragments;
using AlsaTix.Fragments.Customers;

namespace AlsaTix.Activities
{
    class CustomersPageAdapter : FragmentPagerAdapter
    {
        /// <summary>
        /// Count reads this array, so it must match frags in length and order.
        /// </summary>
        string[] pages = { "Δρομολογίου", "Αναζήτηση", "Κοντινά" };

        public CustomersFragment[] frags;

        public CustomersPageAdapter(FragmentManager fm) : base(fm)
        {
            frags = new CustomersFragment[] {
                new LocalCustomers(),new FindCustomers(),new NearestCustomers()
            };
        }

        public override int Count => pages.Length;

        public override AndroidX.Fragment.App.Fragment GetItem(int position)
        {
            // Returns the same instance on every call; a position outside 0 to 2 throws.
            return frags[position];
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(pages[position]);
        }
    }
}
