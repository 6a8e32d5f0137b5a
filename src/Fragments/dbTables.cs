/*
 * Shows the 21 local lookup tables as a two-column grid of row counts. A pull to refresh downloads
 * every table from the Deliveries service and writes the rows into the shared SQLite database.
 * HandleRefresh starts one async call per table. Each Deliveries_*Completed handler records how
 * many rows came back with SetRows, then looks each row up by OID and inserts or updates it. The
 * database's TableChanged event feeds UpdateRows, which counts inserts, updates and deletes per
 * table in the shared _completed list. After a table is processed, SetStatus tests UpdateFinished;
 * once every table has answered and its counts add up, it stops the spinner, redraws the counts
 * and shows a summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Graphics;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using AlsaTix.Activities;
using AlsaTix.Library;
using AlsaTix.Data.Tables;
using AlsaTix.Fragments.Receipt;
using AlsaTix.Deliveries;
using static AlsaTix.Library.Helper;

namespace AlsaTix.Fragments
{
    /// <summary>
    /// Holds the refresh state for the fragment's lifetime. The shared Deliveries client and
    /// database reach its handlers only between the attach and detach calls made from the lifecycle
    /// methods.
    /// </summary>
    public class dbTables : AndroidX.Fragment.App.Fragment
    {
        private String TAG = "AlsaTix";
        /// <summary>
        /// The pull gesture on this view starts HandleRefresh. Its spinner is cleared by SetStatus
        /// when a run finishes, or by OnResume.
        /// </summary>
        SwipeRefreshLayout refresher;
        RecyclerView grid;
		RecyclerView.LayoutManager lm;
        /// <summary>
        /// A new adapter is created on every OnResume. Its Names and Tables arrays size and key the
        /// progress list, so it must be set before Completed is read.
        /// </summary>
        dbTablesAdapter da;
        /// <summary>
        /// Holds one progress entry per Names item and is filled lazily. Reach it only through
        /// Completed, so the entries exist before any lookup by name.
        /// </summary>
        private List<result> _completed = new List<result>();

        /// <summary>
        /// Progress of one table during a refresh, keyed by its Names entry. SetRows, SetError and
        /// UpdateRows each update it.
        /// </summary>
        private class result
        {
            public string table { get; set; }
            public int errors { get; set; }
            public int inserted { get; set; }
            public int updated { get; set; }
            public int deleted { get; set; }
            /// <summary>
            /// Number of rows the service returned for this table, set by SetRows. It stays 0 for a
            /// failed call.
            /// </summary>
            public int expected { get; set; }
            /// <summary>
            /// True once the table's call has answered: with rows, with none, or with an error.
            /// </summary>
            public bool answered { get; set; }
            /// <summary>
            /// True only when the four counts add up exactly to expected. With expected 10, seven
            /// inserts, two updates and one error give true; a total of 11 gives false, because the
            /// test is equality.
            /// </summary>
            public bool finished { get { return (expected - (inserted + updated + deleted + errors)) == 0 ? true : false; } }
        }

        /// <summary>
        /// The cast requires the host activity to be Root and throws InvalidCastException
        /// otherwise. HasOptionsMenu lets this fragment take part in the options menu.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
            ((Root)Activity).mToolbar.Visibility = ViewStates.Visible;

        }

        /// <summary>
        /// Builds the grid and the pull-to-refresh. No adapter is set here; OnStart and OnResume
        /// attach one later.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.dbTables, container, false);
			grid = view.FindViewById<RecyclerView>(Resource.Id.grid);
			lm = new GridLayoutManager(Activity, 2);
			// Kept equal to the GridLayoutManager span above, so the decoration and the layout
			// agree on two columns.
			int spanCount = 2; // 2 columns
            int spacing = 15;
            bool includeEdge = true;
			grid.AddItemDecoration(new GridSpacingItemDecoration(spanCount, spacing, includeEdge));
			grid.SetLayoutManager(lm);
			refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
			refresher.Refreshing = false;
			// A pull runs HandleRefresh. Refreshing starts false so the spinner shows only during
			// a run.
			refresher.Refresh += HandleRefresh;
			return view;
		}

        /// <summary>
        /// Subscribes the service handlers each time the fragment becomes visible. OnStop undoes
        /// this, so the pair stays balanced.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            AttachHandlers();
        }

        /// <summary>
        /// Runs after a table is processed and after the first error of a table. It reads neither
        /// sender nor e and acts only when UpdateFinished holds.
        /// </summary>
        private void SetStatus(object sender, Progress e)
        {
            if (UpdateFinished)
            {
                refresher.Refreshing = false;
                // Rebinding reruns OnBindViewHolder, which counts every table again straight from
                // the database, so the grid shows the totals after the refresh.
                da.NotifyDataSetChanged();
                // Both detaches close the run. Later database changes no longer move the counts,
                // and the next pull in HandleRefresh attaches again.
                da.progress -= SetStatus;
                AlsaTix.Library.Helper.dbHelper.db.TableChanged -= db_TableChanged;

                // Reports the error total when there is any error. Otherwise it reports the
                // inserted and updated totals; deletes are not included in the message.
                if (Errors > 0)
                    AlsaTix.Library.Helper.ErrorMessage("Ενημέρωση υποδομής", $"Βρέθηκαν {Errors} σφάλματα", false);
                else
                    AlsaTix.Library.Helper.ErrorMessage("Ενημέρωση υποδομής", $"Καταχωρήθηκαν {Inserted} και\n ενημερώθηκαν {Updated} εγγραφές", false);
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            ((Root)Activity).mDrawerLayout.SetDrawerLockMode(DrawerLayout.LockModeUnlocked);
            // The click handler is hooked to the new adapter before the grid takes it, so da and
            // the grid share this adapter after resume.
            da = new dbTablesAdapter();
            da.ItemClick += Adapter_ItemClick;
            grid.SetAdapter(da);

            try
            {

            }
            finally
            {
                // Clears the spinner on every resume, including while a refresh is still running.
                refresher.Refreshing = false;
            }
        }
        /// <summary>
        /// e.Position indexes Tables, so the Table screen receives the plural name, for example
        /// Companies. Title turns that name into a string resource id for the caption, and a name
        /// with no case in Title gives 0.
        /// </summary>
        private void Adapter_ItemClick(object sender, dbTablesAdapterClickEventArgs e)
        {
            var tablename = da.Tables[e.Position];
            var caption = da.Title(tablename);
            var root = Activity as Root;
            root.mDrawerToggle.DrawerIndicatorEnabled = false;
            root.LoadFragment(new Table(tablename), caption, nameof(dbTables), Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_out_top);
        }

        /// <summary>
        /// Once the service handlers are detached, any answer that arrives while the fragment is
        /// stopped is dropped. That table never counts as answered in the current run.
        /// </summary>
        public override void OnStop()
        {
            DettachHandlers();
            base.OnStop();
        }

        /// <summary>
        /// A refresh left unfinished keeps the TableChanged handler; the shared database lets go
        /// of this fragment here.
        /// </summary>
        public override void OnDestroy()
        {
            AlsaTix.Library.Helper.dbHelper.db.TableChanged -= db_TableChanged;
            base.OnDestroy();
        }

        /// <summary>
        /// If the call failed, the table is marked answered with one error. A null result with no
        /// error does nothing, so the table stays unanswered and UpdateFinished cannot become true
        /// in this run.
        /// </summary>
        public void Deliveries_CompaniesCompleted(object sender, CompaniesCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    // SetRows runs before the writes, so expected is set and the table counts as
                    // answered. Each write then adds to the inserted or updated count of the entry
                    // whose name matches the changed table.
                    SetRows("Company", e.Result.Count());

                    foreach (Deliveries.Company c in e.Result)
                    {
                        try
                        {
                            // Find looks the row up by primary key and returns null when it is
                            // absent, which selects Insert or Update. Both branches build the same
                            // local object from the service row.
                            var o = dbHelper.db.Find<Data.Tables.Company>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.Company(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.Company(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {

                            SetError("Company");
                        }
                    }
                    // The finished check runs once, after all rows are written. SetStatus ignores
                    // the Progress argument.
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("Company");
        }

        /// <summary>
        /// Same flow as the Companies handler, keyed by "Branch". SetRows and SetError must use
        /// exactly that entry name to find this table's progress.
        /// </summary>
        public void Deliveries_BranchesCompleted(object sender, BranchesCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("Branch", e.Result.Count());

                    foreach (Deliveries.Branch c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.Branch>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.Branch(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.Branch(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {
                            SetError("Branch");
                        }
                    }
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("Branch");
        }

        /// <summary>
        /// Keyed by "Warehouse". An empty result sets expected to 0 and answers the table without
        /// any writes, so it adds nothing to Rows and never holds back the finish.
        /// </summary>
        public void Deliveries_WarehousesCompleted(object sender, WarehousesCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("Warehouse", e.Result.Count());

                    foreach (Deliveries.Warehouse c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.Warehouse>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.Warehouse(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.Warehouse(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {
                            SetError("Warehouse");
                        }
                    }
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("Warehouse");
        }

        /// <summary>
        /// The service event name is singular, AdvertisementCompleted, but the key "Advertisement"
        /// must still match the Names entry.
        /// </summary>
        public void Deliveries_AdvertisementCompleted(object sender, AdvertisementCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("Advertisement", e.Result.Count());

                    foreach (Deliveries.Advertisement c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.Advertisement>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.Advertisement(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.Advertisement(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {
                            SetError("Advertisement");
                        }
                    }
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("Advertisement");
        }

        /// <summary>
        /// The key "Categorie" matches the Names entry and the local table type, not the plural
        /// name shown in Tables.
        /// </summary>
        public void Deliveries_CategoriesCompleted(object sender, CategoriesCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("Categorie", e.Result.Count());

                    foreach (Deliveries.Categorie c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.Categorie>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.Categorie(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.Categorie(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {
                            SetError("Categorie");
                        }
                    }
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("Categorie");
        }

        /// <summary>
        /// A row that throws in Find, in the constructor or in the write counts as an error, so
        /// expected can still be met. Five rows with one failure end as four writes plus one error.
        /// </summary>
        public void Deliveries_QualitiesCompleted(object sender, QualitiesCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("Quality", e.Result.Count());

                    foreach (Deliveries.Quality c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.Quality>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.Quality(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.Quality(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {
                            SetError("Quality");
                        }
                    }
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("Quality");
        }

        /// <summary>
        /// Unlike the other handlers, this one calls SetStatus in the finally block after every
        /// row, so the finished check runs per row. A result with no rows never calls it from here.
        /// </summary>
        public void Deliveries_ColorsCompleted(object sender, ColorsCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("Color", e.Result.Count());

                    foreach (Deliveries.Color c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.Color>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                Data.Tables.Color newobj = new Data.Tables.Color(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.Color(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {
                            SetError("Color");
                        }
                        finally
                        {
                            SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                        }
                    }
                }
            }
            else
                SetError("Color");
        }

        /// <summary>
        /// A duplicate OID within one answer is inserted the first time and found on the second
        /// pass. It counts as one insert and one update against an expected of 2.
        /// </summary>
        public void Deliveries_SizesCompleted(object sender, SizesCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("Size", e.Result.Count());

                    foreach (Deliveries.Size c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.Size>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.Size(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.Size(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {
                            SetError("Size");
                        }
                    }
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("Size");
        }

        /// <summary>
        /// Each row is written with its own Insert or Update call. A refresh of n rows therefore
        /// raises up to n TableChanged events for this table.
        /// </summary>
        public void Deliveries_ServicesCompleted(object sender, ServicesCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("Service", e.Result.Count());

                    foreach (Deliveries.Service c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.Service>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.Service(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.Service(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {
                            SetError("Service");
                        }
                    }
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("Service");
        }

        /// <summary>
        /// On update, the stored row is replaced by an object built from the service row alone. Any
        /// column the constructor does not set is written with its default value.
        /// </summary>
        public void Deliveries_CarpetRemarksCompleted(object sender, CarpetRemarksCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("CarpetRemark", e.Result.Count());

                    foreach (Deliveries.CarpetRemark c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.CarpetRemark>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.CarpetRemark(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.CarpetRemark(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {
                            SetError("CarpetRemark");
                        }
                    }
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("CarpetRemark");
        }

        /// <summary>
        /// SetRows assigns rather than adds. If this event arrives twice in one run, the second
        /// answer's row count replaces expected while the write counts keep growing.
        /// </summary>
        public void Deliveries_CollaboratorsCompleted(object sender, CollaboratorsCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("Collaborator", e.Result.Count());

                    foreach (Deliveries.Collaborator c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.Collaborator>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.Collaborator(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.Collaborator(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {
                            SetError("Collaborator");
                        }
                    }
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("Collaborator");
        }

        /// <summary>
        /// Wired to the singular RegionCompleted event in AttachHandlers; the key is "Region".
        /// </summary>
        public void Deliveries_RegionsCompleted(object sender, RegionCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("Region", e.Result.Count());

                    foreach (Deliveries.Region c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.Region>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.Region(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.Region(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {
                            SetError("Region");
                        }
                    }
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("Region");
        }

        /// <summary>
        /// If a key string here differs from its Names entry, FirstOrDefault returns null. SetRows
        /// and SetError then do nothing, and the table never counts as answered.
        /// </summary>
        public void Deliveries_TaxOfficesCompleted(object sender, TaxOfficesCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("TaxOffice", e.Result.Count());

                    foreach (Deliveries.TaxOffice c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.TaxOffice>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.TaxOffice(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.TaxOffice(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {

                            SetError("TaxOffice");
                        }
                    }
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("TaxOffice");
        }

        /// <summary>
        /// The service spells the event and the call Proffesions; the local key and type are
        /// Profession.
        /// </summary>
        public void Deliveries_ProffesionsCompleted(object sender, ProffesionsCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("Profession", e.Result.Count());

                    foreach (Deliveries.Profession c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.Profession>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.Profession(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.Profession(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {

                            SetError("Profession");
                        }
                    }
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("Profession");
        }

        /// <summary>
        /// This is the handler subscribed to FloorCompleted. The adapter's
        /// Deliveries_FloorCompleted is a separate method that only inserts.
        /// </summary>
        public void Deliveries_FloorsCompleted(object sender, FloorCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("Floor", e.Result.Count());

                    foreach (Deliveries.Floor c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.Floor>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.Floor(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.Floor(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {

                            SetError("Floor");
                        }
                    }
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("Floor");
        }
        /// <summary>
        /// Keyed by "Pricelist". It follows the same find, insert or update and count flow.
        /// </summary>
        public void Deliveries_PricelistCompleted(object sender, PricelistCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("Pricelist", e.Result.Count());

                    foreach (Deliveries.Pricelist c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.Pricelist>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.Pricelist(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.Pricelist(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {
                            SetError("Pricelist");
                        }
                    }
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("Pricelist");
        }
        /// <summary>
        /// Prices and price lists are requested together, and nothing here waits for price lists to
        /// be stored first.
        /// </summary>
        public void Deliveries_PricesCompleted(object sender, PriceCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("Price", e.Result.Count());

                    foreach (Deliveries.Price c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.Price>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.Price(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.Price(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {
                            SetError("Price");
                        }
                    }
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("Price");
        }

        /// <summary>
        /// This handler is private, unlike the others, but AttachHandlers subscribes it the same
        /// way.
        /// </summary>
        void Deliveries_PaymentMethodCompleted(object sender, PaymentMethodCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("PaymentMethod", e.Result.Count());

                    foreach (Deliveries.PaymentMethod c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.PaymentMethod>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.PaymentMethod(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.PaymentMethod(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {
                            SetError("PaymentMethod");
                        }
                    }
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("PaymentMethod");
        }

        /// <summary>
        /// Answers are handled in whatever order they arrive, not in the order HandleRefresh starts
        /// the calls. The progress entries are matched by name, not by position.
        /// </summary>
        public void Deliveries_TrucksCompleted(object sender, TrucksCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("Truck", e.Result.Count());

                    foreach (Deliveries.Truck c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.Truck>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.Truck(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.Truck(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {
                            SetError("Truck");
                        }
                    }
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("Truck");
        }
        /// <summary>
        /// Its call in HandleRefresh is the only one that also passes Settings.Truck.
        /// </summary>
        public void Deliveries_TypesCompleted(object sender, DocumentTypesCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("DocumentType", e.Result.Count());

                    foreach (Deliveries.DocumentType c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.DocumentType>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.DocumentType(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.DocumentType(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {
                            SetError("DocumentType");
                        }
                    }
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("DocumentType");
        }

        /// <summary>
        /// The service row type is DocumentSerie, while the local table and the key are Serie.
        /// </summary>
        public void Deliveries_SeriesCompleted(object sender, DocumentSeriesCompletedEventArgs e)
        {
            if (Object.Equals(e.Error, null))
            {
                if (!Object.Equals(e.Result, null))
                {
                    SetRows("Serie", e.Result.Count());

                    foreach (Deliveries.DocumentSerie c in e.Result)
                    {
                        try
                        {
                            var o = dbHelper.db.Find<Data.Tables.Serie>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.Serie(c);
                                dbHelper.db.Insert(newobj);
                            }
                            else //update
                            {
                                var newobj = new Data.Tables.Serie(c);
                                dbHelper.db.Update(newobj);
                            }
                        }
                        catch (Exception ex)
                        {
                            SetError("Serie");
                        }
                    }
                    SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
                }
            }
            else
                SetError("Serie");
        }

        /// <summary>
        /// When its count differs from the number of Tables, it appends one zeroed entry per Names
        /// item, with answered false. After HandleRefresh clears the list, the next read rebuilds
        /// all 21 entries. The test compares against Tables but builds from Names, so both arrays
        /// need the same length.
        /// </summary>
        private List<result> Completed
        {
            get
            {
                if (_completed.Count() != da.Tables.Count())
                    _completed.AddRange(da.Names.Select(t => new result()
                    {
                        table = t,
                        inserted = 0,
                        updated = 0,
                        deleted = 0,
                        errors = 0,
                    }).ToList());

                return _completed;
            }
        }
        /// <summary>
        /// Errors, Inserted, Updated and Deleted are totals over all entries, read fresh on every
        /// access through Completed.
        /// </summary>
        private int Errors
		{
			get { return Completed.Sum(x => x.errors); }
		}
		private int Inserted
		{
			get { return Completed.Sum(x => x.inserted); }
		}
		private int Updated
		{
			get { return Completed.Sum(x => x.updated); }
		}
		private int Deleted
		{
			get { return Completed.Sum(x => x.deleted); }
		}
		/// <summary>
		/// Sum of expected over all tables. A failed call or an empty result adds 0.
		/// </summary>
		private int Rows
		{
			get { return Completed.Sum(x => x.expected); }
		}
		

		
		private bool UpdateFinished
		{
			get
			{
				// The && order matters. ProgressPercent is read only once every table has answered
				// and some table expects rows, so the division cannot see zero. Both conditions
				// are needed: rows from early tables can reach 100% while other tables have not
				// answered yet.
				if ((TableProgress == 1) && (Rows == 0 || ProgressPercent >= 1)) 
					return true;
				else return false;
			}
		}

		private decimal TableProgress
		{
			// Share of tables whose call has answered, rounded to two decimals. For example, 20 of
			// 21 tables gives 0.952, shown as 0.95, and only 21 of 21 gives exactly 1. A table
			// whose service result is empty, or whose call returned an error, has answered too.
			get { return Math.Round((decimal)(Completed.Where(x => x.answered).Count()) / Completed.Count, 2); }
		}
		/// <summary>
		/// Handled changes over expected rows, rounded to two decimals: 150 handled of 200 expected
		/// gives 0.75. Decimal division by zero throws, so callers must check Rows first, as
		/// UpdateFinished does.
		/// </summary>
		private decimal ProgressPercent
		{
			get { return Math.Round((decimal)(Inserted + Updated + Deleted + Errors) / Rows,2); }
		}

		/// <summary>
		/// Adds one error to the named table. The error still counts toward ProgressPercent. For a
		/// failed service call, expected stays 0; the table has answered, so the refresh may be
		/// complete.
		/// </summary>
		private void SetError(string Table)
		{
			var t = Completed.Where(t => t.table == Table).FirstOrDefault();
			if (t != null)
			{
				t.errors += 1;
				// Only the first error of a table that has not yet answered starts a status check.
				// Errors from a row loop find answered already true and leave the check to the
				// handler.
				if (!t.answered)
				{
					t.answered = true;
					SetStatus(this, new Progress(Completed.Count() == da.Tables.Count()));
				}
			}
		}
		/// <summary>
		/// The debug log writes the table name and row count under an empty tag.
		/// </summary>
		private void SetRows(string Table, int Rows)
		{
			var t = Completed.Where(t => t.table == Table).FirstOrDefault();
			if (t != null)
            {
				t.expected = Rows;
				t.answered = true;
				Log.WriteLine(LogPriority.Debug, "", $"{t.table} {Rows}");
            }
		}
		private void UpdateRows(string Table, NotifyTableChangedAction Action)
		{
			// Matches the entry whose name equals the changed table's name. A name not found in
			// Names is only logged.
			var t = Completed.Where(t => t.table == Table).FirstOrDefault();
			if (t != null)
			{
				// Actions other than insert, update and delete leave the counts unchanged.
				switch (Action)
				{
					case NotifyTableChangedAction.Insert:
						t.inserted += 1;
						break;
					case NotifyTableChangedAction.Update:
						t.updated += 1;
						break;
					case NotifyTableChangedAction.Delete:
						t.deleted += 1;
						break;
				}
                Log.WriteLine(LogPriority.Debug, "", $"{Table}");
            }
            else
				Log.WriteLine(LogPriority.Debug, "", $"{Table}");
		}

        /// <summary>
        /// Each call adds the 21 handlers to the shared Deliveries client. A second call without
        /// DettachHandlers in between would run every handler twice per answer.
        /// </summary>
        public void AttachHandlers()
        {
            Helper.Deliveries.CompaniesCompleted += Deliveries_CompaniesCompleted;
            Helper.Deliveries.BranchesCompleted += Deliveries_BranchesCompleted;
            Helper.Deliveries.WarehousesCompleted += Deliveries_WarehousesCompleted;
            Helper.Deliveries.AdvertisementCompleted += Deliveries_AdvertisementCompleted;
            Helper.Deliveries.CategoriesCompleted += Deliveries_CategoriesCompleted;
            Helper.Deliveries.QualitiesCompleted += Deliveries_QualitiesCompleted;
            Helper.Deliveries.ColorsCompleted += Deliveries_ColorsCompleted;
            Helper.Deliveries.SizesCompleted += Deliveries_SizesCompleted;
            Helper.Deliveries.ServicesCompleted += Deliveries_ServicesCompleted;
            Helper.Deliveries.CarpetRemarksCompleted += Deliveries_CarpetRemarksCompleted;
            Helper.Deliveries.CollaboratorsCompleted += Deliveries_CollaboratorsCompleted;
            Helper.Deliveries.RegionCompleted += Deliveries_RegionsCompleted;
            Helper.Deliveries.TaxOfficesCompleted += Deliveries_TaxOfficesCompleted;
            Helper.Deliveries.ProffesionsCompleted += Deliveries_ProffesionsCompleted;
            Helper.Deliveries.FloorCompleted += Deliveries_FloorsCompleted;
            Helper.Deliveries.PricelistCompleted += Deliveries_PricelistCompleted;
            Helper.Deliveries.PriceCompleted += Deliveries_PricesCompleted;
            Helper.Deliveries.PaymentMethodCompleted += Deliveries_PaymentMethodCompleted;
            Helper.Deliveries.TrucksCompleted += Deliveries_TrucksCompleted;
            Helper.Deliveries.DocumentTypesCompleted += Deliveries_TypesCompleted;
            Helper.Deliveries.DocumentSeriesCompleted += Deliveries_SeriesCompleted;
            // Sets the grid to whatever adapter da holds at this point. OnResume, which runs after
            // OnStart, then installs a new one.
            grid.SetAdapter(da);

        }

        /// <summary>
        /// Removes the same 21 subscriptions. The database TableChanged handler is removed
        /// elsewhere, by SetStatus when a run finishes and by OnDestroy.
        /// </summary>
        public void DettachHandlers()
        {
            Helper.Deliveries.CompaniesCompleted -= Deliveries_CompaniesCompleted;
            Helper.Deliveries.BranchesCompleted -= Deliveries_BranchesCompleted;
            Helper.Deliveries.WarehousesCompleted -= Deliveries_WarehousesCompleted;
            Helper.Deliveries.AdvertisementCompleted -= Deliveries_AdvertisementCompleted;
            Helper.Deliveries.CategoriesCompleted -= Deliveries_CategoriesCompleted;
            Helper.Deliveries.QualitiesCompleted -= Deliveries_QualitiesCompleted;
            Helper.Deliveries.ColorsCompleted -= Deliveries_ColorsCompleted;
            Helper.Deliveries.SizesCompleted -= Deliveries_SizesCompleted;
            Helper.Deliveries.ServicesCompleted -= Deliveries_ServicesCompleted;
            Helper.Deliveries.CarpetRemarksCompleted -= Deliveries_CarpetRemarksCompleted;
            Helper.Deliveries.CollaboratorsCompleted -= Deliveries_CollaboratorsCompleted;
            Helper.Deliveries.RegionCompleted -= Deliveries_RegionsCompleted;
            Helper.Deliveries.TaxOfficesCompleted -= Deliveries_TaxOfficesCompleted;
            Helper.Deliveries.ProffesionsCompleted -= Deliveries_ProffesionsCompleted;
            Helper.Deliveries.FloorCompleted -= Deliveries_FloorsCompleted;
            Helper.Deliveries.PricelistCompleted -= Deliveries_PricelistCompleted;
            Helper.Deliveries.PriceCompleted -= Deliveries_PricesCompleted;
            Helper.Deliveries.PaymentMethodCompleted -= Deliveries_PaymentMethodCompleted;
            Helper.Deliveries.TrucksCompleted -= Deliveries_TrucksCompleted;
            Helper.Deliveries.DocumentTypesCompleted -= Deliveries_TypesCompleted;
            Helper.Deliveries.DocumentSeriesCompleted -= Deliveries_SeriesCompleted;
        }
        /// <summary>
        /// Connects sqlite's change notification to the per-table counts, matched by table name.
        /// </summary>
        private void db_TableChanged(object sender, NotifyTableChangedEventArgs e)
        {
            UpdateRows(e.Table.TableName, e.Action);
        }

        /// <summary>
        /// Starts a run: it resets progress, hooks up change counting, then starts all 21 service
        /// calls without waiting. Results come back through the Completed handlers.
        /// </summary>
        async void HandleRefresh(object sender, EventArgs e)
		{
            // The getter runs before Clear, so the list is empty after this line and gets zeroed
            // entries again on the next read.
            Completed.Clear();

            // Detached first, so a pull before the last one finished still counts each change once.
            AlsaTix.Library.Helper.dbHelper.db.TableChanged -= db_TableChanged;
            AlsaTix.Library.Helper.dbHelper.db.TableChanged += db_TableChanged;
            // SetStatus removes itself from this delegate when the run finishes.
            da.progress += SetStatus;

            // The calls are only started here. The try catches exceptions thrown while starting a
            // call; service errors arrive later as e.Error in the handlers.
            Activity.RunOnUiThread(() =>
            {
                try
                {
                    // Each call gets its own state object: the client answers a second outstanding
                    // call with the same (or no) state with an error instead of the rows.
                    Helper.Deliveries.CompaniesAsync(Helper.DID, new object());
                    Helper.Deliveries.BranchesAsync(Helper.DID, new object());
                    Helper.Deliveries.WarehousesAsync(Helper.DID, new object());
                    Helper.Deliveries.AdvertisementAsync(Helper.DID, new object());
                    Helper.Deliveries.TrucksAsync(Helper.DID, new object());
                    Helper.Deliveries.CategoriesAsync(Helper.DID, new object());
                    Helper.Deliveries.QualitiesAsync(Helper.DID, new object());
                    Helper.Deliveries.ColorsAsync(Helper.DID, new object());
                    Helper.Deliveries.SizesAsync(Helper.DID, new object());
                    Helper.Deliveries.ServicesAsync(Helper.DID, new object());
                    Helper.Deliveries.CarpetRemarksAsync(Helper.DID, new object());
                    Helper.Deliveries.CollaboratorsAsync(Helper.DID, new object());
                    Helper.Deliveries.RegionAsync(Helper.DID, new object());
                    Helper.Deliveries.TaxOfficesAsync(Helper.DID, new object());
                    Helper.Deliveries.ProffesionsAsync(Helper.DID, new object());
                    Helper.Deliveries.FloorAsync(Helper.DID, new object());
                    Helper.Deliveries.PricelistAsync(Helper.DID, new object());
                    Helper.Deliveries.PriceAsync(Helper.DID, new object());
                    Helper.Deliveries.PaymentMethodAsync(Helper.DID, new object());
                    // The DocumentTypes call takes the configured truck in addition to Helper.DID.
                    Helper.Deliveries.DocumentTypesAsync(Settings.Truck, Helper.DID, new object());
                    Helper.Deliveries.DocumentSeriesAsync(Helper.DID, new object());



                }
                catch (Exception ex)
                {
                    // If a call throws while starting, the calls after it are never started. Those
                    // tables never answer, so this run cannot finish.
                    Helper.ErrorMessage("", ex.Message, false);
                }
            });
        }


        /// <summary>
        /// Serves one grid cell per table and reads each count live from the database when the cell
        /// is bound.
        /// </summary>
        private class dbTablesAdapter : RecyclerView.Adapter
        {
            /// <summary>
            /// Local database table names, used in the count query and as progress keys. Index i
            /// here, in Tables and in Captions describes the same table, so the three arrays must
            /// keep the same order and length.
            /// </summary>
            public string[] Names = new string[]   {
                    "Company",
                    "Branch",
                    "Warehouse",
                    "Advertisement",
                    "Categorie",
                    "Quality",
                    "Color",
                    "Size",
                    "Service",
                    "CarpetRemark",
                    "Pricelist",
                    "Price",
                    "PaymentMethod",
                    "Collaborator",
                    "Region",
                    "TaxOffice",
                    "Profession",
                    "Floor",
                    "Truck",
                    "DocumentType",
                    "Serie",
                    };

            /// <summary>
            /// Plural names, passed to the Table screen and to Title. ItemCount is this array's
            /// length.
            /// </summary>
            public string[] Tables = new string[]   {
                    "Companies",
                    "Branches",
                    "Warehouses",
                    "Advertisements",
                    "Categories",
                    "Qualities",
                    "Colors",
                    "Sizes",
                    "Services",
                    "CarpetRemarks",
                    "Pricelists",
                    "Prices",
                    "PaymentMethods",
                    "Collaborators",
                    "Regions",
                    "TaxOffices",
                    "Professions",
                    "Floors",
                    "Trucks",
                    "DocumentTypes",
                    "Series",
                    };

            /// <summary>
            /// Captions shown under each count, matched to the other arrays by index.
            /// </summary>
            public string[] Captions = new string[]   {
                 "Εταιρίες",
                "Υποκαταστήματα",
                "Αποθήκες",
                "Διαφημιστικά Μέσα",
                "Κατηγορίες",
                "Ποιότητες",
                "Χρώματα",
                "Μεγέθη",
                "Υπηρεσίες",
                "Παρατηρήσεις",
                "Τιμοκατάλογοι",
                "Τιμές",
                "Τρόποι πληρωμής",
                "Συνεργάτες",
                "Περιοχές",
                "Δ.Ο.Υ.",
                "Επαγγέλματα",
                "Οροφοι",
                "Οχήματα",
                "Παραστατικά",
                "Σειρές",
                };

            /// <summary>
            /// Maps a plural table name to its string resource id. A name with no case returns 0.
            /// </summary>
            public int Title(string TableName)
            {
                int p = 0;
                switch (TableName)
                {
                    case "Companies":
                        p = Resource.String.dbTable_companies;
                        break;
                    case "Branches":
                        p = Resource.String.dbTable_branches;
                        break;
                    case "Warehouses":
                        p = Resource.String.dbTable_warehouses;
                        break;
                    case "Advertisements":
                        p = Resource.String.dbTable_advertisements;
                        break;
                    case "Categories":
                        p = Resource.String.dbTable_categories;
                        break;
                    case "Qualities":
                        p = Resource.String.dbTable_qualities;
                        break;
                    case "Colors":
                        p = Resource.String.dbTable_colors;
                        break;
                    case "Sizes":
                        p = Resource.String.dbTable_sizes;
                        break;
                    case "Services":
                        p = Resource.String.dbTable_services;
                        break;
                    case "Collaborators":
                        p = Resource.String.dbTable_collaborators;
                        break;
                    case "Regions":
                        p = Resource.String.dbTable_regions;
                        break;
                    case "TaxOffices":
                        p = Resource.String.dbTable_taxes_offices;
                        break;
                    case "Professions":
                        p = Resource.String.dbTable_professions;
                        break;
                    case "Floors":
                        p = Resource.String.dbTable_floors;
                        break;
                    case "Pricelists":
                        p = Resource.String.dbTable_pricelists;
                        break;
                    case "Prices":
                        p = Resource.String.dbTable_prices;
                        break;
                    case "PaymentMethods":
                        p = Resource.String.dbTable_paymentMethods;
                        break;
                    case "CarpetRemarks":
                        p = Resource.String.dbTable_carpetRemarks;
                        break;
                    case "Trucks":
                        p = Resource.String.dbTable_trucks;
                        break;
                    case "DocumentTypes":
                        p = Resource.String.dbTable_documentTypes;
                        break;
                    case "Series":
                        p = Resource.String.dbTable_documentSeries;
                        break;

                }
                return p;
            }
            public event EventHandler<dbTablesAdapterClickEventArgs> ItemClick;
            public event EventHandler<dbTablesAdapterClickEventArgs> ItemLongClick;

            void OnClick(dbTablesAdapterClickEventArgs args) { if (ItemClick != null) ItemClick(this, args); }
            void OnLongClick(dbTablesAdapterClickEventArgs args) { if (ItemLongClick != null) ItemLongClick(this, args); }

            /// <summary>
            /// A public delegate field rather than an event. HandleRefresh adds SetStatus to it,
            /// and SetStatus removes it again.
            /// </summary>
            public EventHandler<Progress> progress;

            // Create new views (invoked by the layout manager):

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {

                //Setup your layout here
                int resourceId = Resource.Layout.dbTablesRow;

                var itemView = LayoutInflater.From(parent.Context).Inflate(resourceId, parent, false);

                // The holder gets OnClick and OnLongClick, which raise ItemClick or ItemLongClick
                // only when something has subscribed.
                var vh = new dbTablesAdapterViewHolder(itemView, OnClick, OnLongClick);
                return vh;
            }



            /// <summary>
            /// One cell per entry in Tables.
            /// </summary>
            public override int ItemCount

            {

                get { return Tables.Length; }

            }



            // Fill in the contents of a table row (invoked by the layout manager):

            public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
            {
                var table = Tables[position];
                var dboTable = Names[position];
                // The name is taken from Names by position and formatted into the SQL text.
                string query = string.Format("Select count(*) from {0}", dboTable);
                
                // Runs synchronously for every bind, so each visible cell costs one count query.
                var count = dbHelper.db.ExecuteScalar<int>(query);

                var holder = viewHolder as dbTablesAdapterViewHolder;
                holder.Code.Text = count.ToString();
                holder.Description.Text = Captions[position];
            }



            /// <summary>
            /// Inserts floors whose OID is not yet stored and leaves existing ones unchanged,
            /// copying only OID, CODE and Description. It records no progress and does not catch
            /// database exceptions.
            /// </summary>
            public void Deliveries_FloorCompleted(object sender, FloorCompletedEventArgs e)
            {
                if (Object.Equals(e.Error, null))
                {
                    if (!Object.Equals(e.Result, null))
                    {
                        foreach (Deliveries.Floor c in e.Result)
                        {
                            var o = dbHelper.db.Find<Data.Tables.Floor>(c.OID);
                            if (Object.Equals(o, null)) //insert
                            {
                                var newobj = new Data.Tables.Floor()
                                {
                                    OID = c.OID,
                                    CODE = c.CODE,
                                    DESCRIPTION = c.Description
                                };
                                dbHelper.db.Insert(newobj);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Holds the count and caption views of one cell and turns its clicks into adapter events.
        /// </summary>
        public class dbTablesAdapterViewHolder : RecyclerView.ViewHolder
        {
            public TextView Code { get; private set; }
            public TextView Description { get; private set; }

            public dbTablesAdapterViewHolder(View itemView, Action<dbTablesAdapterClickEventArgs> clickListener,
                        Action<dbTablesAdapterClickEventArgs> longClickListener)
                : base(itemView)
            {
                // AdapterPosition is read when the click happens, not when the holder is built, so
                // a recycled holder reports its current position.
                itemView.Click += (sender, e) => clickListener(new dbTablesAdapterClickEventArgs
                { View = itemView, Position = AdapterPosition });

                itemView.LongClick += (sender, e) => longClickListener(new dbTablesAdapterClickEventArgs
                { View = itemView, Position = AdapterPosition });
                Code = itemView.FindViewById<TextView>(Resource.Id.dbTableCode);
                Description = itemView.FindViewById<TextView>(Resource.Id.dbTableDescription);
            }

        }
        /// <summary>
        /// Carries the clicked cell's view and its adapter position.
        /// </summary>
        public class dbTablesAdapterClickEventArgs : EventArgs
        {
            public View View { get; set; }
            public int Position { get; set; }
        }

        /// <summary>
        /// Carries one flag; the private parameterless constructor makes every caller supply it.
        /// SetStatus does not read it.
        /// </summary>
        public class Progress : EventArgs
        {
            public bool Status { get; private set; }
            private Progress() { }
            public Progress(bool comlpleted)
            {
                Status = comlpleted;
            }
        }

    }
}
