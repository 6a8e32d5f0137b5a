/*
 * Declares the drag-and-drop contracts for a RecyclerView: a listener that starts a drag for a
 * view holder, and an adapter contract for moving, dismissing and selecting items.
 */
using AndroidX.RecyclerView.Widget;


namespace AlsaTix.Library.Touch
{
    public interface IOnStartDragListener
    {
        void OnStartDrag(RecyclerView.ViewHolder viewHolder);
    }

    public interface ITemTouchHelperAdapter
    {
        bool OnItemMove(int fromPosition, int toPosition);

        void OnItemDismiss(int position);
        void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState);

        void OnMoved(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, int fromPos, RecyclerView.ViewHolder target, int toPos, int x, int y);
    }
}
