using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AlsaTix.Data.Tables;
using AlsaTix.Library;
using AlsaTix.Library.Adapters.Receipts;
using Xamarin.Essentials;
using Fragment = AndroidX.Fragment.App.Fragment;
using Row = AlsaTix.Library.Adapters.Receipts.SumsPerCategory;

namespace AlsaTix.Fragments.Receipt
{
    /// <summary>
    /// Shows the enabled categories of the type chosen in SumsPerType (Receipt.CurrentGroup), each
    /// with the pieces the order holds in it; a tap opens the category's items. It must be hosted
    /// by Activities.Receipt.
    /// </summary>
    public class SumsPerCategory : Fragment
    {
        RecyclerView grid;
        public SumsPerCategoryAdapter adapter;

        Activities.Receipt Parent => (Activities.Receipt)Activity;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.DreccelerList, container, false);
            Activity.FindViewById<TextView>(Resource.Id.toolbarTitle).Text = Parent.CurrentGroup.Name;

            grid = view.FindViewById<RecyclerView>(Resource.Id.recycler);
            grid.SetLayoutManager(new GridLayoutManager(Activity, Helper.DeviceInfo.SpanCount));
            grid.AddItemDecoration(new GridSpacingItemDecoration(Helper.DeviceInfo.SpanCount, 15, true));

            adapter = new SumsPerCategoryAdapter(Rows());
            adapter.ItemClick += Adapter_ItemClick;
            adapter.ButtonClick += Adapter_ButtonClick;
            grid.SetAdapter(adapter);
            return view;
        }

        /// <summary>
        /// One row per category of the type, in Sort order, with the number of the order's items
        /// in that category.
        /// </summary>
        List<Row> Rows()
        {
            var order = Parent.OrderID;
            short type = Parent.CurrentGroup.ID;
            return Helper.dbHelper.db.Table<Categorie>().Where(c => c.Type == type && c.ENABLED == true).OrderBy(c => c.Sort).ToList()
                .Select(c => new Row
                {
                    SORT = c.Sort,
                    CODE = c.OID,
                    DESC = c.DESCRIPTION,
                    PIECES = Helper.dbHelper.db.Table<Incoming>().Where(i => i.Appointment == order && i.Category == c.OID).Count()
                }).ToList();
        }

        public void Refresh()
        {
            adapter.SetData(Rows());
        }

        /// <summary>
        /// A code the scanner read: a new item, with it, of the selected row's category (the row
        /// whose scan button was tapped).
        /// </summary>
        public void Scanned(long code)
        {
            Parent.AddScanned(adapter.Data[adapter.selectedItemPosition].CODE, code);
        }

        // Με το πάτημα μίας κατηγορίας ανοίγουμε τα είδη της
        void Adapter_ItemClick(object sender, SumsPerCategoryAdapterClickEventArgs e)
        {
            var items = new ItemsPerCategory(adapter.Category(e.Position));
            Parent.SupportFragmentManager.BeginTransaction().SetCustomAnimations(Resource.Animation.WayIn, Resource.Animation.WayOut, Resource.Animation.WayIn, Resource.Animation.WayOut)
                .Replace(Resource.Id.content_frame, items, "ItemsPerCategory").Commit();
            Parent.mCurrentFragment = items;
        }

        // Το κουμπί σάρωσης της γραμμής ξεκινά τον σαρωτή, όπως και το κουμπί της οθόνης ειδών·
        // το κουμπί προσθήκης προσθέτει ένα είδος της κατηγορίας, όπως το κουμπί ενός μεγέθους
        void Adapter_ButtonClick(object sender, SumsPerCategoryButtonClickEventArgs e)
        {
            if (e.id == Resource.Id.scanItem)
            {
                adapter.selectedItemPosition = e.Position;
                Vibration.Vibrate();
                Parent.SunmiScanner.scan();
            }
            else if (e.id == Resource.Id.addItem)
            {
                Helper.dbHelper.db.Insert(new Incoming { Appointment = Parent.OrderID, Carpet = Settings.AutoCodes ? Parent.FreeNums[0] : 0, Category = adapter.Data[e.Position].CODE, Service = Guid.Empty, Size = Guid.Empty, Color = Guid.Empty, Keeping = -1 });
                Refresh();
            }
        }
    }
}
