/*
 * Lists every item of one appointment and holds the row-filling code that ItemsPerCategoryAdapter
 * also uses. The items are read into dataset once at construction and again on Refresh. Clicks on
 * a row go from MatchViewHolder straight out through ItemClick and ItemLongClick, carrying the
 * holder's own arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using AlsaTix.Data.Tables;

namespace AlsaTix.Library.Adapters.Receipts
{
    /// <summary>
    /// Lists every item of one appointment, ordered by carpet code, in MatchViewHolder rows.
    /// </summary>
    public class RecyclerViewAdapter : RecyclerView.Adapter
    {
        public event EventHandler<RecyclerViewClickEventArgs> ItemClick;
        public event EventHandler<RecyclerViewClickEventArgs> ItemLongClick;

        Appointment app;
        public List<Incoming> dataset;

        public RecyclerViewAdapter(Activity context, Appointment app)
        {
            this.app = app;
            dataset = Items();
        }

        List<Incoming> Items()
        {
            // The filter runs in SQLite and the sort runs in memory after ToList; items without a
            // code (Carpet 0) come first.
            return Helper.dbHelper.db.Table<Incoming>().Where(i => i.Appointment == app.OID).ToList().OrderBy(i => i.Carpet).ToList();
        }

        /// <summary>
        /// Reads the appointment's items again and redraws the list.
        /// </summary>
        public void Refresh()
        {
            dataset = Items();
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Helper.Layouts.AppoMainName, parent, false);
            return new MatchViewHolder(itemView, OnClick, OnLongClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            Bind((MatchViewHolder)viewHolder, dataset[position], position);
        }

        /// <summary>
        /// Fills a row from one item: the 12-digit code split 4 + 3 + 5 (blank while the item has
        /// no code), the row number from 1 and the descriptions of its references.
        /// </summary>
        internal static void Bind(MatchViewHolder holder, Incoming item, int position)
        {
            // Example: Carpet 123456789 pads to 000123456789 and shows as 0001 / 234 / 56789. A
            // value longer than 12 digits is not padded, so the three parts cover only its first
            // 12 digits.
            string code = item.Carpet == 0 ? "" : item.Carpet.ToString().PadLeft(12, '0');
            holder.Year.Text = code == "" ? "" : code.Substring(0, 4);
            holder.Clbr.Text = code == "" ? "" : code.Substring(4, 3);
            holder.Code.Text = code == "" ? "" : code.Substring(7, 5);
            holder.Counter.Text = (position + 1).ToString();
            // An id missing from the cached lists gives "--" for the category and an empty text
            // for quality, size or service. An empty Guid gives "--" only for the size.
            holder.Category.Text = Helper.dbHelper.Categories.FirstOrDefault(c => c.OID == item.Category)?.DESCRIPTION ?? "--";
            holder.Quality.Text = item.Quality == Guid.Empty ? "" : Helper.dbHelper.Qualities.FirstOrDefault(q => q.OID == item.Quality)?.DESCRIPTION;
            holder.Size.Text = item.Size == Guid.Empty ? "--" : Helper.dbHelper.Sizes.FirstOrDefault(s => s.OID == item.Size)?.DESCRIPTION;
            holder.Basics.Text = item.Service == Guid.Empty ? "" : Helper.dbHelper.Services.FirstOrDefault(s => s.OID == item.Service)?.DESCRIPTION;
            holder.Repairs.Text = string.IsNullOrEmpty(item.Repairs) ? "" : Helper.dbHelper.GetRepairs(item.Repairs, false);
        }

        public override int ItemCount
        {
            get { return dataset.Count; }
        }

        /// <summary>
        /// The arguments pass through unchanged, so Position is an index into dataset.
        /// </summary>
        void OnClick(RecyclerViewClickEventArgs args) => ItemClick?.Invoke(this, args);
        void OnLongClick(RecyclerViewClickEventArgs args) => ItemLongClick?.Invoke(this, args);
    }
}
