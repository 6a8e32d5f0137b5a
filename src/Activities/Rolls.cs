/*
 * Registers an activity labelled "Rolls" that only runs the base creation and sets no content
 * view.
 */
using Android.App;
using Android.OS;

namespace AlsaTix.Activities
{
    [Activity(Label = "Rolls")]
    public class Rolls : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
    }
}
