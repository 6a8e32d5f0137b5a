/*
 * Runs a paged workflow for one appointment inside fragmentContainer2 of its child fragment
 * manager. OnCreate titles the action bar with the customer's last name and locks the Root
 * activity's drawer closed; OnCreateView inflates the container layout and wires the next and back
 * buttons; OnResume starts on an AppEditContainer tagged "Edit". Each button reads the tag of the
 * current child page and replaces that page with its neighbour in the order Edit, Navigate, Jobs,
 * Job, tagging the new page so the next press can find its place.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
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
using AndroidX.RecyclerView.Widget;

using AlsaTix.Activities;
using AlsaTix.Data.Tables;
using AlsaTix.Deliveries;

using Appointment = AlsaTix.Deliveries.Appointment;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace AlsaTix.Fragments
{
    public class AppGo : Fragment
    {
        public FrameLayout fragmentContainer;

        public ImageButton GoNext;
        public ImageButton GoPrevious;

        /// <summary>
        /// The appointment shared by the pages: AppEditContainer and the navigation page receive it
        /// directly, while AppJobs and AppJob receive this fragment as their parent.
        /// </summary>
        protected internal Appointment Item;

        public AppGo(Appointment item) => Item = item;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ((Root)Activity).SupportActionBar.Title = Item.Customer.LastName;
            ((Root)Activity).mDrawerLayout.SetDrawerLockMode(DrawerLayout.LockModeLockedClosed);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.RootAppEditContainer, container, false);
            // Taken from the host activity, not from the inflated view.
            fragmentContainer = (FrameLayout)Activity.FindViewById(Resource.Id.fragmentContainer2);

            GoNext = view.FindViewById<ImageButton>(Resource.Id.goNext);
            GoPrevious = view.FindViewById<ImageButton>(Resource.Id.goBack);

            GoNext.Click += GoNext_Click;
            GoPrevious.Click += GoPrevious_Click;

            base.HasOptionsMenu = true;
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            var transaction = ChildFragmentManager.BeginTransaction();
            transaction.SetCustomAnimations(Resource.Animation.trans_right_in, Resource.Animation.trans_left_out, Resource.Animation.trans_left_in, Resource.Animation.trans_right_out);
            // Runs on every resume, so coming back to this fragment always restarts the workflow
            // at the edit page, whatever page was showing before.
            transaction.Replace(Resource.Id.fragmentContainer2, new AppEditContainer(Item), "Edit");
            transaction.Commit();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Reports every menu item as handled, so the selection is not passed on to other
            // handlers.
            return true;
        }

        private void GoPrevious_Click(object sender, EventArgs e)
        {
            Fragment frg = null;
            // Tag for the new page; the next button press reads it back to know where the workflow
            // stands.
            String Name = null;

            // Replace keeps one page in the container, so the first non-null entry of the child
            // fragment list stands for the page shown.
            Fragment current = ChildFragmentManager.Fragments.Where(f => f != null).FirstOrDefault();

            // Idiotensicher...
            if (object.Equals(current, null)) { return; }

            // Only the tags "Navigate", "Jobs" and "Job" lead back; any other tag leaves the
            // current page in place.
            switch (current.Tag.ToString())
            {
                case "Navigate":
                    frg = new AppEditContainer(Item);
                    Name = "Edit";
                    break;

                case "Jobs":
                    // Each visit to the navigation page wraps Item in a new
                    // Library.Data.Appointment.
                    frg = new AppNaviBs(new Library.Data.Appointment(Item));
                    Name = "Navigate";
                    break;

                case "Job":
                    frg = new AppJobs(this);
                    Name = "Jobs";
                    break;
            }

            if (frg == null) { return; }

            var transaction = ChildFragmentManager.BeginTransaction();
            // The enter and exit animations mirror GoNext's, so going back slides the pages the
            // other way.
            transaction.SetCustomAnimations(Resource.Animation.trans_left_in, Resource.Animation.trans_right_out, Resource.Animation.trans_right_in, Resource.Animation.trans_left_out);
            transaction.Replace(Resource.Id.fragmentContainer2, frg, Name);
            transaction.Commit();
        }

        private void GoNext_Click(object sender, EventArgs e)
        {
            Fragment frg = null;
            String Name = null;

            Fragment current = ChildFragmentManager.Fragments.Where(f => f != null).FirstOrDefault();

            // Idiotensicher...
            if (object.Equals(current, null)) { return; }

            // Only "Edit", "Navigate" and "Jobs" lead forward; any other tag returns without a
            // transaction.
            switch (current.Tag.ToString())
            {
                case "Edit":
                    // Example: on the edit page the tag is "Edit", so next opens the navigation
                    // page tagged "Navigate"; a second press then reaches the job list tagged
                    // "Jobs".
                    frg = new AppNaviBs(new Library.Data.Appointment(Item));
                    Name = "Navigate";
                    break;

                case "Navigate":
                    frg = new AppJobs(this);
                    Name = "Jobs";
                    break;

                case "Jobs":
                    // The job page opened from the list gets Guid.Empty as its Job value.
                    frg = new AppJob(this, Guid.Empty);
                    Name = "Job";
                    break;
            }

            if (frg == null) { return; }

            var transaction = ChildFragmentManager.BeginTransaction();
            transaction.SetCustomAnimations(Resource.Animation.trans_right_in, Resource.Animation.trans_left_out, Resource.Animation.trans_left_in, Resource.Animation.trans_right_out);
            transaction.Replace(Resource.Id.fragmentContainer2, frg, Name);
            transaction.Commit();
        }
    }
}
