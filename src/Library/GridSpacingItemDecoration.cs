/*
 * Gives each grid cell left, right, top and bottom offsets so that every gap between two columns
 * adds up to exactly spacing. The column comes from the adapter position modulo spanCount.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace AlsaTix.Library
{
    /// <summary>
    /// Spaces the cells of a grid evenly: the same gap between the columns and rows, and with
    /// includeEdge also round the outside.
    /// </summary>
    public class GridSpacingItemDecoration : RecyclerView.ItemDecoration
    {
        readonly int spanCount;
        readonly int spacing;
        readonly bool includeEdge;

        public GridSpacingItemDecoration(int spanCount, int spacing, bool includeEdge)
        {
            this.spanCount = spanCount;
            this.spacing = spacing;
            this.includeEdge = includeEdge;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            int position = parent.GetChildAdapterPosition(view);
            int column = position % spanCount;

            if (includeEdge)
            {
                // With 3 columns and spacing 15, left/right are 15/5, 10/10 and 5/15, so each
                // inner gap is 5+10 or 10+5 = 15. Both sides use the same floored
                // column*spacing/spanCount, so the sums stay exact when spacing does not divide
                // evenly.
                outRect.Left = spacing - column * spacing / spanCount;
                outRect.Right = (column + 1) * spacing / spanCount;
                outRect.Top = position < spanCount ? spacing : 0;
                outRect.Bottom = spacing;
            }
            else
            {
                // Without edges the same example gives 0/10, 5/5 and 10/0, so the outer sides get
                // no space and only rows after the first get a top gap.
                outRect.Left = column * spacing / spanCount;
                outRect.Right = spacing - (column + 1) * spacing / spanCount;
                outRect.Top = position >= spanCount ? spacing : 0;
            }
        }
    }
}
