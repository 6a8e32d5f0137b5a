/*
 * Lets users reorder rows of an ITemTouchHelperAdapter by dragging, turning ItemTouchHelper's
 * callbacks into calls on that adapter by adapter position.
 */
using AndroidX.RecyclerView.Widget;
using AlsaTix.Library.Touch;

namespace AlsaTix.Library.Adapters
{
    public class RouteItemTouchHelperCallback : ItemTouchHelper.Callback
    {
        public RouteItemTouchHelperCallback(ITemTouchHelperAdapter adapter)
        {
            _mAdapter = adapter;
        }
        private readonly ITemTouchHelperAdapter _mAdapter;

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            // Drag works in all four directions. The swipe flags are 0, so ItemTouchHelper never
            // starts a swipe on these rows.
            int dragFlags = ItemTouchHelper.Up | ItemTouchHelper.Down | ItemTouchHelper.Left | ItemTouchHelper.Right;
            return MakeMovementFlags(dragFlags, 0);
        }
        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            // Rows of different view types are never swapped; returning false keeps the drag going
            // without moving anything.
            if (viewHolder.ItemViewType != target.ItemViewType)
            {
                return false;
            }

            _mAdapter.OnItemMove(viewHolder.AdapterPosition, target.AdapterPosition);

            return true;
        }
        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            _mAdapter.OnItemDismiss(viewHolder.AdapterPosition);
        }

        public override void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
        {
            switch (actionState)
            {
                case ItemTouchHelper.ActionStateIdle:
                    break;
                case ItemTouchHelper.ActionStateDrag:
                    break;
                case ItemTouchHelper.ActionStateSwipe:
                    break;
            }

            // Only the start of a drag is forwarded to the adapter; idle and swipe states are
            // ignored.
            if (actionState == ItemTouchHelper.ActionStateDrag)
            {
                _mAdapter.OnSelectedChanged(viewHolder, actionState);
            }
        }
    }
}
