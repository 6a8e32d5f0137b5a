/*
 * Two pages of AppGo's workflow: AppJobs, the list, and AppJob, a single job. Each keeps the AppGo
 * that created it, and AppJob also keeps a job Guid. Both leave view creation to the base
 * Fragment, which returns null when no layout id was passed to its constructor, as is the case
 * here.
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
using AndroidX.RecyclerView.Widget;

using AlsaTix.Data.Tables;
using AlsaTix.Deliveries;

using static Android.Icu.Text.CaseMap;
using static Android.Icu.Text.ListFormatter;

using Fragment = AndroidX.Fragment.App.Fragment;

namespace AlsaTix.Fragments
{
    public class AppJob : Fragment
    {
        protected internal AppGo parent;
        protected internal Guid Job;

        public AppJob(AppGo parent, Guid Job)
        {
            this.parent = parent;
            this.Job = Job;
        }

        /// <summary>
        /// Leaves parent null and Job as Guid.Empty.
        /// </summary>
        public AppJob()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }

    public class AppJobs : Fragment
    {
        protected internal AppGo parent;

        public AppJobs(AppGo parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Leaves parent null.
        /// </summary>
        public AppJobs()
        {
        }

        public override void OnCreate(Bundle savedInstanceState) => base.OnCreate(savedInstanceState);

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }
}
