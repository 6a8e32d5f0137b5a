/*
 * A host fragment with a two-page ViewPager, where each page is a VivaFragment listing Viva table
 * rows that have a non-empty tid, newest Created first. VivaPageAdapter creates both pages once
 * and returns them by position. Each page loads its rows in OnResume and again on pull-to-refresh,
 * and both pages run the same query. Viva also has a lazily created VivaItemsAdapter and a
 * HandleRefresh that loads every Viva row, unfiltered, into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics.Pdf;
using Android.OS;
using Android.Print;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.ViewPager.Widget;
using AlsaTix.Data.Tables;
using AlsaTix.Library.Adapters;
using AlsaTix.Library;
using EventArgs = System.EventArgs;
using Fragment = AndroidX.Fragment.App.Fragment;
using System.Threading.Tasks;
using LinearLayoutManager = AndroidX.RecyclerView.Widget.LinearLayoutManager;
using SQLite;
using Task = System.Threading.Tasks.Task;

namespace AlsaTix.Fragments
{
    public class Viva : Fragment
    {
        SwipeRefreshLayout refresher;
        RecyclerView recycler;
        RecyclerView.LayoutManager lm;
        VivaItemsAdapter _da;

        ViewPager pager;
        VivaPageAdapter adapter;



        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Lets the menu callbacks below reach this fragment.
            HasOptionsMenu = true;

            ((Activities.Root)Activity).mToolbar.Visibility = ViewStates.Visible;

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Use this to return your custom view for this Fragment
            var layout = inflater.Inflate(Resource.Layout.FragmentViva, container, false);
            // The pager adapter gets this fragment's ChildFragmentManager, so the page fragments
            // are managed, kept and restored with this fragment.
            adapter = new VivaPageAdapter(ChildFragmentManager);
            pager = layout.FindViewById<ViewPager>(Resource.Id.viewpager);
            pager.Adapter = adapter;

            return layout;
        }
        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
       
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var pendingText = Context.GetString(Resource.String.Pending);
            var undeliveredText = Context.GetString(Resource.String.Undelivered);
            var deliveredText = Context.GetString(Resource.String.Delivered);
            switch (item.ItemId)
            {
            }
            return true;
        }
        #region Callbacks


        public async void PrintOutgoings()
        {
           


            await Task.Run(() =>
            {
            });

        }
        #endregion


        #region Methods

        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        protected VivaItemsAdapter Adapter
        {
            get
            {
                if (Equals(_da, null))
                {
                    _da = new VivaItemsAdapter(Activity);
                }
                return _da;
            }
        }

        /// <summary>
        /// Clears the list and then loads the whole Viva table, with no tid filter and no ordering.
        /// </summary>
        public void HandleRefresh(object sender, EventArgs e)
        {
            refresher.Refreshing = true;
            Adapter.ClearData();
            Adapter.SetData(Helper.dbHelper.db.Table<Data.Tables.Viva>().ToList());
            refresher.Refreshing = false;
        }

        #endregion
    }

    class VivaPageAdapter : AndroidX.Fragment.App.FragmentPagerAdapter
    {
        /// <summary>
        /// Both pages are made once in the constructor. FragmentPagerAdapter calls GetItem only
        /// when no fragment is stored for a position, and then gets these same instances.
        /// </summary>
        public VivaFragment[] frags;
        /// <summary>
        /// Count comes from this array and GetItem indexes frags by the same positions, so the two
        /// arrays must stay the same length.
        /// </summary>
        string[] pages = { "Εκκρεμείς", "Ολοκληρωμένες" };

        public VivaPageAdapter(AndroidX.Fragment.App.FragmentManager fm) : base(fm)
        {
        frags = new VivaFragment[]{new VivaFragment(),new VivaFragment()};
        }

        public override int Count
        {
            get { return pages.Length; }
        }
        public override AndroidX.Fragment.App.Fragment GetItem(int position)
        {
        return frags[position];
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(pages[position]);
        }
    }

    class VivaFragment : Fragment
    {
        RecyclerView recycler;
        protected RecyclerView.LayoutManager lm;
        public VivaAdapter da;

        public SwipeRefreshLayout refresher;
        public int Group;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var layout = inflater.Inflate(Resource.Layout.FragmentVivaPage, container, false);

            try
            {
                recycler = layout.FindViewById<RecyclerView>(Resource.Id.receiptApp);
                // Starts with an empty list; rows arrive in OnResume.
                da = new VivaAdapter(new List<Data.Tables.Viva>());
                recycler.SetAdapter(da);
                var itemDecorator = new AlsaTix.Library.Adapters.Utils.DividerItemDecoration(AndroidX.Core.Content.Resources.ResourcesCompat.GetDrawable(Resources, Resource.Drawable.new_line_divider, null));
                recycler.AddItemDecoration(itemDecorator);

                lm = new LinearLayoutManager(Activity);
                recycler.SetLayoutManager(lm);


                refresher = layout.FindViewById<SwipeRefreshLayout>(Resource.Id.receiptsAppRefresher);
                refresher.Refreshing = false;
                refresher.SetColorSchemeResources(Resource.Color.loader_color, Resource.Color.loader_color1, Resource.Color.loader_color2, Resource.Color.loader_color3);
                refresher.Refresh += HandleRefresh;

            }
            catch (Exception)
            {
                throw;
            }


            return layout;
        }

        public override void OnResume()
        {
            base.OnResume();
            try
            {
                // Attaches the adapter again if it has been removed; otherwise the old rows are
                // cleared before the new set is loaded.
                if (recycler.GetAdapter() == null)
                {
                    recycler.SetAdapter(da);
                }
                else
                {
                    da.ClearData();

                }

                refresher.Refreshing = true;

                // Rows without a tid are left out, and newer Created values come first.
                da.SetData(Helper.dbHelper.db.Table<Data.Tables.Viva>().Where(x => !string.IsNullOrEmpty(x.tid)).OrderByDescending(o => o.Created).ToList());
            }
            catch (Exception e1)
            {
                // A failed load shows the exception's message, and the finally block stops the
                // spinner in every case.
                Helper.ErrorMessage("", e1.Message);
            }
            finally
            {
                refresher.Refreshing = false;
            }





        }

        public override void OnStop()
        {
            base.OnStop();
        }

        private void HandleRefresh(object sender, EventArgs e)
        {

            da.ClearData();

            // A pull-to-refresh reloads the rows OnResume shows: those with a tid, newest first.
            da.SetData(Helper.dbHelper.db.Table<Data.Tables.Viva>().Where(x => !string.IsNullOrEmpty(x.tid)).OrderByDescending(o => o.Created).ToList());
            refresher.Refreshing = false;
        }
    }
}
