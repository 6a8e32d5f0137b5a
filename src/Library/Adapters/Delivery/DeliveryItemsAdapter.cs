/*
 * Binds a list of Outgoing deliveries to RecyclerView rows. SetData keeps the caller's list and
 * rebinds; ClearData empties that same list in place, and Refresh does so and then rebinds. Each
 * row splits the carpet's OID into year, collaborator and code, numbers the row from one and shows
 * the category description. Holders report taps and long presses through callbacks that raise the
 * adapter's public events, with the adapter as sender.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.App;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;

using AlsaTix.Data.Tables;

using Carpet = AlsaTix.Deliveries.Outgoing;
using Category = AlsaTix.Deliveries.Categorie;

using static Android.Icu.Text.ListFormatter;

using static Android.Icu.Text.CaseMap;
using static AndroidX.AppCompat.App.ActionBarDrawerToggle;
using System.Collections.Generic;

namespace AlsaTix.Library.Adapters.Delivery
{
    public class DeliveryItemsAdapter : RecyclerView.Adapter
    {
        public event EventHandler<DeliveryItemsAdapterClickEventArgs> ItemClick;
        public event EventHandler<DeliveryItemsAdapterClickEventArgs> ItemLongClick;

        public event EventHandler<DeliveryItemsButtonClickEventArgs> ButtonClick;

        private AlsaTix.Data.Tables.Categorie category;
        private AlsaTix.Data.Tables.Appointment app;
        /// <summary>
        /// Starts empty, so ItemCount is 0 until SetData runs.
        /// </summary>
        private List<AlsaTix.Deliveries.Outgoing> items = new List<Deliveries.Outgoing>();

        public DeliveryItemsAdapter()
        {
        }

        public List<Carpet> Data
        {
            get { return items; }
        }

        public void ClearData()
        {
            // Guards against a null list passed to SetData; clearing does not notify, and Refresh
            // adds that step.
            if (object.Equals(items, null) == false)
            {
                items.Clear();
            }
        }

        public void SetData(List<Carpet> Data)
        {
            // The reference is kept, not copied, so changes the caller makes to the list, and
            // ClearData here, affect both.
            items = Data;
            NotifyDataSetChanged();
        }

        public void Refresh()
        {
            ClearData();
            NotifyDataSetChanged();
        }


        // Create new views (invoked by the layout manager)
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var id = Helper.Layouts.AppoMainName;
            //Setup the view
            View itemView = LayoutInflater.From(parent.Context).Inflate(id, parent, false);
            return new DeliveryItemsAdapterViewHolder(itemView, OnClick, OnLongClick, OnButtonClick);
        }

        // Replace the contents of a view (invoked by the layout manager)
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = items[position];

            // Replace the contents of the view with that element
            var holder = viewHolder as DeliveryItemsAdapterViewHolder;

            string Year = null;
            string Collaborator = null;
            string Code = null;

            if (object.Equals(item.Carpet, null) == false)
            {
                // Only a 12-character OID is split: "202401712345" gives Year "2024", Collaborator
                // "017" and Code "12345"; any other length leaves all three null.
                if (item.Carpet.OID.ToString().Length == 12)
                {
                    Year = item.Carpet.OID.ToString().Substring(0, 4);
                    Collaborator = item.Carpet.OID.ToString().Substring(4, 3);
                    Code = item.Carpet.OID.ToString().Substring(7, 5);
                }
            }
            // Null is assigned too, which clears text a recycled holder kept from an earlier row.
            holder.Year.Text = Year;
            holder.Clbr.Text = Collaborator;
            holder.Code.Text = Code;
            // Position 0 shows "1".
            holder.Counter.Text = (position + 1).ToString();

            // Short-circuit evaluation keeps a null Carpet from reaching Category; an empty
            // category OID also shows "--".
            if (object.Equals(item.Carpet, null) || item.Carpet.Category.OID == Guid.Empty)
            {
                holder.Quality.Text = "--";
            }
            else
            {
                holder.Quality.Text = item.Carpet.Category.Description;
            }
        }

        public override int ItemCount
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Null-conditional, so a press with no subscriber does nothing.
        /// </summary>
        void OnClick(DeliveryItemsAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);
        void OnLongClick(DeliveryItemsAdapterClickEventArgs args) => ItemLongClick?.Invoke(this, args);

        void OnButtonClick(DeliveryItemsButtonClickEventArgs args) => ButtonClick?.Invoke(this, args);
    }
}
