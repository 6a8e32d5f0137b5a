using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using Android.Views;

namespace AlsaTix.Library
{
    /// <summary>
    /// Passes drawer events to the base toggle only for the drawer whose Tag is 0. Other drawers in
    /// the same layout therefore do not move the action-bar icon or change the toggle's open or
    /// closed state.
    /// </summary>
    class UltraActionBarDrawerToggle: ActionBarDrawerToggle
    {
        private AppCompatActivity mHostActivity;
        private int mOpenedResource;
        private int mClosedResource;

        public UltraActionBarDrawerToggle(AppCompatActivity host, DrawerLayout drawerLayout, int openedResource, int closedResource)
            : base(host, drawerLayout, openedResource, closedResource)
        {
            mHostActivity = host;
            mOpenedResource = openedResource;
            mClosedResource = closedResource;
        }

        /** Called when a drawer has settled in a completely open state. */
        public override void OnDrawerOpened(View drawerView)
        {
            // The cast runs for every drawer that opens, closes or slides. Every drawer view in
            // the layout must carry an integer Tag.
            if ((int)drawerView.Tag == 0)
                base.OnDrawerOpened(drawerView);
        }

        /** Called when a drawer has settled in a completely closed state. */
        public override void OnDrawerClosed(View drawerView)
        {
            if ((int)drawerView.Tag == 0)
                base.OnDrawerClosed(drawerView);
        }

        /** Called when a drawer's position changes. */
        public override void OnDrawerSlide(View drawerView, float slideOffset)
        {
            if ((int)drawerView.Tag == 0)
                base.OnDrawerSlide(drawerView, slideOffset);
        }
    }
}
