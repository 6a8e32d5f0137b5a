/*
 * Defines one call that puts a text badge with chosen background and text colours on a toolbar
 * menu item.
 */
using Android.App;
using Android.Graphics;
using Android.Views;

namespace AlsaTix.Services
{
    public interface IToolbarItemBadgeService
    {
        void SetBadge(Activity page, IMenuItem item, string value, Color backgroundColor, Color textColor);
    }
}
