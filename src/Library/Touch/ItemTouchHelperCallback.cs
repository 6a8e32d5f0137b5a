/*
 * Connects RecyclerView's ItemTouchHelper to an ITemTouchHelperAdapter. It allows only vertical
 * dragging and passes each move, each completed move and each drag start on to the adapter, which
 * owns the list data and its reordering.
 */
using AndroidX.RecyclerView.Widget;

namespace AlsaTix.Library.Touch
{
    public class ItemTouchHelperCallback : ItemTouchHelper.Callback
    {
        readonly ITemTouchHelperAdapter _mAdapter;
        public ItemTouchHelperCallback(ITemTouchHelperAdapter adapter)
        {
            _mAdapter = adapter;
        }

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            const int dragFlags = ItemTouchHelper.Up | ItemTouchHelper.Down;
            // Swipe flags are 0, so user swipes never trigger OnSwiped.
            return ItemTouchHelper.Callback.MakeMovementFlags(dragFlags, 0);
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            // Refuses moves between rows of different view types. Returning true tells
            // ItemTouchHelper the adapter accepted the move, so it goes on to call OnMoved.
            if (viewHolder.ItemViewType != target.ItemViewType)
            {
                return false;
            }
            _mAdapter.OnItemMove(viewHolder.LayoutPosition, target.LayoutPosition);

            return true;
        }

        public override void OnMoved(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, int fromPos, RecyclerView.ViewHolder target, int toPos, int x, int y)
        {
            _mAdapter.OnMoved(recyclerView, viewHolder, fromPos, target, toPos, x, y);
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            // Passes the row's layout position for the adapter to remove.
            _mAdapter.OnItemDismiss(viewHolder.LayoutPosition);
        }

        public override void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
        {
            // Only the start of a drag is forwarded. The idle state at the drop and other action
            // states are not passed on.
            if (actionState == ItemTouchHelper.ActionStateDrag)
            {
                _mAdapter.OnSelectedChanged(viewHolder, actionState);
            }
        }
    }
}
