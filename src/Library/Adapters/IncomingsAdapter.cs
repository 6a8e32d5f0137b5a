/*
 * Supplies incoming records to a RecyclerView using the PayerRow layout. When a row is bound, its
 * numeric Carpet value is split into year, collaborator and code text. Its Category id is looked
 * up in the SQLite Categorie table to show a description. Holders forward taps and long presses,
 * with the current adapter position, to ItemClick and ItemLongClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using AlsaTix.Data.Tables;
using XamarinTextDrawable.Util;
using XamarinTextDrawable.TextDrawable;
using Xamarin.Essentials;

namespace AlsaTix.Library.Adapters {
    public class IncomingsAdapter : RecyclerView.Adapter {
        public event EventHandler<IncomingsAdapterClickEventArgs> ItemClick;
        public event EventHandler<IncomingsAdapterClickEventArgs> ItemLongClick;
        public List<Incoming> items;
        private IBuilder mDrawableBuilder;

        private ColorGenerator mColorGenerator = new ColorGenerator().GetMaterialColor();
        /// <summary>
        /// Being protected internal, the adapter can only be created within this assembly or by a
        /// derived class.
        /// </summary>
        protected internal IncomingsAdapter(List<Incoming> data) {
            items = data;
            mDrawableBuilder = new XamarinTextDrawable.TextDrawable.Builder().BeginConfig().WithBorder(0).EndConfig().Round();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent,
           int viewType) {
            // Uses the same row layout as the carpets list, so the view ids found by the holder
            // come from PayerRow.
            int resId = Resource.Layout.PayerRow;
            View itemView = LayoutInflater.From(parent.Context).
                   Inflate(resId, parent, false);
            return new IncomingsAdapterViewHolder(itemView, OnClick, OnLongClick);
        }

        public override int ItemCount {
            get {
                // A null list reports zero rows instead of throwing.
                if (object.Equals(items, null)) {

                    return 0;
                }
                return items.Count;
            }
        }

        public Incoming item(int Position) {
            return items[Position];
        }

        // Raises the item click event
        private void OnClick(IncomingsAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);

        private void OnLongClick(IncomingsAdapterClickEventArgs args) => ItemLongClick?.Invoke(this, args);

        // Replace the contents of a view (invoked by the layout manager)
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position) {
            var item = items[position];

            var holder = viewHolder as IncomingsAdapterViewHolder;

            // A Carpet value of 0 shows "0" in each field instead of being split.
            if (item.Carpet != 0) {
                // Each view is checked for null. Collaborator is never looked up by the holder, so
                // its branch is always skipped.
                if (!Equals(holder.Year, null)) {

                    // The value must have at least 12 digits or Substring throws. For example,
                    // 202301712345 gives "2023", "017" and "12345".
                    holder.Year.Text = item.Carpet.ToString().Substring(0,4);
                }
                if (!Equals(holder.Collaborator, null)) {
                    holder.Collaborator.Text = item.Carpet.ToString().Substring(4,3);
                }
                if (!Equals(holder.Code, null)) {
                    holder.Code.Text = item.Carpet.ToString().Substring(7, 5);
                }
            }
            else {
                if (!Equals(holder.Year, null)) {

                    holder.Year.Text = "0";
                }
                if (!Equals(holder.Collaborator, null)) {
                    holder.Collaborator.Text = "0";
                }
                if (!Equals(holder.Code, null)) {
                    holder.Code.Text = "0";
                }

            }
            // Runs one database query each time a row is bound, taking the first category whose
            // OID matches the item's Category.
            var c = (from x in Helper.dbHelper.db.Table<Categorie>() where x.OID == item.Category select x).FirstOrDefault();
            if (!Equals(c, null)) {
                holder.Category.Text = c.DESCRIPTION;
            }
            else {
                // "--" replaces any description left on a recycled row when no category matches.
                holder.Category.Text = "--";
            }
        }

        public void ClearData() {
            // Clears the list object the caller passed in, then rebinds.
            items.Clear();
            NotifyDataSetChanged();
        }

        public void SetData(List<Incoming> Data) {
            items = Data;
            NotifyDataSetChanged();
        }
    }

    public class IncomingsAdapterViewHolder : RecyclerView.ViewHolder {
        public TextView Year { get; private set; }

        public TextView Collaborator { get; private set; }

        public TextView Code { get; private set; }

        public TextView Category { get; private set; }

        public Incoming Carpet {

            get {

                if (!Object.Equals(_Incoming, null)) {
                    return null;
                }
                return null; 
            } 
        }

        private Customer _Incoming;

        /// <summary>
        /// Finds the row's views once per inflated view and wires taps to the adapter's listeners.
        /// </summary>
        public IncomingsAdapterViewHolder(View itemView, Action<IncomingsAdapterClickEventArgs> clickListener, Action<IncomingsAdapterClickEventArgs> longClickListener) : base(itemView) {
            itemView.Click += (sender, e) => clickListener(new IncomingsAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new IncomingsAdapterClickEventArgs { View = itemView, Position = AdapterPosition });

            // Only Year, Code and Category are looked up, from the date, Mounting and Category
            // ids.
            Year = itemView.FindViewById<TextView>(Resource.Id.date);
            Code = itemView.FindViewById<TextView>(Resource.Id.Mounting);
            Category = itemView.FindViewById<TextView>(Resource.Id.Category);
        }
    }

    /// <summary>
    /// Carries the tapped view and its adapter position to the adapter's click handlers.
    /// </summary>
    public class IncomingsAdapterClickEventArgs : EventArgs {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
