/*
 * Edit container for one appointment: the constructor stores the appointment, OnCreateView
 * inflates RootAppEditContainer and enables the options menu, and OnResume turns off the drawer
 * indicator of the Root activity and places an AppEdit, given this container, into
 * fragmentContainer2 through the child fragment manager. Every resume builds a fresh AppEdit.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Fragment.App;

using AlsaTix.Activities;
using AlsaTix.Data.Tables;
using AlsaTix.Deliveries;

using static Android.Icu.Text.CaseMap;
using static Android.Icu.Text.ListFormatter;

using Appointment = AlsaTix.Deliveries.Appointment;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace AlsaTix.Fragments
{
    public class AppEditContainer : Fragment
    {
        public FrameLayout fragmentContainer;
        public Appointment Appointment;

        public AppEditContainer(Appointment App) => Appointment = App;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        // Use this to return your custom view for this Fragment
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.HasOptionsMenu = true;
            View view = inflater.Inflate(Resource.Layout.RootAppEditContainer, container, false);
            // Looked up in the host activity, not in the inflated view, so this is the activity's
            // container and is null if the activity's layout has none.
            fragmentContainer = (FrameLayout)Activity.FindViewById(Resource.Id.fragmentContainer);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            ((Root)base.Activity).mDrawerToggle.DrawerIndicatorEnabled = false;

            var transaction = ChildFragmentManager.BeginTransaction();
            transaction.SetCustomAnimations(Resource.Animation.trans_right_in, Resource.Animation.trans_left_out, Resource.Animation.trans_left_in, Resource.Animation.trans_right_out);
            // Replace removes any child page already in the container before adding the new one.
            transaction.Replace(Resource.Id.fragmentContainer2, new AppEdit(this), "Edit");
            transaction.Commit();
        }
    }
}
