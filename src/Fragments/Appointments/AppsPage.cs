/*
 * Shows the appointments of one day, the day being today plus ID days, in a reorderable list. It
 * reads them from the local SQLite Appointment table and filters them by the truck in
 * Settings.Truck and the mode in Settings.AllowedApps. One lazily built RouteAppsAdapter is shared
 * by the RecyclerView, the drag/swipe callback and every reload. OnResume and Refresh reload from
 * the local table. Pull-to-refresh first asks the server whether infrastructure changed, may offer
 * to delete earlier days, then starts the server requests for appointments, rolls and last
 * document number. The rolls and document-number handlers write into the database and Settings,
 * and each unsubscribes itself.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.Core.Content.Resources;
using AlsaTix.Library.Adapters;
using AlsaTix.Library.Touch;
using AlsaTix.Library.Adapters.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using AlsaTix.Data.Tables;
using AlsaTix.Deliveries;
using AlsaTix.Library; //AlertDialogHelper
using AlsaTix.Activities;

namespace AlsaTix.Fragments.Appointments
{
    public class AppsPage : AndroidX.Fragment.App.Fragment, IOnStartDragListener

    {
        /// <summary>
        /// Day offset from today, for example 0 for today, 1 for tomorrow and -1 for yesterday;
        /// IsChanged asks the server only when it is 0.
        /// </summary>
        int ID;

        // Laziness
        System.DateTime PageDay { get { return System.DateTime.Today.AddDays(ID); } }


        SwipeRefreshLayout refresher;
        RecyclerView recycler;

        RecyclerView.LayoutManager lm;

        XamarinTextDrawable.Util.ColorGenerator mColorGenerator =
                new XamarinTextDrawable.Util.ColorGenerator().GetMaterialColor();

        /// <summary>
        /// Created on first use of Adapter and kept for the fragment's life, so re-attaching the
        /// recycler after a view rebuild shows the same adapter.
        /// </summary>
        AlsaTix.Library.Adapters.RouteAppsAdapter _da;

        /// <summary>
        /// Set in OnCreateView; OnStartDrag uses it, so a drag can only start once the view exists.
        /// </summary>
        ItemTouchHelper _mItemTouchHelper;
        public AppsPage(int ID)
        {
            this.ID = ID;
        }

        /// <summary>
        /// The system rebuilds a fragment through its parameterless constructor; the page then
        /// shows today.
        /// </summary>
        public AppsPage()
        {
        }

        /// <summary>
        /// Goes through the ID constructor; the value is kept in a field only, so a system-rebuilt
        /// instance uses the parameterless constructor and shows today.
        /// </summary>
        public static AppsPage newInstance(int ID)
        {
            return new AppsPage(ID);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {

            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            View view = inflater.Inflate(Resource.Layout.appointment_codes_page, container, false);
            try
            {
                this.recycler = view.FindViewById<RecyclerView>(Resource.Id.my_recycler_view);
                // The first call to Adapter happens here, while the fragment is attached, so the
                // adapter is built with a live Activity.
                this.recycler.SetAdapter(Adapter);
                Drawable divider = ResourcesCompat.GetDrawable(Resources, Resource.Drawable.line_divider, null);

                recycler.AddItemDecoration(new DividerItemDecoration(divider));

                this.lm = new AndroidX.RecyclerView.Widget.LinearLayoutManager(Activity);
                this.recycler.SetLayoutManager(this.lm);
                refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
                refresher.Refreshing = false;
                refresher.SetColorSchemeColors(Resource.Color.orange, Resource.Color.green, Resource.Color.blue, Resource.Color.cyan);
                refresher.Refresh += HandleRefresh;

                // The callback wraps the same adapter the list shows, so move and swipe gestures
                // change the visible data directly.
                ItemTouchHelper.Callback callback = new RouteItemTouchHelperCallback(Adapter);
                _mItemTouchHelper = new ItemTouchHelper(callback);
                _mItemTouchHelper.AttachToRecyclerView(recycler);
            }
            catch (Exception exe)
            {
                throw exe;
            }
            return view;
        }

        /// <summary>
        /// On a first attach the view has not been created yet, so recycler is null and nothing
        /// loads here; OnResume does the load.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (!object.Equals(recycler, null))
            {
                recycler.SetAdapter(this.Adapter);
                Adapter.SetData(Data());
            }

        }
        /// <summary>
        /// Reloads from the local table every time the page becomes visible; a failure only shows a
        /// message, and the finally block stops the spinner either way.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            try
            {
                recycler.SetAdapter(this.Adapter);
                this.Adapter.SetData(Data());
            }
            catch (Exception ex)
            {
                Helper.ErrorMessage("", ex.Message, false);
            }
            finally
            {
                refresher.Refreshing = false;
            }
        }
        /// <summary>
        /// Never returns null: the first read creates an empty adapter with this page as its drag
        /// listener.
        /// </summary>
        protected RouteAppsAdapter Adapter
        {
            get
            {
                if (object.Equals(_da, null))
                {
                    _da = new RouteAppsAdapter(Activity, new List<Library.Data.Appointment>(), this);
                }
                return _da;
            }
        }

        /// <summary>
        /// With no argument it reads the local table; with server results it converts them instead.
        /// In both cases it ends with one sort by FinalSort.
        /// </summary>
        List<Library.Data.Appointment> Data(GetAppsForTruckCompletedEventArgs e = null)
        {
            List<Library.Data.Appointment> d = new List<Library.Data.Appointment>();
            Guid truck = Guid.Empty;
            // If Settings.Truck does not parse, truck stays Guid.Empty and only appointments
            // stored with an empty truck match.
            Guid.TryParse(Settings.Truck, out truck);
            if (object.Equals(e, null))
            {
                var all_these_dates = Helper.dbHelper.db.Table<AlsaTix.Data.Tables.Appointment>();
                List<AlsaTix.Data.Tables.Appointment> query;
                // PageDay is midnight, so only rows whose DoDate is stored exactly at midnight of
                // that day match.
                query = all_these_dates.Where(o => o.DoDate == this.PageDay).ToList();
                try
                {
                    // 0 keeps every appointment of the truck, 1 only those with a Receipt, 2 only
                    // those with a Delivery; any other value leaves the list empty.
                    switch (Settings.AllowedApps)
                    {
                        case 0:
                            d = query.Where(o => o.Truck == truck).Select(o => { return new Library.Data.Appointment(o); }).ToList().OrderBy(x => x.Group).ThenBy(x => x.Sort).ToList();
                            break;
                        case 1:
                            d = query.Where(o => o.Truck == truck && o.Receipt != Guid.Empty).Select(o => { return new Library.Data.Appointment(o); }).ToList().OrderBy(x => x.Group).ThenBy(x => x.Sort).ToList();
                            break;
                        case 2:
                            d = query.Where(o => o.Truck == truck && o.Delivery != Guid.Empty).Select(o => { return new Library.Data.Appointment(o); }).ToList().OrderBy(x => x.Group).ThenBy(x => x.Sort).ToList();
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Helper.ErrorMessage("", ex.Message, false);
                }

            }
            else
            {
                // Server rows are matched against today rather than PageDay, and their truck is
                // compared through Truck.OID.
                var q = e.Result.Where(o => o.DoDate == System.DateTime.Today).Select(o =>
                {
                    return new Library.Data.Appointment(o);

                }).ToList();

                try
                {
                    switch (Settings.AllowedApps)
                    {
                        case 0:
                            d = q.Where(o => o.Truck.OID == truck).ToList();
                            break;
                        case 1:
                            d = q.Where(o => o.Truck.OID == truck && o.Receipt != Guid.Empty).ToList();
                            break;
                        case 2:
                            d = q.Where(o => o.Truck.OID == truck && o.Delivery != Guid.Empty).ToList();
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Helper.ErrorMessage("", ex.Message, false);
                }
            }


            // LINQ OrderBy is stable, so items with equal FinalSort keep the earlier Group/Sort
            // order; for example, two items with FinalSort 0 stay in Group order.
            d = d.OrderBy(x => x.FinalSort).ToList();

            return d;
        }

        /// <summary>
        /// Same reload as OnResume, without re-attaching the adapter; a failure leaves the spinner
        /// running.
        /// </summary>
        public void Refresh()
        {
            try
            {
                Adapter.SetData(Data());
                refresher.Refreshing = false;
            }
            catch (Exception ex)
            {
                Helper.ErrorMessage("", ex.Message, false);
            }
        }

        /// <summary>
        /// For today it asks the server whether the route changed after the adapter's last change;
        /// other days return true at once, and an exception leaves false.
        /// </summary>
        bool IsChanged()
        {
            bool NeedUpdate = false;
            if (object.Equals(Adapter, null))
            {
                NeedUpdate = true;
            }
            else
            {
                try
                {
                    if (ID == 0)
                    {
                        NeedUpdate = Helper.Deliveries.GetRouteChange(Settings.Truck, this.PageDay, Adapter.LastChange());
                    }
                    else
                    {
                        return true;
                    }

                }
                catch (Exception ex)
                {
                    Helper.ErrorMessage("", ex.Message, false);
                }
            }

            return NeedUpdate;
        }
        /// <summary>
        /// Called by the adapter's drag handles; hands the holder to the ItemTouchHelper so the
        /// move is tracked by the callback.
        /// </summary>
        public void OnStartDrag(RecyclerView.ViewHolder viewHolder)
        {

            _mItemTouchHelper.StartDrag(viewHolder);
        }
        /// <summary>
        /// async void, so exceptions thrown after the first await are not caught by the Refresh
        /// event.
        /// </summary>
        public async void HandleRefresh(object sender, System.EventArgs e)
        {

            // Check if it's online
            if (Helper.IsConnected)
            {
                bool NeedInfraUpdate = false;
                DateTime lc = Library.Data.Helper.InfraChange();
                Exception cex = null;

                // The blocking service call runs on the thread pool. The continuation runs on the
                // UI context and stores the result or the fault in locals, and awaiting it means
                // both are set before the check below.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    return Helper.Deliveries.NeedInfraUpdate(lc);
                }).ContinueWith((t) =>
                {
                    if (t.IsFaulted)
                    {
                        cex = t.Exception;

                    }
                    else if (t.IsCompleted)
                    {
                        NeedInfraUpdate = t.Result;
                    }

                }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());

                if (!object.Equals(cex, null))
                {
                    refresher.Refreshing = false;
                    Helper.ErrorMessage("Ελεγχος υποδομής", cex.Message, false);
                    return;
                }
                else
                {
                    // With CheckBefore on and changed infrastructure, the refresh stops here and
                    // only tells the user to update first.
                    if ((Settings.CheckBefore) && NeedInfraUpdate)
                    {
                        refresher.Refreshing = false;
                        Activity.RunOnUiThread(() =>
                        {
                            Helper.ShowMessage("Ελεγχος υποδομής", "Οι πίνακες υποδομής έχουν τροποποιηθεί .\nΠαρακαλώ ενημερώστε τους.",
                                Google.Android.Material.Snackbar.Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);
                        });
                    }
                    else
                    {
                        // Check if it's necessary to clean database before new infra update
                        if (Settings.CleanBefore == true && Helper.dbHelper.HasPreviews() == true)
                        {
                            // Confirmation dialog
                            bool? result = await AlertDialogHelper.ShowAsync(this.Context, "Καθαρισμός δεδομένων",
                                "Θέλετε να διαγραφούν τα δεδομένα των προηγούμενων ημερών ?", "Yes", "No");
                            
                            // A null result (dialog dismissed) counts as No and keeps the earlier
                            // days.
                            if (result == true)
                            {
                                // Clean
                                Helper.dbHelper.CleanPreviews();

                            }


                        }
                        // BEGIN UPDATE INFRA
                        Helper.Deliveries.GetAppsForTruckAsync(
                      Settings.Truck,
                      this.PageDay, Helper.DID, null);

                        try
                        {
                            // Subscribing before the call means a fast completion is not missed;
                            // the handler removes itself, and the catch removes it when the start
                            // throws, so repeated refreshes never attach it twice.
                            Helper.Deliveries.GetRollsCompleted += Deliveries_GetRollsCompleted;
                            Helper.Deliveries.GetRollsAsync(Settings.Truck, Helper.DID, new object());
                        }
                        catch (Exception exe)
                        {
                            Helper.ErrorMessage("Καθαρισμός", exe.Message, false);
                            Helper.Deliveries.GetRollsCompleted -= Deliveries_GetRollsCompleted;
                        }

                        try
                        {
                            Helper.Deliveries.GetLastDocuNumCompleted += Deliveries_DocuNumCompleted;
                            Helper.Deliveries.GetLastDocuNumAsync(Settings.Truck, Helper.DID, new object());
                        }
                        catch (Exception exe)
                        {
                            Helper.ErrorMessage("Καθαρισμός", exe.Message, false);
                            Helper.Deliveries.GetLastDocuNumCompleted -= Deliveries_DocuNumCompleted;
                        }

                    }
                }
            }
            else
            {
                Google.Android.Material.Snackbar.Snackbar
                         .Make(((Root)Activity).fragmentContainer, "Δεν υπάρχει σύνδεση", Google.Android.Material.Snackbar.Snackbar.LengthLong).Show();
                refresher.Refreshing = false;
            }
        }
        /// <summary>
        /// Upserts each roll by OID: a row not found locally is inserted, otherwise replaced. A
        /// failing row is skipped so the rest still load.
        /// </summary>
        void Deliveries_GetRollsCompleted(object sender, GetRollsCompletedEventArgs e)
        {
            if (e.Error == null && !object.Equals(e.Result, null))
            {
                foreach (AlsaTix.Deliveries.Roll o in e.Result)
                {
                    try
                    {
                        if (object.Equals(Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Roll>(o.OID), null))
                        {
                            var r = new AlsaTix.Data.Tables.Roll(o);
                            Helper.dbHelper.db.Insert(r);
                        }
                        else
                        {
                            var r = new AlsaTix.Data.Tables.Roll(o);
                            Helper.dbHelper.db.Update(r);
                        }

                    }
                    catch (Exception)
                    {
                    }

                }

            }

            // Always unsubscribes, even on error, so the next refresh adds exactly one handler.
            Helper.Deliveries.GetRollsCompleted -= Deliveries_GetRollsCompleted;
        }

        /// <summary>
        /// Expects a result of the form day;number, for example a date, a semicolon and 1523, which
        /// sets LastDocuNum to 1523. A part that fails to parse leaves its setting unchanged.
        /// </summary>
        void Deliveries_DocuNumCompleted(object sender, GetLastDocuNumCompletedEventArgs e)
        {
            if (e.Error == null && !object.Equals(e.Result, null))
            {

                string[] parts = e.Result.Split(';');
                DateTime day = new System.DateTime(2000, 1, 1);
                Int64 num = 0;
                if (System.DateTime.TryParse(parts[0], out day))
                {
                    Settings.LastDay = day;
                }
                if (parts.Length > 1 && Int64.TryParse(parts[1], out num))
                {
                    Settings.LastDocuNum = num;
                }


            }
            Helper.Deliveries.GetLastDocuNumCompleted -= Deliveries_DocuNumCompleted;
        }


    }

}
