using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace AlsaTix.Library
{
    /// <summary>
    /// Puts a round badge with a short text (e.g. a count) over the top right corner of a menu
    /// item's icon.
    /// </summary>
    public class BadgeDrawable
    {
        public static void SetBadgeText(Context context, IMenuItem item, string text, Color backgroundColor, Color textColor)
        {
            Drawable icon = item.Icon;
            Drawable badge = new XamarinTextDrawable.TextDrawable.Builder().BeginConfig().TextColor(textColor).EndConfig().Round().Build(text, backgroundColor);
            var layers = new LayerDrawable(new[] { icon, badge });
            int half = System.Math.Max(icon.IntrinsicWidth / 2, 0);
            layers.SetLayerInset(1, half, 0, 0, half);
            item.SetIcon(layers);
        }
    }
}
