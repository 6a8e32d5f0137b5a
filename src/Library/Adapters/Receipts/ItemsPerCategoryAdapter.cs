/*
 * Feeds a RecyclerView with the items of one appointment that fall in one category. The
 * constructor reads them from the local database into Data, each row is filled by
 * RecyclerViewAdapter.Bind so it looks like a row of the full item list, and taps are raised again
 * as this adapter's own events. Data is a snapshot, not a live query, so Refresh must be called
 * after an item is added or changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using AlsaTix.Data.Tables;

namespace AlsaTix.Library.Adapters.Receipts
{
    /// <summary>
    /// Lists the items of one appointment that belong to one category, in the order they were
    /// added.
    /// </summary>
    public class ItemsPerCategoryAdapter : RecyclerView.Adapter
    {
        public event EventHandler<ItemsPerCategoryAdapterClickEventArgs> ItemClick;
        public event EventHandler<ItemsPerCategoryAdapterClickEventArgs> ItemLongClick;

        /// <summary>
        /// Both must be non-null; their OIDs are read on every query, not only at construction.
        /// </summary>
        Appointment app;
        Categorie category;

        public ItemsPerCategoryAdapter(Appointment app, Categorie category)
        {
            this.app = app;
            this.category = category;
            Data = Items();
        }

        public IList<Incoming> Data { get; private set; }

        IList<Incoming> Items()
        {
            return Helper.dbHelper.db.Table<Incoming>().Where(i => i.Appointment == app.OID && i.Category == category.OID).ToList();
        }

        /// <summary>
        /// Reads the items again, e.g. after one was added or changed, and redraws the grid.
        /// </summary>
        public void Refresh()
        {
            Data = Items();
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Helper.Layouts.AppoMainName, parent, false);
            // The holder's click arguments are copied into this adapter's own event type, so
            // listeners get this adapter as sender and a Position that indexes Data.
            return new MatchViewHolder(itemView,
                args => ItemClick?.Invoke(this, new ItemsPerCategoryAdapterClickEventArgs { View = args.View, Position = args.Position }),
                args => ItemLongClick?.Invoke(this, new ItemsPerCategoryAdapterClickEventArgs { View = args.View, Position = args.Position }));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            // The counter shown is position + 1 within this category, not within the whole
            // appointment.
            RecyclerViewAdapter.Bind((MatchViewHolder)viewHolder, Data[position], position);
        }

        public override int ItemCount
        {
            get { return Data.Count; }
        }
    }

    public class ItemsPerCategoryAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
