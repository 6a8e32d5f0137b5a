/*
 * Shows Carpet items as rows with the year and code taken from the item's OID text, and with its
 * category and shelf descriptions. The list starts empty; SetData replaces it and ClearData
 * empties it, and both rebind every row.
 */
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using View = Android.Views.View;
using System;
using System.Collections.Generic;
using Android.Content;
using AlsaTix.Deliveries;

namespace AlsaTix.Library.Adapters
{
    public class RouteItemsAdapter : RecyclerView.Adapter
    {

        Context context;
        /// <summary>
        /// The list is public, so outside code that changes it has to call a Notify method itself.
        /// </summary>
        public List<Carpet> items;

        public RouteItemsAdapter(Context context)
        {
            this.context = context;
            items = new List<Carpet>();
        }

        public void SetData(List<Carpet> Data)
        {
            // The caller's list is kept by reference, so a later ClearData empties it too. A null
            // list shows no rows.
            items = Data;
            NotifyDataSetChanged();
        }

        // Clean all elements of the recycler
        public void ClearData()
        {
            items?.Clear();
            NotifyDataSetChanged();
        }

        public override int ItemCount
        {
            get
            {
                if (Object.Equals(items, null))
                {
                    return 0;
                }
                return items.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            Carpet item = items[position];
            var VH = viewHolder as RouteItemsAdapterViewHolder;

            string CarpetYear = null;
            string CarpetCode = null;

            if (!Object.Equals(item, null))
            {
                // Only a 12-character OID text is split: characters 0–3 give the year, 4–6 a board
                // number that isn't shown, and 7–11 the code. For example, "ABCDEFGHIJKL" gives
                // year "ABCD" and code "HIJKL". Any other length leaves both fields blank.
                if (item.OID.ToString().Length == 12)
                {
                    CarpetYear = item.OID.ToString().Substring(0, 4);
                    string BoardNumber = item.OID.ToString().Substring(4, 3);
                    CarpetCode = item.OID.ToString().Substring(7, 5);
                }
            }

            VH.Year.Text = CarpetYear;
            VH.Code.Text = CarpetCode;
            // A null item, or a null Category or Shelf, leaves the text blank.
            VH.Category.Text = item?.Category?.Description;
            VH.Shelf.Text = item?.Shelf?.Description;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            int ResourceId = Resource.Layout.list_items_row_custom;
            return new RouteItemsAdapterViewHolder(LayoutInflater.From(parent.Context).Inflate(ResourceId, parent, false));
        }
    }

    /// <summary>
    /// Finds the four row text views once, so binding only assigns their text.
    /// </summary>
    class RouteItemsAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView Year, Code, Category, Shelf;

        public RouteItemsAdapterViewHolder(View itemView) : base(itemView)
        {
            Year = base.ItemView.FindViewById<TextView>(Resource.Id.txtYear);
            Code = itemView.FindViewById<TextView>(Resource.Id.txtCode);
            Category = itemView.FindViewById<TextView>(Resource.Id.txtCategory);
            Shelf = itemView.FindViewById<TextView>(Resource.Id.txtShelf);
        }
    }
}
