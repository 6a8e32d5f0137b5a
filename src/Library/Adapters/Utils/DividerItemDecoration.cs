/*
 * Reserves a strip under every row and paints the divider drawable into the strip of every
 * attached child but the last, across the full width of the list.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace AlsaTix.Library.Adapters.Utils
{
    /// <summary>
    /// Draws the given drawable as a line under every row but the last.
    /// </summary>
    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        readonly Drawable divider;

        public DividerItemDecoration(Drawable divider)
        {
            this.divider = divider;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            // IntrinsicHeight is -1 for a drawable with no size of its own, so the Max keeps the
            // offset at 0 in that case.
            outRect.Bottom = System.Math.Max(divider.IntrinsicHeight, 0);
        }

        public override void OnDraw(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            // Counts only attached children, so the last visible row gets no line even though its
            // strip is reserved.
            for (int i = 0; i < parent.ChildCount - 1; i++)
            {
                int top = parent.GetChildAt(i).Bottom;
                divider.SetBounds(0, top, parent.Width, top + divider.IntrinsicHeight);
                divider.Draw(c);
            }
        }
    }
}
