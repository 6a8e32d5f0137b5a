/*
 * Shows one row per daily AppSum in a RecyclerView and lets an ItemTouchHelper reorder or remove
 * rows. The constructor copies and sorts the incoming list, and OnCreateViewHolder inflates a row
 * whose six text views the view holder caches. OnBindViewHolder then writes the day and the five
 * counts of the item at that position. The list is shared state: SetData and ClearData replace or
 * empty it and refresh everything, while the touch callbacks swap or remove entries and send
 * matching fine-grained notifications so positions stay in step with the list.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using System;
using AlsaTix.Deliveries;
using AndroidX.CardView.Widget;
using System.Collections.Generic;
using System.Linq;
using AlsaTix.Fragments;
using AlsaTix.Activities;
using AlsaTix.Library.Touch;
using XamarinTextDrawable;
using Util = XamarinTextDrawable.Util;


namespace AlsaTix.Library.Adapters
{
    public class AppSumsAdapter : RecyclerView.Adapter, ITemTouchHelperAdapter
    {
        Context context;
        List<AppSum> items;
        private RecyclerView.ViewHolder _reOrderViewHolder;


        int selectedItemPosition;
        Util.ColorGenerator mColorGenerator = new Util.ColorGenerator().GetMaterialColor();
        XamarinTextDrawable.TextDrawable.IBuilder mDrawableBuilder;

        public AppSumsAdapter(Context context, List<AppSum> data)
        {
            this.context = context;
            // ToList makes a private copy ordered newest day first; ThenBy on the same key adds no
            // further ordering. A null data list throws here.
            items = data.OrderByDescending(x => x.Day).ThenBy(x => x.Day).ToList();
            mDrawableBuilder = new XamarinTextDrawable.TextDrawable.Builder().BeginConfig().WithBorder(0).EndConfig().Round();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(AlsaTix.Resource.Layout.rowappsum, parent, false);
            return new AppSumsAdapterViewHolder(itemView);
        }

        public override int ItemCount
        {
            get
            {
                if (items == null)
                    return 0;
                return items.Count;
            }
        }

        public AppSum item(int Position)
        {
            return items[Position];
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = items[position];

            var holder = viewHolder as AppSumsAdapterViewHolder;
            (viewHolder as AppSumsAdapterViewHolder).Day.Text = items[position].Day.ToString("dddd dd MMMM"); 
            holder.Apps.Text = items[position].Apps.ToString();
            holder.Receipts.Text = items[position].Receipts.ToString();
            holder.InComings.Text = items[position].Incoming.ToString();
            holder.Deliveries.Text = items[position].Deliveries.ToString();
            holder.Outgoings.Text = items[position].Outgoings.ToString();
        }

        public void ClearData()
        {
            items.Clear();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Stores the caller's list as it is, without the constructor's sort or copy, so later
        /// moves, dismissals and ClearData change that list too.
        /// </summary>
        public void SetData(List<AppSum> Data)
        {
            var Show = Settings.ShowPrinted;
            items = Data;
            NotifyDataSetChanged();
        }

        public DateTime LastChange()
        {
            return DateTime.MinValue;
        }

        /// <summary>
        /// Swaps the two entries. When from and to are neighbours, e.g. 3 and 4, this is the same
        /// as moving one entry past the other, which is what NotifyItemMoved announces. Returning
        /// true reports the move as applied.
        /// </summary>
        public bool OnItemMove(int fromPosition, int toPosition)
        {
            AppSum prev = items[fromPosition];

            items[fromPosition] = items[toPosition];
            items[toPosition] = prev;

            NotifyItemMoved(fromPosition, toPosition);
            return true;
        }

        public void OnItemDismiss(int position)
        {
            AppSum item = items[position];
            // Remove deletes the first entry equal to the one at position, and the removal is then
            // announced at the original position.
            items.Remove(item);
            NotifyItemRemoved(position);
        }

        public void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
        {
            // Requires the context to be a Root whose current fragment is an Apps; otherwise the
            // casts throw InvalidCastException.
            var t = ((Apps)((Root)context).mCurrentFragment);
        }

        public void OnMoved(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, int fromPos, RecyclerView.ViewHolder target, int toPos, int x, int y)
        {
        }

    }

    public class AppSumsAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView Day { get; private set; }
        public TextView Apps { get; private set; }
        public TextView Receipts { get; private set; }
        public TextView InComings { get; private set; }
        public TextView Deliveries { get; private set; }
        public TextView Outgoings { get; private set; }

        public AppSumsAdapterViewHolder(View itemView): base(itemView)
        {
            Day = itemView.FindViewById<TextView>(AlsaTix.Resource.Id.textViewDay);
            Apps = itemView.FindViewById<TextView>(AlsaTix.Resource.Id.textViewApps);
            Receipts = itemView.FindViewById<TextView>(AlsaTix.Resource.Id.textViewReceipts);
            InComings = itemView.FindViewById<TextView>(AlsaTix.Resource.Id.textViewIncoming);
            Deliveries = itemView.FindViewById<TextView>(AlsaTix.Resource.Id.textViewDeliveries);
            Outgoings = itemView.FindViewById<TextView>(AlsaTix.Resource.Id.textViewOutgoing);

        }
    }

    /// <summary>
    /// Carries the clicked row view and its adapter position for click handlers.
    /// </summary>
    public class AppSumsAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
