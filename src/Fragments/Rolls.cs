/*
 * Lists the delivery rolls kept in the local database in a RecyclerView, lets the user delete one
 * after a long press and confirmation, and refreshes the list from the server when the user pulls
 * down. The pull handler starts Helper.Deliveries.GetRollsAsync, and its completion event,
 * subscribed from OnStart to OnStop, stores each returned roll in the local table and then reloads
 * the whole table into the adapter. OnResume builds a new adapter each time and fills it from the
 * database. The adapter looks up the warehouse and collaborator rows of each roll as it binds, for
 * the label text and colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.Fragment.App;
using AndroidX.DrawerLayout.Widget;

using AlsaTix.Library;
using AlsaTix.Activities;
using Google.Android.Material.Snackbar;
using AndroidX.SwipeRefreshLayout.Widget;

namespace AlsaTix.Fragments
{
    public class Rolls : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Pull-to-refresh control whose spinner is cleared after the resume load and after the
        /// refresh completion handler finishes.
        /// </summary>
        private SwipeRefreshLayout refresher;
        private AndroidX.RecyclerView.Widget.RecyclerView rv;
        private AndroidX.RecyclerView.Widget.RecyclerView.LayoutManager lm;
        /// <summary>
        /// Replaced with a new adapter on every resume; the completion handler also creates one if
        /// it is still null when results arrive.
        /// </summary>
        private RollsAdapter da;

        private string TAG = "AlsaTix";

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // If the custom menu is going to be used, call SetHasOptionsMenu(true).
            this.HasOptionsMenu = true;
            ((Root)Activity).mToolbar.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Only sets up the list and its layout manager here; OnResume attaches the adapter and
        /// loads the data.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.rolls, container, false);
            rv = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.RV01);
            lm = new AndroidX.RecyclerView.Widget.LinearLayoutManager(this.Activity);
            rv.SetLayoutManager(lm);

            refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
            refresher.Refreshing = false;
            // The handler is added once per created view, so recreating the view wires a fresh
            // SwipeRefreshLayout.
            refresher.Refresh += HandleRefresh;

            return view;
        }
        public override void OnStart()
        {
            base.OnStart();
            // Subscribed here and removed in OnStop, so the handler is attached once per start and
            // results that arrive while the fragment is stopped do not touch its views.
            Library.Helper.Deliveries.GetRollsCompleted += Deliveries_GetRoolsAppsCompleted;
        }
        public override void OnResume()
        {
            base.OnResume();
            ((Root)Activity).mDrawerLayout.SetDrawerLockMode(DrawerLayout.LockModeUnlocked);
            // A fresh empty adapter is set before loading so the list never shows rows from an
            // earlier resume, and its long-click handler is wired anew.
            da = new RollsAdapter(new List<AlsaTix.Data.Tables.Roll>());
            da.ItemLongClick += Adapter_ItemLongClick;

            rv.SetAdapter(da);
                        
            try
            {
                // The identity Select only turns the table query into a list, so every stored roll
                // is loaded, unfiltered.
                List<Data.Tables.Roll> rolls = Library.Helper.dbHelper.db.Table<AlsaTix.Data.Tables.Roll>().Select(o => o).ToList();
                // An empty table still gives an empty list, so the adapter simply shows no rows.
                if (rolls.Count == 0)
                {
                    rolls = new List<AlsaTix.Data.Tables.Roll>();
                }
               
                da.SetData(rolls);           
            }
            catch (Exception ex)
            {
                // Load errors are reported through the helper's error message on the UI thread.
                Activity.RunOnUiThread(() => Library.Helper.ErrorMessage("Φόρτωση ρολών", ex.Message, false));
            }
            finally
            {
                // Runs whether or not the load threw, so the spinner never stays on.
                refresher.Refreshing = false;
            }
            
        }

        /// <summary>
        /// Asks for confirmation on a long press; on the positive button the roll is removed from
        /// the adapter's list and deleted from the database by its OID, then the whole list is
        /// rebound.
        /// </summary>
        void Adapter_ItemLongClick(object sender, RollsAdapterClickEventArgs e)
        {
            new Android.App.AlertDialog.Builder(this.Activity)
                .SetTitle("Αντιστοίχιση Κωδικού")
                .SetMessage("Θέλετε να διαγραφεί το ρολό ?")
                .SetPositiveButton("Εντάξει",
                                      (dialog, args) =>
                                      {
                                          // The position captured at the long press is read when
                                          // the button is pressed, so it indexes whatever list the
                                          // adapter holds at that moment.
                                          AlsaTix.Data.Tables.Roll c = da.items[e.Position];
                                          Guid OID = c.OID;
                                          da.items.Remove(c);

                                          // Deletes the row by its primary key, the roll's OID.
                                          Library.Helper.dbHelper.db.Delete<Data.Tables.Roll>(OID);
                                          da.NotifyDataSetChanged();
                                      }
                                  )
                .SetNegativeButton("Ακυρο",
                                      (dialog, args) =>
                                      {
                                          // The negative button does nothing beyond closing the
                                          // dialog.
                                          return;
                                      }
                                  )
                .Show();
        }
        public override void OnStop()
        {
            // Removed before the base call, matching the subscription in OnStart.
            Library.Helper.Deliveries.GetRollsCompleted -= Deliveries_GetRoolsAppsCompleted;
            base.OnStop();
        }


        /// <summary>
        /// Empties the shown list at once, then starts the server request with the current truck
        /// setting and DID; the rows come back through Deliveries_GetRoolsAppsCompleted.
        /// </summary>
        private void HandleRefresh(object sender, EventArgs e)
        {
            try
            {
                if (object.Equals(da, null) == false)
                {
                    da.ClearData();
                }
                Library.Helper.Deliveries.GetRollsAsync(Library.Settings.Truck, Library.Helper.DID, null);
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message, false);
            }
        }


        /// <summary>
        /// Handles the server reply: on success with a result it stores every returned roll
        /// locally, then reloads the table into the adapter; on error it shows a snackbar and an
        /// error dialog. With no error and a null result the list stays as cleared by the refresh.
        /// </summary>
        private void Deliveries_GetRoolsAppsCompleted(object sender, AlsaTix.Deliveries.GetRollsCompletedEventArgs e)
        {
            // Guards against a reply that arrives before OnResume has set an adapter.
            if (object.Equals(da, null))
            {
                da = new RollsAdapter(new List<AlsaTix.Data.Tables.Roll>());
                rv.SetAdapter(da);
            }
            if (object.Equals(e.Error, null))
            {
                if (object.Equals(e.Result, null) == false)
                {

                    foreach (AlsaTix.Deliveries.Roll o in e.Result)
                    {
                        // A roll that fails to store is caught here, so the loop goes on with the
                        // remaining rolls.
                        try
                        {
                            // Chooses insert or update by OID; for example a returned roll whose
                            // OID is not in the table is inserted, while one already present has
                            // its row overwritten with the server's values.
                            if (object.Equals(Library.Helper.dbHelper.db.Find<Data.Tables.Roll>(o.OID), null)) // If Roll not exists
                            {
                                AlsaTix.Data.Tables.Roll inserted = new Data.Tables.Roll(o);
                                Library.Helper.dbHelper.db.Insert(inserted);
                            }
                            else // If Roll exists, update it
                            {
                                AlsaTix.Data.Tables.Roll updated = new Data.Tables.Roll(o);
                                Library.Helper.dbHelper.db.Update(updated);
                            }
                        }
                        catch (Exception)
                        {
                        }

                    }

                    // Reloads the full table, so rows stored earlier and not in this reply are
                    // shown as well.
                    List<AlsaTix.Data.Tables.Roll> rolls = Library.Helper.dbHelper.db.Table<Data.Tables.Roll>().Select(dbr => dbr).ToList();
                    da.SetData(rolls);

                }
            }
            else
            {
                // The error is shown on the UI thread through both a long snackbar and the
                // helper's error message.
                Activity.RunOnUiThread(() =>
                {
                    Snackbar.Make(rv, e.Error.Message, Snackbar.LengthLong).Show();
                    Library.Helper.ErrorMessage("Φόρτωση ρολών", e.Error.ToString(), false);
                });
            }

            // Cleared on every path, success or error.
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Its items list is public because the fragment's long-press handler removes rows from it
        /// directly.
        /// </summary>
        private class RollsAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
        {
            public event EventHandler<RollsAdapterClickEventArgs> ItemClick;
            public event EventHandler<RollsAdapterClickEventArgs> ItemLongClick;

            public List<AlsaTix.Data.Tables.Roll> items;

            public RollsAdapter(List<AlsaTix.Data.Tables.Roll> data)
            {
                this.items = data;
            }

            /// <summary>
            /// Each holder is given this adapter's OnClick and OnLongClick, which raise ItemClick
            /// and ItemLongClick.
            /// </summary>
            public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                int rollID = Resource.Layout.RollItem;
                View itemView = LayoutInflater.From(parent.Context).Inflate(rollID, parent, false);
                RollsAdapterViewHolder vh = new RollsAdapterViewHolder(itemView, OnClick, OnLongClick);
                return vh;
            }
            /// <summary>
            /// A null list counts as zero rows.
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
                        return items.Count;
                    }
                }
            }
            /// <summary>
            /// Does two database lookups per bound row, one for the warehouse and one for the
            /// collaborator; the description text takes the warehouse's colour string, or black
            /// when the warehouse or its colour is missing.
            /// </summary>
            public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder viewHolder, int position)
            {
                AlsaTix.Data.Tables.Roll item = items[position];
                AlsaTix.Data.Tables.Warehouse warehouse = Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Warehouse>(item.Warehouse);
                AlsaTix.Data.Tables.Collaborator collaborator = Library.Helper.dbHelper.db.Find<AlsaTix.Data.Tables.Collaborator>(item.Collaborator);
                Android.Graphics.Color color = object.Equals(warehouse, null) || warehouse.Color == null ? Android.Graphics.Color.ParseColor("#000000") : Android.Graphics.Color.ParseColor(warehouse.Color);
                RollsAdapterViewHolder holder = viewHolder as RollsAdapterViewHolder;
                // The roll is shown as year, collaborator code and the number range, e.g. "2023 A1
                // 1 έως 500". If no collaborator row matches, for example before the reference
                // tables are fetched, its code and description are left empty.
                holder.RollText.Text = string.Format("{0} {1} {2} έως {3}", items[position].Year.ToString(), collaborator?.CODE, items[position].Starts.ToString(), items[position].Ends.ToString());
                // Shows the roll description, then a letter in parentheses chosen by the Keeping
                // flag, then the collaborator description.
                holder.Description.Text = string.Format("{0} ({1}) {2}", items[position].DESCRIPTION, item.Keeping ? "Φ" : "Ε", collaborator?.DESCRIPTION);
                holder.Description.SetTextColor(color);
            }

            /// <summary>
            /// Clears the list object in place, so any other holder of the same list, such as the
            /// one passed to SetData, is emptied too.
            /// </summary>
            public void ClearData()
            {
                items.Clear();
                NotifyDataSetChanged();
            }
            /// <summary>
            /// Keeps the passed list itself, not a copy, as the adapter's items.
            /// </summary>
            public void SetData(List<AlsaTix.Data.Tables.Roll> Data)
            {
                items = Data;
                NotifyDataSetChanged();
            }

            void OnClick(RollsAdapterClickEventArgs args)
            {
                ItemClick?.Invoke(this, args);
            }
            void OnLongClick(RollsAdapterClickEventArgs args)
            {
                ItemLongClick?.Invoke(this, args);
            }
        }
        /// <summary>
        /// Holds the views of one roll row; the click handlers forward the row's position to the
        /// adapter's actions.
        /// </summary>
        public class RollsAdapterViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
        {
            public ImageView ci { get; private set; }
            public TextView RollText { get; private set; }
            public TextView Collaborator { get; private set; }
            public TextView Description { get; private set; }
            public TextView Starts { get; private set; }
            public TextView Ends { get; private set; }

            public RollsAdapterViewHolder(View itemView, Action<RollsAdapterClickEventArgs> clickListener, Action<RollsAdapterClickEventArgs> longClickListener) : base(itemView)
            {
                // AdapterPosition is read when the click happens, so it reflects the row the
                // holder is bound to at that time.
                itemView.Click += (sender, e) => clickListener(new RollsAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
                itemView.LongClick += (sender, e) => longClickListener(new RollsAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
                ci = ItemView.FindViewById<ImageView>(Resource.Id.CircleImage);
                RollText = itemView.FindViewById<TextView>(Resource.Id.RollText);
                Description = itemView.FindViewById<TextView>(Resource.Id.RollDescription);
            }
        }
        /// <summary>
        /// Carries the clicked row's view and adapter position to ItemClick and ItemLongClick
        /// handlers.
        /// </summary>
        public class RollsAdapterClickEventArgs : EventArgs
        {
            public View View { get; set; }
            public int Position { get; set; }
        }
    }
}
