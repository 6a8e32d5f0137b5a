/*
 * Shows one lookup table from the local database in a pull-to-refresh list, and refreshes that
 * table from the remote Helper.Deliveries service. The Table fragment keeps the table name and
 * follows a fixed cycle: OnStart subscribes the matching completion event, OnResume fills the
 * adapter from the local table, and a pull-to-refresh clears the list and starts the matching
 * download. The completion handler then inserts or updates each downloaded row by OID, rereads the
 * whole table and passes it to the adapter, and OnStop removes the subscription. TableAdapter
 * holds the rows on screen and binds them through TableAdapterViewHolder. It also implements the
 * move and dismiss members that the touch callback built in OnCreateView is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
 
using Android.Content;
using Android.OS;

using Android.Widget;
using Google.Android.Material.Snackbar;

using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.DrawerLayout.Widget;

using static Android.Views.ViewGroup;
using static Android.Widget.PopupMenu;

using Android.Views;
using AndroidX.Fragment.App;
using AlsaTix.Activities;
using AlsaTix.Data.Templates;
using AlsaTix.Library.Touch;
using AlsaTix.Library;
using AndroidX.Lifecycle;
using AlsaTix.Data.Tables;

using Google.Android.Material.Dialog;
using Square.OkHttp3;
using Newtonsoft.Json;
using System.Net.Http;

namespace AlsaTix.Fragments
{
    /// <summary>
    /// One class serves every lookup table, and TableName picks the branch taken in AttachHandler,
    /// DettachHandler, GetWebData and LocalData. To add a table, add the same case label to all
    /// four switches and a completion handler for it. If the label is missing from one switch, that
    /// step does nothing for the table. For example, a name present only in LocalData shows stored
    /// rows, but a refresh never downloads.
    /// </summary>
    public class Table : Fragment, IOnStartDragListener
    {
        /// <summary>
        /// The pull-to-refresh spinner. It is turned off at the end of every completion handler and
        /// in the finally block of OnResume, so each path that reloads the list also stops it.
        /// </summary>
        private SwipeRefreshLayout refresher;
        private RecyclerView rv;
        RecyclerView.LayoutManager lm;
        private string TableName;

        /// <summary>
        /// Backing field for Adapter. It stays null until the property is first read, and then that
        /// one instance is kept for the fragment's lifetime.
        /// </summary>
        private TableAdapter _da;
        /// <summary>
        /// Attached to the RecyclerView in OnCreateView. OnStartDrag uses it, so drags can only
        /// start after the view has been created.
        /// </summary>
        private ItemTouchHelper _mItemTouchHelper;

        private string TAG = "AlsaTix";

        /// <summary>
        /// Lazily builds the adapter with the hosting Activity as context, an empty list and this
        /// fragment as the drag-start listener. The first read happens in OnCreateView, when the
        /// fragment is attached, so Activity is available at that point. Later reads return the
        /// same instance, which lets the completion handlers and OnResume replace its data without
        /// reattaching it.
        /// </summary>
        public TableAdapter Adapter
        {
            get
            {
                if (Equals(_da, null))
                {
                    _da = new TableAdapter(this.Activity, new List<Auxiliary>(), this);
                }
                return _da;
            }
        }

        /// <summary>
        /// TableName must match one of the case labels used in AttachHandler, DettachHandler,
        /// GetWebData and LocalData. Any other name gives an empty list, and refreshing then
        /// downloads nothing. The name is kept in Arguments too, where OnCreate reads it when the
        /// system recreates the fragment through the parameterless constructor.
        /// </summary>
        public Table(string name) : base()
        {
            TableName = name;
            Arguments = new Bundle();
            Arguments.PutString(nameof(TableName), name);
        }

        /// <summary>
        /// Used when the system recreates the fragment. TableName stays unset here and is restored
        /// from Arguments in OnCreate.
        /// </summary>
        public Table() : base()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Reads the name back from Arguments so that a recreated fragment, built through the
            // parameterless constructor, gets the same table as the original. When the named
            // constructor was used, this rewrites the same value.
            TableName = Arguments.GetString(nameof(TableName));
            // Without this flag the framework does not call OnCreateOptionsMenu, and the refresh
            // icon never appears in the toolbar.
            HasOptionsMenu = true;
            ((Root)Activity).mToolbar.Visibility = ViewStates.Visible;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Passing false for attachToRoot leaves adding the view to the container to the
            // fragment manager, which adds the returned view itself.
            var view = inflater.Inflate(Resource.Layout.recyclerview, container, false);

            rv = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            lm = new LinearLayoutManager(this.Activity);
            rv.SetLayoutManager(lm);

            refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.main_refresher);
            // The spinner starts off. A user pull raises Refresh, which runs HandleRefresh to
            // clear the list and start the download.
            refresher.Refreshing = false;
            refresher.Refresh += HandleRefresh;

            // The callback is given the adapter, which implements the move and dismiss members of
            // ITemTouchHelperAdapter. Gestures recognised by the ItemTouchHelper therefore change
            // the adapter's list.
            ItemTouchHelper.Callback callback = new ItemTouchHelperCallback(Adapter);
            _mItemTouchHelper = new ItemTouchHelper(callback);
            _mItemTouchHelper.AttachToRecyclerView(rv);

            return view;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Subscribing in OnStart pairs with the removal in OnStop. Each start adds the handler
            // once and each stop removes it once. Two additions without a removal would make the
            // C# event call the handler twice per download, writing every row twice.
            AttachHandler();
        }



        public override void OnResume()
        {
            base.OnResume();

            ((Root)this.Activity).mDrawerLayout.SetDrawerLockMode(DrawerLayout.LockModeUnlocked);

            // The adapter is set again on every resume, and the stored rows are loaded before any
            // download. The list therefore shows the last saved data as soon as the fragment
            // becomes visible.
            rv.SetAdapter(Adapter);
            try
            {
                // LocalData is already sorted by Sort. The Select and Cast copy it into a new
                // list, so the adapter does not share a list with any other caller.
                List<Auxiliary> l = LocalData.Select(o => o).Cast<Auxiliary>().ToList();

                // An empty result is swapped for a fresh empty list. Either way the adapter
                // receives a list it owns, and ClearData can later empty it in place.
                if (l.Count == 0)
                {
                    l = new List<Auxiliary>();
                }
                Adapter.SetData(l);
            }
            catch (Exception x)
            {
                // A database failure is shown through Helper.ErrorMessage with an empty title,
                // posted to the UI thread, and the adapter keeps its previous rows.
                Activity.RunOnUiThread(() =>
                {
                    Helper.ErrorMessage("", x.Message);
                }
                );
            }
            finally
            {
                // Runs whether or not loading succeeded, so a spinner left on by an earlier
                // refresh is always stopped when the fragment resumes.
                refresher.Refreshing = false;
            }
        }

        /// <summary>
        /// Connects this fragment to exactly one completion event, chosen by TableName. Some
        /// handler and event names differ from the table label, for example "Rolls" uses
        /// GetRollsCompleted and "Professions" uses ProffesionsCompleted. A name that matches no
        /// case subscribes nothing.
        /// </summary>
        public void AttachHandler()
        {
            switch (TableName)
            {

                case "Companies":
                    Helper.Deliveries.CompaniesCompleted += Deliveries_CompaniesCompleted;
                    break;

                case "Branches":
                    Helper.Deliveries.BranchesCompleted += Deliveries_BranchesCompleted;
                    break;

                case "Warehouses":
                    Helper.Deliveries.WarehousesCompleted += Deliveries_WarehousesCompleted;
                    break;

                case "Advertisements":
                    Helper.Deliveries.AdvertisementCompleted += Deliveries_AdvertisementsCompleted;
                    break;

                case "Categories":
                    Helper.Deliveries.CategoriesCompleted += Deliveries_CategoriesCompleted;
                    break;

                case "Qualities":
                    Helper.Deliveries.QualitiesCompleted += Deliveries_QualitiesCompleted;
                    break;

                case "Colors":
                    Helper.Deliveries.ColorsCompleted += Deliveries_ColorsCompleted;
                    break;

                case "Sizes":
                    Helper.Deliveries.SizesCompleted += Deliveries_SizesCompleted;
                    break;

                case "Services":
                    Helper.Deliveries.ServicesCompleted += Deliveries_ServicesCompleted;
                    break;

                case "CarpetRemarks":
                    Helper.Deliveries.CarpetRemarksCompleted += Deliveries_CarpetRermarksCompleted;
                    break;

                case "Collaborators":
                    Helper.Deliveries.CollaboratorsCompleted += Deliveries_CollaboratorsCompleted;
                    break;

                case "Regions":
                    Helper.Deliveries.RegionCompleted += Deliveries_RegionCompleted;
                    break;

                case "TaxOffices":
                    Helper.Deliveries.TaxOfficesCompleted += Deliveries_TaxOfficesCompleted;
                    break;

                case "Professions":
                    Helper.Deliveries.ProffesionsCompleted += Deliveries_ProffesionsCompleted;
                    break;

                case "Floors":
                    Helper.Deliveries.FloorCompleted += Deliveries_FloorCompleted;
                    break;

                case "Pricelists":
                    Helper.Deliveries.PricelistCompleted += Deliveries_PricelistCompleted;
                    break;

                case "Prices":
                    Helper.Deliveries.PriceCompleted += Deliveries_PriceCompleted;
                    break;

                case "PaymentMethods":
                    Helper.Deliveries.PaymentMethodCompleted += Deliveries_PaymentMethodCompleted;
                    break;

                case "Trucks":
                    Helper.Deliveries.TrucksCompleted += Deliveries_TruckCompleted;
                    break;

                case "Rolls":
                    Helper.Deliveries.GetRollsCompleted += Deliveries_RollCompleted;
                    break;

                case "DocumentTypes":
                    Helper.Deliveries.DocumentTypesCompleted += Deliveries_TypesCompleted;
                    break;

                case "Series":
                    Helper.Deliveries.DocumentSeriesCompleted += Deliveries_SeriesCompleted;
                    break;
            }
        }

        /// <summary>
        /// Mirrors AttachHandler case by case and removes the same handler method from the same
        /// event. Removing a handler that was never added is a no-op for a C# event, so calling
        /// this without a prior AttachHandler does no harm.
        /// </summary>
        public void DettachHandler()
        {
            switch (TableName)
            {

                case "Companies":
                    Helper.Deliveries.CompaniesCompleted -= Deliveries_CompaniesCompleted;
                    break;

                case "Branches":
                    Helper.Deliveries.BranchesCompleted -= Deliveries_BranchesCompleted;
                    break;

                case "Warehouses":
                    Helper.Deliveries.WarehousesCompleted -= Deliveries_WarehousesCompleted;
                    break;

                case "Advertisements":
                    Helper.Deliveries.AdvertisementCompleted -= Deliveries_AdvertisementsCompleted;
                    break;

                case "Categories":
                    Helper.Deliveries.CategoriesCompleted -= Deliveries_CategoriesCompleted;
                    break;

                case "Qualities":
                    Helper.Deliveries.QualitiesCompleted -= Deliveries_QualitiesCompleted;
                    break;

                case "Colors":
                    Helper.Deliveries.ColorsCompleted -= Deliveries_ColorsCompleted;
                    break;

                case "Sizes":
                    Helper.Deliveries.SizesCompleted -= Deliveries_SizesCompleted;
                    break;

                case "Services":
                    Helper.Deliveries.ServicesCompleted -= Deliveries_ServicesCompleted;
                    break;

                case "CarpetRemarks":
                    Helper.Deliveries.CarpetRemarksCompleted -= Deliveries_CarpetRermarksCompleted;
                    break;

                case "Collaborators":
                    Helper.Deliveries.CollaboratorsCompleted -= Deliveries_CollaboratorsCompleted;
                    break;

                case "Regions":
                    Helper.Deliveries.RegionCompleted -= Deliveries_RegionCompleted;
                    break;

                case "TaxOffices":
                    Helper.Deliveries.TaxOfficesCompleted -= Deliveries_TaxOfficesCompleted;
                    break;

                case "Professions":
                    Helper.Deliveries.ProffesionsCompleted -= Deliveries_ProffesionsCompleted;
                    break;

                case "Floors":
                    Helper.Deliveries.FloorCompleted -= Deliveries_FloorCompleted;
                    break;

                case "Pricelists":
                    Helper.Deliveries.PricelistCompleted -= Deliveries_PricelistCompleted;
                    break;

                case "Prices":
                    Helper.Deliveries.PriceCompleted -= Deliveries_PriceCompleted;
                    break;

                case "PaymentMethods":
                    Helper.Deliveries.PaymentMethodCompleted -= Deliveries_PaymentMethodCompleted;
                    break;

                case "Trucks":
                    Helper.Deliveries.TrucksCompleted -= Deliveries_TruckCompleted;
                    break;

                case "Rolls":
                    Helper.Deliveries.GetRollsCompleted -= Deliveries_RollCompleted;
                    break;

                case "DocumentTypes":
                    Helper.Deliveries.DocumentTypesCompleted -= Deliveries_TypesCompleted;
                    break;

                case "Series":
                    Helper.Deliveries.DocumentSeriesCompleted -= Deliveries_SeriesCompleted;
                    break;
            }
        }

        /// <summary>
        /// Starts the download for the current table and does not itself return any rows. The rows
        /// reach the fragment only through the Completed event subscribed in AttachHandler, so if
        /// no subscription exists, nothing is written to the database or shown. Each call passes
        /// Helper.DID, and an unmatched name starts nothing.
        /// </summary>
        public void GetWebData()
        {
            switch (TableName)
            {
                case "Companies":
                    Helper.Deliveries.CompaniesAsync(Helper.DID, null);
                    break;

                case "Branches":
                    Helper.Deliveries.BranchesAsync(Helper.DID, null);
                    break;

                case "Warehouses":
                    Helper.Deliveries.WarehousesAsync(Helper.DID, null);
                    break;

                case "Advertisements":
                    Helper.Deliveries.AdvertisementAsync(Helper.DID, null);
                    break;

                case "Categories":
                    Helper.Deliveries.CategoriesAsync(Helper.DID, null);
                    break;

                case "Qualities":
                    Helper.Deliveries.QualitiesAsync(Helper.DID, null);
                    break;

                case "Colors":
                    Helper.Deliveries.ColorsAsync(Helper.DID, null);
                    break;

                case "Sizes":
                    Helper.Deliveries.SizesAsync(Helper.DID, null);
                    break;

                case "Services":
                    Helper.Deliveries.ServicesAsync(Helper.DID, null);
                    break;

                case "CarpetRemarks":
                    Helper.Deliveries.CarpetRemarksAsync(Helper.DID, null);
                    break;

                case "Collaborators":
                    Helper.Deliveries.CollaboratorsAsync(Helper.DID, null);
                    break;

                case "Regions":
                    Helper.Deliveries.RegionAsync(Helper.DID, null);
                    break;

                case "TaxOffices":
                    Helper.Deliveries.TaxOfficesAsync(Helper.DID, null);
                    break;

                case "Professions":
                    Helper.Deliveries.ProffesionsAsync(Helper.DID, null);
                    break;

                case "Floors":
                    Helper.Deliveries.FloorAsync(Helper.DID, null);
                    break;

                case "Pricelists":
                    Helper.Deliveries.PricelistAsync(Helper.DID, null);
                    break;

                case "Prices":
                    Helper.Deliveries.PriceAsync(Helper.DID, null);
                    break;

                case "PaymentMethods":
                    Helper.Deliveries.PaymentMethodAsync(Helper.DID, null);
                    break;

                case "Trucks":
                    Helper.Deliveries.TrucksAsync(Helper.DID, null);
                    break;

                case "Rolls":
                    // Rolls and DocumentTypes are requested with Settings.Truck as an extra first
                    // argument. Their results therefore depend on the configured truck, as well as
                    // on Helper.DID.
                    Helper.Deliveries.GetRollsAsync(Settings.Truck, Helper.DID, null);
                    break;

                case "DocumentTypes":
                    Helper.Deliveries.DocumentTypesAsync(Settings.Truck, Helper.DID, null);
                    break;

                case "Series":
                    Helper.Deliveries.DocumentSeriesAsync(Helper.DID, null);
                    break;
            }
        }

        /// <summary>
        /// Reads the complete local table for the current name and returns it as Auxiliary rows,
        /// sorted ascending by Sort. Every read queries the database again; nothing is cached
        /// between calls.
        /// </summary>
        public List<Auxiliary> LocalData
        {
            get
            {
                // Default for names that match no case. The property then returns an empty list
                // rather than null.
                List<Auxiliary> l = new List<Auxiliary>();
                switch (TableName)
                {
                    case "Companies":
                        l = Helper.dbHelper.db.Table<Company>().Cast<Auxiliary>().ToList();
                        break;

                    case "Branches":
                        l = Helper.dbHelper.db.Table<Branch>().Cast<Auxiliary>().ToList();
                        break;

                    case "Warehouses":
                        l = Helper.dbHelper.db.Table<Warehouse>().Cast<Auxiliary>().ToList();
                        break;

                    case "Advertisements":
                        l = Helper.dbHelper.db.Table<Advertisement>().Cast<Auxiliary>().ToList();
                        break;

                    case "Categories":
                        l = Helper.dbHelper.db.Table<Categorie>().Cast<Auxiliary>().ToList();
                        break;

                    case "Qualities":
                        l = Helper.dbHelper.db.Table<Quality>().Cast<Auxiliary>().ToList();
                        break;

                    case "Colors":
                        l = Helper.dbHelper.db.Table<Color>().Cast<Auxiliary>().ToList();
                        break;

                    case "Sizes":
                        l = Helper.dbHelper.db.Table<Size>().Cast<Auxiliary>().ToList();
                        break;

                    case "Services":
                        l = Helper.dbHelper.db.Table<Service>().Cast<Auxiliary>().ToList();
                        break;

                    case "CarpetRemarks":
                        l = Helper.dbHelper.db.Table<CarpetRemark>().Cast<Auxiliary>().ToList();
                        break;

                    case "Collaborators":
                        l = Helper.dbHelper.db.Table<Collaborator>().Cast<Auxiliary>().ToList();
                        break;

                    case "Regions":
                        l = Helper.dbHelper.db.Table<Region>().Cast<Auxiliary>().ToList();
                        break;

                    case "TaxOffices":
                        l = Helper.dbHelper.db.Table<TaxOffice>().Cast<Auxiliary>().ToList();
                        break;

                    case "Professions":
                        l = Helper.dbHelper.db.Table<Profession>().Cast<Auxiliary>().ToList();
                        break;

                    case "Floors":
                        l = Helper.dbHelper.db.Table<Floor>().Cast<Auxiliary>().ToList();
                        break;

                    case "Pricelists":
                        l = Helper.dbHelper.db.Table<Pricelist>().Cast<Auxiliary>().ToList();
                        break;

                    case "Prices":
                        l = Helper.dbHelper.db.Table<Price>().Cast<Auxiliary>().ToList();
                        break;

                    case "PaymentMethods":
                        l = Helper.dbHelper.db.Table<PaymentMethod>().Cast<Auxiliary>().ToList();
                        break;

                    case "Trucks":
                        l = Helper.dbHelper.db.Table<Truck>().Cast<Auxiliary>().ToList();
                        break;

                    case "Rolls":
                        l = Helper.dbHelper.db.Table<Roll>().Cast<Auxiliary>().ToList();
                        break;

                    case "DocumentTypes":
                        l = Helper.dbHelper.db.Table<DocumentType>().Cast<Auxiliary>().ToList();
                        break;

                    case "Series":
                        l = Helper.dbHelper.db.Table<Serie>().Cast<Auxiliary>().ToList();
                        break;
                }

                // OrderBy is a stable sort, so rows with equal Sort keep the order the table
                // returned them in. For example, Sort values 3, 1, 1 come out as 1, 1, 3, with the
                // two 1s in their original relative order.
                return l.OrderBy(p => p.Sort).ToList();
            }
        }

        /// <summary>
        /// Removes the subscription before the base stop runs. A download that completes while the
        /// fragment is stopped then no longer reaches this fragment's handler.
        /// </summary>
        public override void OnStop()
        {
            DettachHandler();
            base.OnStop();

        }

        // Our refesh handler to get new items for the refresher
        private void HandleRefresh(object sender, EventArgs e)
        {
            try
            {
                // The list is emptied before the download starts, so old rows disappear while the
                // spinner runs. If the service later reports no error but a null result, the list
                // stays empty until the next OnResume reloads it from the database.
                if (!Equals(Adapter, null))
                {
                    Adapter.ClearData();
                }
                // Only starts the request. The spinner stays on until the matching completion
                // handler turns it off.
                GetWebData();
            }
            catch (Exception x)
            {
                // A failure while starting the request is shown through Helper.ErrorMessage with
                // an empty title.
                Helper.ErrorMessage("", x.Message);
            }
        }

        /// <summary>
        /// Stores the downloaded companies and then shows the full stored table. Each server row is
        /// looked up by OID, inserted if absent and updated if present. Afterwards the whole
        /// Company table is reread, so rows stored earlier but missing from this download are still
        /// shown. On error the database is untouched and a Snackbar shows the message.
        /// </summary>
        private void Deliveries_CompaniesCompleted(object sender, Deliveries.CompaniesCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {
                    foreach (Deliveries.Company i in e.Result)
                    {
                        // Each row is wrapped on its own. A row that fails to load or save is
                        // skipped silently, and the remaining rows are still processed and the
                        // list still reloads.
                        try
                        {
                            // The found row is used only to choose between Insert and Update. Both
                            // branches write a new object built from the server record.
                            Company a = Helper.dbHelper.db.Find<Company>((i.OID));
                            // Update local copy
                            if (Equals(a, null))
                            {
                                a = new Company(i);
                                Helper.dbHelper.db.Insert(a);
                            }
                            else
                            {
                                a = new Company(i);
                                Helper.dbHelper.db.Update(a);
                            };
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<Company>().Select(dbr => dbr).ToList<Company>();
                    // Sorting by Sort here matches the order LocalData gives, so the list looks
                    // the same after a refresh as after a resume.
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList().OrderBy(p => p.Sort).ToList());
                }
            }
            else
            {
                // Report errors
                Activity.RunOnUiThread(() =>
                {
                    // The message is anchored to the RecyclerView with a long duration and posted
                    // to the UI thread.
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            // Reached after success, after a null result and after a reported error, so each of
            // these outcomes stops the spinner.
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Same flow as the company handler, applied to the Branch table. It uses the same per-row
        /// catch, so one failing row does not stop the others, and it reloads the list sorted by
        /// Sort.
        /// </summary>
        private void Deliveries_BranchesCompleted(object sender, Deliveries.BranchesCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {
                    foreach (Deliveries.Branch i in e.Result)
                    {
                        try
                        {
                            Branch a = Helper.dbHelper.db.Find<Branch>((i.OID));
                            // Update local copy
                            if (Equals(a, null))
                            {
                                a = new Branch(i);
                                Helper.dbHelper.db.Insert(a);
                            }
                            else
                            {
                                a = new Branch(i);
                                Helper.dbHelper.db.Update(a);
                            };
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<Branch>().Select(dbr => dbr).ToList<Branch>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList().OrderBy(p => p.Sort).ToList());
                }
            }
            else
            {
                // Report errors
                Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Same upsert-then-reload flow for the Warehouse table, but without a per-row catch.
        /// </summary>
        private void Deliveries_WarehousesCompleted(object sender, Deliveries.WarehousesCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {
                    foreach (Deliveries.Warehouse i in e.Result)
                    {
                        // An exception on any row leaves the handler at once. Rows before it stay
                        // saved, and the list reload and the spinner reset below are not reached.
                        Warehouse a = Helper.dbHelper.db.Find<Warehouse>((i.OID));
                        // Update local copy
                        if (Equals(a, null))
                        {
                            a = new Warehouse(i);
                            Helper.dbHelper.db.Insert(a);
                        }
                        else
                        {
                            a = new Warehouse(i);
                            Helper.dbHelper.db.Update(a);
                        };
                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<Warehouse>().Select(dbr => dbr).ToList<Warehouse>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList().OrderBy(p => p.Sort).ToList());
                }
            }
            else
            {
                // Report errors
                Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Upserts advertisements by OID and reloads them sorted by Sort. This handler is attached
        /// to the event named AdvertisementCompleted for the "Advertisements" label.
        /// </summary>
        private void Deliveries_AdvertisementsCompleted(object sender, Deliveries.AdvertisementCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {
                    foreach (Deliveries.Advertisement i in e.Result)
                    {
                        Advertisement a = Helper.dbHelper.db.Find<Advertisement>((i.OID));
                        // Update local copy
                        if (Equals(a, null))
                        {
                            a = new Advertisement(i);
                            Helper.dbHelper.db.Insert(a);
                        }
                        else
                        {
                            a = new Advertisement(i);
                            Helper.dbHelper.db.Update(a);
                        };
                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<Advertisement>().Select(dbr => dbr).ToList<Advertisement>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList().OrderBy(p => p.Sort).ToList());
                }
            }
            else
            {
                // Report errors
                Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Upserts categories by OID and reloads the Categorie table sorted by Sort. Like the
        /// warehouse handler, it has no per-row catch.
        /// </summary>
        private void Deliveries_CategoriesCompleted(object sender, Deliveries.CategoriesCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {
                    foreach (Deliveries.Categorie i in e.Result)
                    {
                        Categorie a = Helper.dbHelper.db.Find<Categorie>((i.OID));
                        // Update local copy
                        if (Equals(a, null))
                        {
                            a = new Categorie(i);
                            Helper.dbHelper.db.Insert(a);
                        }
                        else
                        {
                            a = new Categorie(i);
                            Helper.dbHelper.db.Update(a);
                        };
                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<Categorie>().Select(dbr => dbr).ToList<Categorie>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList().OrderBy(p => p.Sort).ToList());
                }
            }
            else
            {
                // Report errors
                Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Upserts floors by OID and reloads the Floor table. From this handler on, the reload is
        /// passed to the adapter without sorting by Sort.
        /// </summary>
        private void Deliveries_FloorCompleted(object sender, Deliveries.FloorCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {

                    foreach (Deliveries.Floor i in e.Result)
                    {
                        Floor a = Helper.dbHelper.db.Find<Floor>((i.OID));
                        // Update local copy
                        if (Equals(a, null))
                        {
                            a = new Floor(i);
                            Helper.dbHelper.db.Insert(a);
                        }
                        else
                        {
                            a = new Floor(i);
                            Helper.dbHelper.db.Update(a);
                        };
                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<Floor>().Select(dbr => dbr).ToList<Floor>();
                    // No OrderBy here, so the rows appear in the order Table<Floor>() returns
                    // them. After the next OnResume, LocalData shows them sorted by Sort, so the
                    // order can change between a refresh and a resume.
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList());
                }
            }
            else
            {
                // Report errors
                Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Upserts professions by OID into the Profession table and reloads them unsorted. This
        /// handler is attached to the ProffesionsCompleted event for the "Professions" label.
        /// </summary>
        private void Deliveries_ProffesionsCompleted(object sender, Deliveries.ProffesionsCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {

                    foreach (Deliveries.Profession i in e.Result)
                    {
                        Profession a = Helper.dbHelper.db.Find<Profession>((i.OID));
                        // Update local copy
                        if (Equals(a, null))
                        {
                            a = new Profession(i);
                            Helper.dbHelper.db.Insert(a);
                        }
                        else
                        {
                            a = new Profession(i);
                            Helper.dbHelper.db.Update(a);
                        };
                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<Profession>().Select(dbr => dbr).ToList<Profession>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList());
                }
            }
            else
            {
                // Report errors
                Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Upserts tax offices by OID and reloads the TaxOffice table unsorted. A row that throws
        /// ends the loop early, as in the warehouse handler.
        /// </summary>
        private void Deliveries_TaxOfficesCompleted(object sender, Deliveries.TaxOfficesCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {
                    foreach (Deliveries.TaxOffice i in e.Result)
                    {
                        TaxOffice a = Helper.dbHelper.db.Find<TaxOffice>((i.OID));
                        // Update local copy
                        if (Equals(a, null))
                        {
                            a = new TaxOffice(i);
                            Helper.dbHelper.db.Insert(a);
                        }
                        else
                        {
                            a = new TaxOffice(i);
                            Helper.dbHelper.db.Update(a);
                        };
                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<TaxOffice>().Select(dbr => dbr).ToList<TaxOffice>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList());
                }
            }
            else
            {
                // Report errors
                Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Upserts regions by OID and reloads the Region table unsorted. This handler is attached
        /// to RegionCompleted for the "Regions" label.
        /// </summary>
        private void Deliveries_RegionCompleted(object sender, Deliveries.RegionCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {
                    foreach (Deliveries.Region i in e.Result)
                    {
                        Region a = Helper.dbHelper.db.Find<Region>((i.OID));
                        // Update local copy
                        if (Equals(a, null))
                        {
                            a = new Region(i);
                            Helper.dbHelper.db.Insert(a);
                        }
                        else
                        {
                            a = new Region(i);
                            Helper.dbHelper.db.Update(a);
                        };
                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<Region>().Select(dbr => dbr).ToList<Region>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList());
                }
            }
            else
            {
                // Report errors
                Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Upserts collaborators by OID and reloads the Collaborator table unsorted. On error only
        /// a Snackbar is shown, and the list emptied by HandleRefresh stays empty.
        /// </summary>
        private void Deliveries_CollaboratorsCompleted(object sender, Deliveries.CollaboratorsCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {
                    foreach (Deliveries.Collaborator i in e.Result)
                    {
                        Collaborator a = Helper.dbHelper.db.Find<Collaborator>(i.OID);
                        // Update local copy
                        if (Equals(a, null))
                        {
                            a = new Collaborator(i);
                            Helper.dbHelper.db.Insert(a);
                        }
                        else
                        {
                            a = new Collaborator(i);
                            Helper.dbHelper.db.Update(a);
                        };
                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<Collaborator>().Select(dbr => dbr).ToList<Collaborator>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList());
                }
            }
            else
            {
                // Report errors
                Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Upserts services by OID and reloads the Service table unsorted. It follows the same
        /// insert-or-update choice based on Find.
        /// </summary>
        private void Deliveries_ServicesCompleted(object sender, Deliveries.ServicesCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {


                    foreach (Deliveries.Service i in e.Result)
                    {
                        Service a = Helper.dbHelper.db.Find<Service>((i.OID));
                        // Update local copy
                        if (Equals(a, null))
                        {
                            a = new Service(i);
                            Helper.dbHelper.db.Insert(a);
                        }
                        else
                        {
                            a = new Service(i);
                            Helper.dbHelper.db.Update(a);
                        };
                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<Service>().Select(dbr => dbr).ToList<Service>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList());
                }
            }
            else
            {
                // Report errors
                Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Upserts carpet remarks by OID and reloads the CarpetRemark table unsorted. It is
        /// attached to CarpetRemarksCompleted for the "CarpetRemarks" label.
        /// </summary>
        private void Deliveries_CarpetRermarksCompleted(object sender, Deliveries.CarpetRemarksCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {
                    foreach (Deliveries.CarpetRemark i in e.Result)
                    {
                        CarpetRemark a = Helper.dbHelper.db.Find<CarpetRemark>((i.OID));
                        // Update local copy
                        if (Equals(a, null))
                        {
                            a = new CarpetRemark(i);
                            Helper.dbHelper.db.Insert(a);
                        }
                        else
                        {
                            a = new CarpetRemark(i);
                            Helper.dbHelper.db.Update(a);
                        };
                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<CarpetRemark>().Select(dbr => dbr).ToList<CarpetRemark>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList());
                }
            }
            else
            {
                // Report errors
                Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Upserts sizes by OID and reloads the Size table unsorted. It has no per-row catch, so a
        /// failing row stops the reload.
        /// </summary>
        private void Deliveries_SizesCompleted(object sender, Deliveries.SizesCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {

                    foreach (Deliveries.Size i in e.Result)
                    {
                        Size a = Helper.dbHelper.db.Find<Size>((i.OID));
                        // Update local copy
                        if (Equals(a, null))
                        {
                            a = new Size(i);
                            Helper.dbHelper.db.Insert(a);
                        }
                        else
                        {
                            a = new Size(i);
                            Helper.dbHelper.db.Update(a);
                        };
                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<Size>().Select(dbr => dbr).ToList<Size>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList());
                }
            }
            else
            {
                // Report errors
                Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Upserts colours by OID and reloads them unsorted. The table type is written as
        /// Data.Tables.Color throughout to name the local table class explicitly, next to the
        /// service's Deliveries.Color.
        /// </summary>
        private void Deliveries_ColorsCompleted(object sender, Deliveries.ColorsCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {

                    foreach (Deliveries.Color i in e.Result)
                    {
                        Data.Tables.Color a = Helper.dbHelper.db.Find<Data.Tables.Color>((i.OID));
                        // Update local copy
                        if (Equals(a, null))
                        {
                            a = new Data.Tables.Color(i);
                            Helper.dbHelper.db.Insert(a);
                        }
                        else
                        {
                            a = new Data.Tables.Color(i);
                            Helper.dbHelper.db.Update(a);
                        };
                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<Data.Tables.Color>().Select(dbr => dbr).ToList<Data.Tables.Color>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList());
                }
            }
            else
            {
                // Report errors
                Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Upserts qualities by OID and reloads the Quality table unsorted.
        /// </summary>
        private void Deliveries_QualitiesCompleted(object sender, Deliveries.QualitiesCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {

                    foreach (Deliveries.Quality i in e.Result)
                    {
                        Quality a = Helper.dbHelper.db.Find<Quality>((i.OID));
                        // Update local copy
                        if (Equals(a, null))
                        {
                            a = new Quality(i);
                            Helper.dbHelper.db.Insert(a);
                        }
                        else
                        {
                            a = new Quality(i);
                            Helper.dbHelper.db.Update(a);
                        };
                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<Quality>().Select(dbr => dbr).ToList<Quality>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList());
                }
            }
            else
            {
                // Report errors
                Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Upserts price lists by OID and reloads the Pricelist table unsorted. It follows the same
        /// pattern as the other handlers but is declared public.
        /// </summary>
        public void Deliveries_PricelistCompleted(object sender, Deliveries.PricelistCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {
                    foreach (Deliveries.Pricelist i in e.Result)
                    {
                        Pricelist pl = Helper.dbHelper.db.Find<Pricelist>(i.OID);
                        // Update local copy
                        if (Equals(pl, null))
                        {
                            pl = new Pricelist(i);
                            Helper.dbHelper.db.Insert(pl);
                        }
                        else
                        {
                            pl = new Pricelist(i);
                            Helper.dbHelper.db.Update(pl);
                        }

                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<Pricelist>().Select(dbr => dbr).ToList<Pricelist>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList());
                }
            }
            else
            {
                // Report errors
                this.Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Upserts prices by OID and reloads the Price table unsorted. The whole table is shown,
        /// not only the prices from this download.
        /// </summary>
        public void Deliveries_PriceCompleted(object sender, Deliveries.PriceCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {
                    foreach (Deliveries.Price i in e.Result)
                    {
                        Price pl = Helper.dbHelper.db.Find<Price>(i.OID);
                        // Update local copy
                        if (Equals(pl, null))
                        {
                            pl = new Price(i);
                            Helper.dbHelper.db.Insert(pl);
                        }
                        else
                        {
                            pl = new Price(i);
                            Helper.dbHelper.db.Update(pl);
                        }

                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<Price>().Select(dbr => dbr).ToList<Price>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList());
                }
            }
            else
            {
                // Report errors
                this.Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Upserts payment methods by OID and reloads the PaymentMethod table unsorted.
        /// </summary>
        public void Deliveries_PaymentMethodCompleted(object sender, Deliveries.PaymentMethodCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {
                    foreach (Deliveries.PaymentMethod i in e.Result)
                    {
                        PaymentMethod pl = Helper.dbHelper.db.Find<PaymentMethod>(i.OID);
                        // Update local copy
                        if (Equals(pl, null))
                        {
                            pl = new PaymentMethod(i);
                            Helper.dbHelper.db.Insert(pl);
                        }
                        else
                        {
                            pl = new PaymentMethod(i);
                            Helper.dbHelper.db.Update(pl);
                        }

                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<PaymentMethod>().Select(dbr => dbr).ToList<PaymentMethod>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList());
                }
            }
            else
            {
                // Report errors
                this.Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Upserts trucks by OID into the Data.Tables.Truck table and reloads them unsorted. The
        /// table type is fully qualified, as with Color.
        /// </summary>
        public void Deliveries_TruckCompleted(object sender, Deliveries.TrucksCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {
                    foreach (Deliveries.Truck i in e.Result)
                    {
                        Data.Tables.Truck pl = Helper.dbHelper.db.Find<Data.Tables.Truck>(i.OID);
                        // Update local copy
                        if (Equals(pl, null))
                        {
                            pl = new Data.Tables.Truck(i);
                            Helper.dbHelper.db.Insert(pl);
                        }
                        else
                        {
                            pl = new Data.Tables.Truck(i);
                            Helper.dbHelper.db.Update(pl);
                        }

                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<Data.Tables.Truck>().Select(dbr => dbr).ToList<Data.Tables.Truck>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList());
                }
            }
            else
            {
                // Report errors
                this.Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Upserts the rolls downloaded for Settings.Truck and reloads the whole Roll table. Rows
        /// stored earlier, for example from another truck, are not removed, so they are shown too.
        /// </summary>
        public void Deliveries_RollCompleted(object sender, Deliveries.GetRollsCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {
                    foreach (Deliveries.Roll i in e.Result)
                    {
                        Roll p = Helper.dbHelper.db.Find<Roll>(i.OID);
                        // Update local copy
                        if (Equals(p, null))
                        {
                            p = new Roll(i);
                            Helper.dbHelper.db.Insert(p);
                        }
                        else
                        {
                            p = new Roll(i);
                            Helper.dbHelper.db.Update(p);
                        }

                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<Roll>().Select(dbr => dbr).ToList<Roll>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList());
                }
            }
            else
            {
                // Report errors
                this.Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Upserts document types, requested for Settings.Truck, by OID and reloads the
        /// DocumentType table unsorted.
        /// </summary>
        public void Deliveries_TypesCompleted(object sender, Deliveries.DocumentTypesCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {
                    foreach (Deliveries.DocumentType i in e.Result)
                    {
                        DocumentType p = Helper.dbHelper.db.Find<DocumentType>(i.OID);
                        // Update local copy
                        if (Equals(p, null))
                        {
                            p = new DocumentType(i);
                            Helper.dbHelper.db.Insert(p);
                        }
                        else
                        {
                            p = new DocumentType(i);
                            Helper.dbHelper.db.Update(p);
                        }

                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<DocumentType>().Select(dbr => dbr).ToList<DocumentType>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList());
                }
            }
            else
            {
                // Report errors
                this.Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                });
            }
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Maps each Deliveries.DocumentSerie to a local Serie, upserting by OID, and reloads the
        /// table unsorted. This handler alone reports errors through Helper.ErrorMessage with a
        /// fixed title instead of a Snackbar.
        /// </summary>
        public void Deliveries_SeriesCompleted(object sender, Deliveries.DocumentSeriesCompletedEventArgs e)
        {
            if (Equals(e.Error, null))
            {
                if (!Equals(e.Result, null))
                {
                    foreach (Deliveries.DocumentSerie i in e.Result)
                    {
                        Serie p = Helper.dbHelper.db.Find<Serie>(i.OID);
                        // Update local copy
                        if (Equals(p, null))
                        {
                            p = new Serie(i);
                            Helper.dbHelper.db.Insert(p);
                        }
                        else
                        {
                            p = new Serie(i);
                            Helper.dbHelper.db.Update(p);
                        }

                    }

                    // Render results
                    var dbr = Helper.dbHelper.db.Table<Serie>().Select(dbr => dbr).ToList<Serie>();
                    Adapter.SetData(dbr.Cast<Auxiliary>().ToList());
                }
            }
            else
            {
                // Report errors
                this.Activity.RunOnUiThread(() =>
                {
                    Helper.ErrorMessage("Λήψη δεδομένων", e.Error.Message);
                });
            }
            refresher.Refreshing = false;
        }


        /// <summary>
        /// Starts a drag on the given holder through the ItemTouchHelper created in OnCreateView.
        /// It requires the view to have been created.
        /// </summary>
        public void OnStartDrag(RecyclerView.ViewHolder viewHolder)
        {
            _mItemTouchHelper.StartDrag(viewHolder);
        }

        /// <summary>
        /// Runs because HasOptionsMenu is set in OnCreate. It adds a single refresh item after the
        /// base items.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            // Group 0, id 9000, order 0. The id must match the case in OnOptionsItemSelected.
            IMenuItem refresh = menu.Add(0, 9000, 0, Resource.String.str_refresh);
            refresh.SetIcon(Resource.Drawable.ic_refresh);
            // Always shows the item as an icon in the toolbar, never in the overflow menu.
            refresh.SetShowAsAction(ShowAsAction.Always);

        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Returning true marks the selection as handled, so the base handler is not called
                // for this item.
                case 9000:
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);

            }
        }
    }
    /// <summary>
    /// Keeps the rows on screen in a plain list and binds each one to a RectangleAuxiliary view. It
    /// raises ItemClick and ItemLongClick with the adapter position. Gesture moves swap entries and
    /// dismisses remove them, but only in this list; nothing here writes those changes to the
    /// database.
    /// </summary>
    public class TableAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter, AlsaTix.Library.Touch.ITemTouchHelperAdapter, View.IOnLongClickListener, View.IOnDragListener
    {
        public event EventHandler<TableAdapterClickEventArgs> ItemClick;
        public event EventHandler<TableAdapterClickEventArgs> ItemLongClick;

        /// <summary>
        /// Public and replaced wholesale by SetData. ClearData, OnItemMove and OnItemDismiss change
        /// whichever list is currently held, in place.
        /// </summary>
        public List<AlsaTix.Data.Templates.Auxiliary> items;
        private Context context;
        /// <summary>
        /// Kept from the constructor. The fragment passes itself here.
        /// </summary>
        private readonly AlsaTix.Library.Touch.IOnStartDragListener _mDragStartListener;

        public TableAdapter(Context context, List<AlsaTix.Data.Templates.Auxiliary> data, AlsaTix.Library.Touch.IOnStartDragListener mDragStartListener)
        {
            this.items = data;
            _mDragStartListener = mDragStartListener;
            this.context = context;
        }


        //Create new views (invoked by the layout manager)
        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            //inflate the custom layout
            int rectangleID = Resource.Layout.RectangleAuxiliary;
            // Inflated with attachToRoot false, because the RecyclerView adds item views itself.
            View itemView = LayoutInflater.From(parent.Context).Inflate(rectangleID, parent, false);
            // The holder receives this adapter's OnClick and OnLongClick, which forward to the
            // public events.
            TableAdapterViewHolder vh = new TableAdapterViewHolder(itemView, OnClick, OnLongClick);
            return vh;
        }
        /// <summary>
        /// Returns 0 when items is null, so the RecyclerView can lay out before any data is set.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (object.Equals(items, null))
                {
                    return 0;
                }
                else
                {
                    return items.Count();
                }
            }
        }
        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder viewHolder, int position)
        {
            // position comes from the RecyclerView and is within 0 and ItemCount minus one.
            AlsaTix.Data.Templates.Auxiliary item = items[position];
            TableAdapterViewHolder holder = viewHolder as TableAdapterViewHolder;
            // When CODE is null, the counter is shown zero-padded to three digits instead, e.g.
            // Counter 7 shows as "007". A non-null CODE is shown as it is.
            holder.Code.Text = object.Equals(item.CODE, null) == true ? item.Counter.ToString().PadLeft(3, '0') : item.CODE;
            holder.Description.Text = item.DESCRIPTION;

            // Only rows with ENABLED true show the selected checkbox. The drawable is set only
            // when a context is available.
            if (item.ENABLED == true)
            {
                if (object.Equals(context, null) == false)
                {
                    holder.Checked.SetImageDrawable(context.GetDrawable(Resource.Drawable.checkbox_selected));
                }
            }
            else
            {
                // Holders are reused for other rows. Clearing the image stops a holder that last
                // showed an enabled row from keeping the check mark on a disabled one.
                holder.Checked.SetImageDrawable(null);
            }
        }

        public void ClearData()
        {
            // Empties the current list in place, so a list handed in through SetData is emptied as
            // well.
            items.Clear();
            NotifyDataSetChanged();
        }
        public void SetData(List<AlsaTix.Data.Templates.Auxiliary> Data)
        {
            // Keeps the caller's list itself, not a copy, and redraws all rows.
            items = Data;
            NotifyDataSetChanged();
        }


        // event handler for item clicks in the card view
        void OnClick(TableAdapterClickEventArgs args)
        {
            // With no subscribers the event is null, and nothing is raised.
            ItemClick?.Invoke(this, args);
        }
        void OnLongClick(TableAdapterClickEventArgs args)
        {
            ItemLongClick?.Invoke(this, args);
        }


        /// <summary>
        /// Swaps the two entries rather than shifting the ones between them. For example, [A, B, C]
        /// with fromPosition 0 and toPosition 2 becomes [C, B, A]. Returning true tells the caller
        /// that the move was accepted.
        /// </summary>
        public bool OnItemMove(int fromPosition, int toPosition)
        {
            var to = items[fromPosition];
            items[fromPosition] = items[toPosition];
            items[toPosition] = to;
            NotifyItemMoved(fromPosition, toPosition);
            return true;
        }
        /// <summary>
        /// Removes the row only from this list and notifies the RecyclerView so the removal is
        /// animated. The stored table keeps the row, and the next reload shows it again.
        /// </summary>
        public void OnItemDismiss(int position)
        {
            items.Remove(items[position]);
            NotifyItemRemoved(position);
        }

        public void OnSelectedChanged(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder viewHolder, int actionState)
        {
            Table touchFragment = (Table)((Root)this.context).mCurrentFragment;
        }

        /// <summary>
        /// Returning false leaves the long click unconsumed, so other handling of it can still run.
        /// </summary>
        public bool OnLongClick(View v)
        {
            return false;
        }

        /// <summary>
        /// Returning true accepts every drag event delivered to the view.
        /// </summary>
        public bool OnDrag(View v, DragEvent e)
        {
            return true;
        }

        public void OnMoved(AndroidX.RecyclerView.Widget.RecyclerView recyclerView, AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder viewHolder, int fromPos, AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder target, int toPos, int x, int y)
        {
        }
    }
    /// <summary>
    /// Holds the three child views of a RectangleAuxiliary row and wires the row's click and
    /// long-click to the adapter's callbacks.
    /// </summary>
    public class TableAdapterViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        public TextView Code { get; private set; }
        public TextView Description { get; private set; }
        public ImageView Checked { get; private set; }

        public TableAdapterViewHolder(View itemView, Action<TableAdapterClickEventArgs> clickListener, Action<TableAdapterClickEventArgs> longClickListener) : base(itemView)
        {
            // AdapterPosition is read when the click happens, not when the holder is created.
            // After moves or removals it gives the row's current position, or NO_POSITION (-1)
            // while the holder is no longer bound to one.
            itemView.Click += (sender, e) => clickListener(new TableAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new TableAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            Code = itemView.FindViewById<TextView>(Resource.Id.Code);
            Description = itemView.FindViewById<TextView>(Resource.Id.Description);
            Checked = itemView.FindViewById<ImageView>(Resource.Id.Check);
        }
    }
    /// <summary>
    /// Carries the clicked row view and its adapter position to ItemClick and ItemLongClick
    /// subscribers.
    /// </summary>
    public class TableAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
