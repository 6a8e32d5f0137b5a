/*
 * Connects an ItemTouchHelper to any adapter implementing ITemTouchHelperAdapter. Drags in all
 * four directions are forwarded as position moves, swipes as dismissals, and the start of a drag
 * as a selection change.
 */
using AndroidX.RecyclerView.Widget;
using AlsaTix.Library.Touch;


namespace AlsaTix.Library.Adapters
{
    public class AppSumsItemTouchHelperCallback : ItemTouchHelper.Callback
    {
        readonly ITemTouchHelperAdapter _mAdapter;
        public AppSumsItemTouchHelperCallback(ITemTouchHelperAdapter adapter)
        {
            _mAdapter = adapter;
        }

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            // The swipe flags are 0, so ItemTouchHelper starts no swipes and OnSwiped is not
            // reached from user gestures.
            return MakeMovementFlags(ItemTouchHelper.Up | ItemTouchHelper.Down
                | ItemTouchHelper.Right | ItemTouchHelper.Left, 0);
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            // Rows of different view types are never swapped; returning false leaves the dragged
            // row where it is.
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
                case ItemTouchHelper.ActionStateSwipe:
                    break;
                case ItemTouchHelper.ActionStateDrag:
                    break;
                case ItemTouchHelper.ActionStateIdle:
                    break;
            }

            // Only the drag state is passed on; swipe and idle changes never reach the adapter.
            if (actionState == ItemTouchHelper.ActionStateDrag)
            {
                _mAdapter.OnSelectedChanged(viewHolder, actionState);
            }
        }
    }
}
