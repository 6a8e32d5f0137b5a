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
using AlsaTix.Activities;
using AlsaTix.Data.Tables;


namespace AlsaTix.Fragments
{
    /// <summary>
    /// Adapter for reference-table entries. It supplies the touch-helper callbacks so rows can be
    /// dragged to swap places or swiped away.
    /// </summary>
    public class TableAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter, AlsaTix.Library.Touch.ITemTouchHelperAdapter, View.IOnLongClickListener, View.IOnDragListener
    {
        public event EventHandler<TableAdapterClickEventArgs> ItemClick;
        public event EventHandler<TableAdapterClickEventArgs> ItemLongClick;

        /// <summary>
        /// Kept public so click handlers can map an event's Position back to an entry. SetData
        /// swaps the whole list, so don't hold on to an old reference.
        /// </summary>
        public List<AlsaTix.Data.Templates.Auxiliary> items;
        private Context context;
        private readonly AlsaTix.Library.Touch.IOnStartDragListener _mDragStartListener;

        public TableAdapter(Context context, List<AlsaTix.Data.Templates.Auxiliary> data, AlsaTix.Library.Touch.IOnStartDragListener mDragStartListener)
        {
            this.items = data;
            _mDragStartListener = mDragStartListener;
            this.context = context;
        }


        //Create new views (invoked by the layout manager)
        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            //inflate the custom layout
            int rectangleID = Resource.Layout.RectangleAuxiliary;
            View itemView = LayoutInflater.From(parent.Context).Inflate(rectangleID, parent, false);
            TableAdapterViewHolder vh = new TableAdapterViewHolder(itemView, OnClick, OnLongClick);
            return vh;
        }
        public override int ItemCount
        {
            get
            {
                // A null list counts as empty so the RecyclerView can lay out before any data
                // arrives.
                if (object.Equals(items, null))
                {
                    return 0;
                }
                else
                {
                    return items.Count();
                }
            }
        }
        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder viewHolder, int position)
        {
            AlsaTix.Data.Templates.Auxiliary item = items[position];
            TableAdapterViewHolder holder = viewHolder as TableAdapterViewHolder;
            // When CODE is null, the counter is shown zero-padded to three digits instead, e.g.
            // Counter 7 shows as "007". A non-null CODE is cast to int, so any fraction is
            // dropped.
            holder.Code.Text = object.Equals(item.CODE, null) == true ? item.Counter.ToString().PadLeft(3, '0') : ((int)item.CODE).ToString();
            holder.Description.Text = item.DESCRIPTION;

            if (item.ENABLED == true)
            {
                // The checkbox image needs a Context to resolve. Without one the previous image
                // stays on the recycled view.
                if (object.Equals(context, null) == false)
                {
                    holder.Checked.SetImageDrawable(context.GetDrawable(Resource.Drawable.checkbox_selected));
                }
            }
            else
            {
                // Clearing the image matters because view holders are reused. Otherwise a disabled
                // row could show a stale tick.
                holder.Checked.SetImageDrawable(null);
            }
        }

        public void ClearData()
        {
            // This empties the same list object the caller passed in, not a copy.
            items.Clear();
            NotifyDataSetChanged();
        }
        public void SetData(List<AlsaTix.Data.Templates.Auxiliary> Data)
        {
            items = Data;
            NotifyDataSetChanged();
        }


        // event handler for item clicks in the card view
        void OnClick(TableAdapterClickEventArgs args)
        {
            ItemClick?.Invoke(this, args);
        }
        void OnLongClick(TableAdapterClickEventArgs args)
        {
            ItemLongClick?.Invoke(this, args);
        }


        /// <summary>
        /// The two entries swap places instead of shifting the items in between. Moving one step at
        /// a time, as drag callbacks usually do, gives the same result either way.
        /// </summary>
        public bool OnItemMove(int fromPosition, int toPosition)
        {
            var to = items[fromPosition];
            items[fromPosition] = items[toPosition];
            items[toPosition] = to;
            NotifyItemMoved(fromPosition, toPosition);
            return true;
        }
        public void OnItemDismiss(int position)
        {
            // The entry is removed by its reference, so a duplicate reference earlier in the list
            // would be removed in its place.
            var to = items[position];
            items.Remove(to);
            NotifyItemRemoved(position);
        }

        public void OnSelectedChanged(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder viewHolder, int actionState)
        {
            // This cast throws if the context is not a Root or the current fragment is not a
            // Table.
            Table touchFragment = (Table)((Root)this.context).mCurrentFragment;
        }

        public bool OnLongClick(View v)
        {
            return false;
        }

        public bool OnDrag(View v, DragEvent e)
        {
            return true;
        }

        public void OnMoved(AndroidX.RecyclerView.Widget.RecyclerView recyclerView, AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder viewHolder, int fromPos, AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder target, int toPos, int x, int y)
        {
        }
    }
    public class TableAdapterViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        public TextView Code { get; private set; }
        public TextView Description { get; private set; }
        public ImageView Checked { get; private set; }

        public TableAdapterViewHolder(View itemView, Action<TableAdapterClickEventArgs> clickListener, Action<TableAdapterClickEventArgs> longClickListener) : base(itemView)
        {
            // AdapterPosition is read when the click happens, not when the holder is built, so the
            // position stays correct after moves and removals.
            itemView.Click += (sender, e) => clickListener(new TableAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new TableAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            Code = itemView.FindViewById<TextView>(Resource.Id.Code);
            Description = itemView.FindViewById<TextView>(Resource.Id.Description);
            Checked = itemView.FindViewById<ImageView>(Resource.Id.Check);
        }
    }
    public class TableAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
