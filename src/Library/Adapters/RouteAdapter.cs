/*
 * Shows a list of RouteDays in a RecyclerView, one row per day with its formatted date and its
 * Apps value. Each view holder gets the adapter's private OnClick and OnLongClick methods. Its
 * click handlers wrap the row view and the row's current position in DailyAdapterClickEventArgs
 * and call back into the adapter, which raises ItemClick or ItemLongClick when something has
 * subscribed. SetData replaces the list and ClearData empties it, and both trigger a full rebind.
 */
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using View = Android.Views.View;
using System;
using System.Collections.Generic;
using AlsaTix.Deliveries;
using Android.Print;
using AlsaTix.Data.Tables;
using AlsaTix.Library.Data;
using AlsaTix.HelperClasses;

namespace AlsaTix.Library.Adapters
{
    class RouteAdapter : RecyclerView.Adapter
    {
        public event EventHandler<DailyAdapterClickEventArgs> ItemClick;
        public event EventHandler<DailyAdapterClickEventArgs> ItemLongClick;
        List<RouteDays> items;

        /// <summary>
        /// Stores the caller's list reference, not a copy, so ClearData later empties the caller's
        /// list as well.
        /// </summary>
        public RouteAdapter(List<RouteDays> data) { items = data; }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            int ResourceId = Resource.Layout.list_route_row_custom;
            // Passing parent supplies the row's layout params, and attachToRoot false leaves
            // attaching the row to the RecyclerView.
            return new RouteAdapterViewHolder(LayoutInflater.From(parent.Context).Inflate(ResourceId, parent, false), OnClick, OnLongClick);
        }

        public override int ItemCount
        {
            get
            {
                // A null list, from the constructor or SetData, is shown as an empty list instead
                // of failing.
                if (Object.Equals(items, null))
                {
                    return 0;
                }
                return items.Count;
            }
        }

        void OnClick(DailyAdapterClickEventArgs args)
        {
            if (ItemClick != null)
            {
                ItemClick(this, args);
            }
        }

        void OnLongClick(DailyAdapterClickEventArgs args)
        {
            if (ItemLongClick != null)
            {
                ItemLongClick(this, args);
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = items[position];
            // The title shows the full weekday name, two-digit day, full month name and four-digit
            // year, in the current culture's language.
            var VH = viewHolder as RouteAdapterViewHolder;

            ((RouteAdapterViewHolder)viewHolder).Title.Text = items[position].DoDate.ToString("dddd dd MMMM yyyy");
            VH.Caption.Text = items[position].Apps.ToString();
        }

        // Clean all elements of the recycler
        public void ClearData()
        {
            items.Clear();
            NotifyDataSetChanged();
        }

        public void SetData(List<RouteDays> Data)
        {
            items = Data;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Returns the row's RouteDays at the given position, and throws for a position outside the
        /// list.
        /// </summary>
        public RouteDays item(int Position)
        {
            return items[Position];
        }


    }

    public class RouteAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView Title
        {
            get;
            private set;
        }

        public TextView Caption
        {
            get;
            private set;
        }

        public RouteAdapterViewHolder(View itemView, Action<DailyAdapterClickEventArgs> clickListener, Action<DailyAdapterClickEventArgs> longClickListener) : base(itemView)
        {
            // AdapterPosition is read when the click happens, not at creation, so it follows rows
            // that moved after binding; it is -1 when the holder no longer has a position.
            itemView.Click += (sender, e) =>
            {
                clickListener(new DailyAdapterClickEventArgs()
                {
                    View = itemView,
                    Position = AdapterPosition
                });
            };

            itemView.LongClick += (sender, e) =>
            {
                longClickListener(new DailyAdapterClickEventArgs()
                {
                    View = itemView,
                    Position = AdapterPosition
                });
            };

            Title = itemView.FindViewById<TextView>(Resource.Id.txtTitle);
            Caption = itemView.FindViewById<TextView>(Resource.Id.txtCaption);
        }
    }

    /// <summary>
    /// Carries the tapped row view and its adapter position to ItemClick and ItemLongClick
    /// subscribers.
    /// </summary>
    public class DailyAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
