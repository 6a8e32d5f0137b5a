/*
 * A dialog fragment with no content or state of its own: OnCreate and OnCreateView only pass
 * straight through to DialogFragment, so it shows whatever the base class builds.
 */
using Android.OS;
using AlsaTix.Data.Tables;
using AlsaTix.Library.Adapters;
using AlsaTix.Library.Adapters.Utils;
using AndroidX.Fragment.App;
using Google.Android.Material.Snackbar;
using SQLite;

namespace AlsaTix.Fragments.Customers.History
{
    /// <summary>
    /// A simple <see cref="DialogFragment"/> subclass.
    /// </summary>
    public class ItemsPerYear : DialogFragment
    {

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container,
       Android.OS.Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

    }
}
