// Android stand-in: AndroidX.RecyclerView.Widget (lists that create and bind a row for every adapter item).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        readonly List<ViewHolder> holders = new List<ViewHolder>();
        readonly List<ItemDecoration> decorations = new List<ItemDecoration>();
        Adapter adapter;
        LayoutManager layout;
        bool fillPending;
        internal ItemTouchHelper TouchHelper;

        public RecyclerView(Context c) : base(c)
        {
        }

        public RecyclerView(Context c, IAttributeSet attrs) : base(c, attrs)
        {
        }

        public void SetAdapter(Adapter adapter)
        {
            this.adapter?.Observers.Remove(this);
            this.adapter = adapter;
            adapter?.Observers.Add(this);
            RequestFill();
        }

        public Adapter GetAdapter() => adapter;

        /// <summary>
        /// The layout manager is only stored and never read, so rows are not placed any differently
        /// for a grid or a linear manager, unlike AndroidX, where the manager positions and
        /// recycles the rows.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout) => this.layout = layout;

        /// <summary>
        /// Decorations are kept but GetItemOffsets and OnDraw are never called here, whereas
        /// AndroidX calls them on every layout and draw.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decor) => decorations.Add(decor);

        public ViewHolder FindViewHolderForAdapterPosition(int position) => holders.FirstOrDefault(h => h.AdapterPosition == position);

        public int GetChildAdapterPosition(View child) => holders.FirstOrDefault(h => h.ItemView == child)?.AdapterPosition ?? -1;

        // Rows are laid out on a later turn of the UI queue, as after requestLayout().
        internal void RequestFill()
        {
            if (fillPending)
            {
                return;
            }
            fillPending = true;
            StandIn.Device.Post(() =>
            {
                fillPending = false;
                Fill();
            });
        }

        // Every item gets a row: a holder of its view type, reused when one is free, bound to the item.
        void Fill()
        {
            var free = holders.ToList();
            holders.ForEach(h => h.Position = -1);
            holders.Clear();
            RemoveAllViews();
            // All ItemCount items are bound, however many there are, unlike AndroidX, which binds
            // only the rows that fit on screen plus a small cache.
            for (var i = 0; i < (adapter?.ItemCount ?? 0); i++)
            {
                var type = adapter.GetItemViewType(i);
                var holder = free.FirstOrDefault(h => h.ItemViewType == type);
                if (holder != null)
                {
                    free.Remove(holder);
                }
                else
                {
                    holder = adapter.OnCreateViewHolder(this, type);
                    holder.ItemViewType = type;
                }
                holder.Position = i;
                adapter.OnBindViewHolder(holder, i);
                holders.Add(holder);
                AddView(holder.ItemView);
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Observers = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public virtual int GetItemViewType(int position) => 0;

            void Changed() => Observers.ForEach(r => r.RequestFill());

            public void NotifyDataSetChanged() => Changed();

            /// <summary>
            /// Moves and removals rebind the whole list on a later turn, as NotifyDataSetChanged
            /// does, with no animation and no shift of positions beforehand.
            /// </summary>
            public void NotifyItemMoved(int fromPosition, int toPosition) => Changed();

            public void NotifyItemRemoved(int position) => Changed();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            internal int Position = -1;

            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new ArgumentException("itemView may not be null");
            }

            public View ItemView { get; set; }

            public int ItemViewType { get; internal set; }

            public int AdapterPosition => Position;

            public int LayoutPosition => Position;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Android.Graphics.Rect outRect, View view, RecyclerView parent, State state)
            {
            }

            public virtual void OnDraw(Android.Graphics.Canvas c, RecyclerView parent, State state)
            {
            }
        }

        public class State : Java.Lang.Object
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context)
        {
        }
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context)
        {
            SpanCount = spanCount;
        }

        public int SpanCount { get; }
    }

    public class ItemTouchHelper : RecyclerView.ItemDecoration
    {
        public const int ActionStateIdle = 0;
        public const int ActionStateSwipe = 1;
        public const int ActionStateDrag = 2;
        public const int Up = 1;
        public const int Down = 2;
        public const int Left = 4;
        public const int Right = 8;
        readonly Callback callback;
        RecyclerView recycler;

        public ItemTouchHelper(Callback callback)
        {
            this.callback = callback;
        }

        public void AttachToRecyclerView(RecyclerView recyclerView)
        {
            recycler = recyclerView;
            recyclerView.TouchHelper = this;
        }

        // The user drags row from onto row to: the callback is asked for drag flags, then moves the row one place
        // at a time (OnMove, OnMoved), then the row is dropped.
        internal void Drag(int from, int to)
        {
            var holder = recycler.FindViewHolderForAdapterPosition(from) ?? throw new ArgumentException("No row " + from);
            var flags = callback.GetMovementFlags(recycler, holder) >> 16;
            if ((flags & (from < to ? Down : Up)) == 0)
            {
                throw new InvalidOperationException("Row " + from + " cannot be dragged that way");
            }
            callback.OnSelectedChanged(holder, ActionStateDrag);
            for (var at = from; at != to; at += Math.Sign(to - from))
            {
                var target = recycler.FindViewHolderForAdapterPosition(at + Math.Sign(to - from));
                if (target == null || !callback.OnMove(recycler, holder, target))
                {
                    break;
                }
                target.Position = at;
                holder.Position = at + Math.Sign(to - from);
                callback.OnMoved(recycler, holder, at, target, holder.Position, 0, 0);
            }
            callback.OnSelectedChanged(null, ActionStateIdle);
        }

        /// <summary>
        /// This only reports the drag state to the callback: no row moves and the drag flags are
        /// not checked, unlike AndroidX, which starts following the touch.
        /// </summary>
        public void StartDrag(RecyclerView.ViewHolder viewHolder) => callback.OnSelectedChanged(viewHolder, ActionStateDrag);

        public abstract class Callback : Java.Lang.Object
        {
            public static int MakeMovementFlags(int dragFlags, int swipeFlags) => (swipeFlags | dragFlags) | swipeFlags << 8 | dragFlags << 16;

            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);

            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);

            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);

            public virtual void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
            {
            }

            public virtual void OnMoved(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, int fromPos, RecyclerView.ViewHolder target, int toPos, int x, int y)
            {
            }
        }
    }
}
