/*
 * Supplies carpet rows to a RecyclerView. Each row's view is inflated from the PayerRow layout and
 * wrapped in a holder that turns taps and long presses into the adapter's ItemClick and
 * ItemLongClick events. Binding splits a 12-character OID string into year, collaborator and code
 * fields. It also fills in the category and shelf descriptions and the dimensions. SetData and
 * ClearData change the list and then notify the view so every row is bound again.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using XamarinTextDrawable.Util;
using XamarinTextDrawable.TextDrawable;
using Xamarin.Essentials;
using AlsaTix.Data.Tables;
using AlsaTix.Deliveries;

namespace AlsaTix.Library.Adapters {
    public class CarpetsAdapter : RecyclerView.Adapter {
        public event EventHandler<CarpetsAdapterClickEventArgs> ItemClick;
        public event EventHandler<CarpetsAdapterClickEventArgs> ItemLongClick;
        /// <summary>
        /// The list is kept by reference, so ClearData empties the same list object the caller
        /// passed in.
        /// </summary>
        List<Carpet> items;
        IBuilder mDrawableBuilder;

        ColorGenerator mColorGenerator = new ColorGenerator().GetMaterialColor();
        /// <summary>
        /// Caches one random material colour per upper-cased letter for GetLetterColor.
        /// </summary>
        Dictionary<string, int> MyColors = new Dictionary<string, int>();

        public CarpetsAdapter(List<Carpet> data) {
            
            items = data;
            mDrawableBuilder = new XamarinTextDrawable.TextDrawable.Builder().BeginConfig().WithBorder(0).EndConfig().Round();
        }

        // Create new views (invoked by the layout manager)
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent,
           int viewType) { 
            
            int resId = Resource.Layout.PayerRow;
            View itemView = LayoutInflater.From(parent.Context).
                   Inflate(resId, parent, false);
            // Passing OnClick and OnLongClick lets every holder raise the adapter's events without
            // holding a reference to the adapter.
            return new CarpetsAdapterViewHolder(itemView, OnClick, OnLongClick);
        }


        public override int ItemCount {
            get {
                // A null list reports zero rows, so the RecyclerView shows nothing instead of
                // throwing.
                if (object.Equals(items, null)) { 

                    return 0; 
                }
                return items.Count;
        }
        }
        public Carpet item(int Position) {
            // There is no bounds check; a position outside the list throws.
            return items[Position];
        }

        // Raises the item click event
        void OnClick(CarpetsAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);
        void OnLongClick(CarpetsAdapterClickEventArgs args) => ItemLongClick?.Invoke(this, args);

        // Replace the contents of a view (invoked by the layout manager)
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position) {

            var item = items[position];

            // The as-cast gives null for a holder of another type, and the assignments below would
            // then throw.
            var holder = viewHolder as CarpetsAdapterViewHolder;

            string strYear = null;
            string strCollaborator = null;
            string code = null;

            if (!object.Equals(item, null)) { 

                // The OID string is split only when it is exactly 12 characters. For example,
                // "202301712345" gives year "2023", collaborator "017" and code "12345".
                if (item.OID.ToString().Length == 12) { 

                        strYear = item.OID.ToString().Substring(0, 4);
                        strCollaborator = item.OID.ToString().Substring(4, 3);
                        code = item.OID.ToString().Substring(7, 5);
                }
            }

            // Otherwise all three stay null, which blanks any text left on a recycled row.
            holder.Year.Text = strYear;
            holder.Collaborator.Text = strCollaborator;
            holder.Code.Text = code;
            // A null item, or a null Category or Shelf, leaves the text blank.
            holder.Category.Text = item?.Category?.Description;
            holder.Shelf.Text = item?.Shelf?.Description;

            // N uses the culture's default decimals, so 2.5 and 1.2 usually show as "2.50 x 1.20".
            // A null item formats both slots as empty strings, giving " x ".
            holder.Dims.Text = string.Format("{0:N} x {1:N}",item?.Length,item?.Width);

        }

        /// <summary>
        /// The first request for a letter draws a random colour and stores it under the upper-case
        /// key; later requests reuse it, so "a" and "A" share a colour.
        /// </summary>
        private int GetLetterColor(string letter) {
            int color = 0;
            if (MyColors.ContainsKey(letter.ToUpper()))
                return MyColors[letter.ToUpper()];

            color = mColorGenerator.GetRandomColor();
            MyColors.Add(letter.ToUpper(), color);
            return color;
        }


        string FirstLetter(int position) {

            return " ";
        }
        public void ClearData() {
            items.Clear();
            NotifyDataSetChanged();
        }
        public void SetData(List<Carpet> Data) {
            items = Data;
            NotifyDataSetChanged();
        }


        public DateTime LastChange() {
            return DateTime.MinValue;
        }
    }


    /// <summary>
    /// Holds the row's text views, looked up once per inflated view so binding does not search the
    /// layout again.
    /// </summary>
    public class CarpetsAdapterViewHolder : RecyclerView.ViewHolder {

        public TextView Year {get;private set;}
        public TextView Code { get; private set; }
        public TextView Collaborator { get; private set; }
        public TextView Category { get; private set; }
        public TextView Shelf { get; private set; }
        public TextView Dims { get; private set; }

        public CarpetsAdapterViewHolder(View itemView, Action<CarpetsAdapterClickEventArgs> clickListener, Action<CarpetsAdapterClickEventArgs> longClickListener) : base(itemView) {

            // AdapterPosition is read when the tap happens, so the event reports the row's current
            // position rather than the one it had when bound.
            itemView.Click += (sender, e) => clickListener(new CarpetsAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new CarpetsAdapterClickEventArgs { View = itemView, Position = AdapterPosition });

            // The date and Mounting view ids back Year and Code; ItemView and itemView are the
            // same view.
            Year = ItemView.FindViewById<TextView>(Resource.Id.date);
            Collaborator = itemView.FindViewById<TextView>(Resource.Id.Collaborator);
            Code = itemView.FindViewById<TextView>(Resource.Id.Mounting);
            Category = itemView.FindViewById<TextView>(Resource.Id.Category);
            Shelf = itemView.FindViewById<TextView>(Resource.Id.Shelf);

            Dims = ItemView.FindViewById<TextView>(Resource.Id.Dims);
        }
    }

    /// <summary>
    /// Carries the tapped row view and its adapter position to ItemClick and ItemLongClick
    /// handlers.
    /// </summary>
    public class CarpetsAdapterClickEventArgs : EventArgs {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
