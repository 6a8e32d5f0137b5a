using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AlsaTix.Activities;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace AlsaTix.Fragments.Appointments
{
    /// <summary>
    /// The first screen after log-in or the truck choice: the days of the current month under a
    /// week-day header, Monday first, today marked. It brings back the toolbar and the drawer that
    /// login hides and locks.
    /// </summary>
    public class Calendar : Fragment
    {
        private GridLayout Days;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ((Root)Activity).mToolbar.Visibility = ViewStates.Visible;
            ((Root)Activity).mDrawerLayout.SetDrawerLockMode(AndroidX.DrawerLayout.Widget.DrawerLayout.LockModeUnlocked);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.NewDash, container, false);
            Days = view.FindViewById<GridLayout>(Resource.Id.DayNames);

            string[] Header = new string[] { "Δ", "Τ", "Τ", "Π", "Π", "Σ", "Κ" };
            var bkgnd = Android.Graphics.Color.ParseColor("#333333");
            foreach (var name in Header)
            {
                var txt = Cell(name);
                txt.SetTextColor(Android.Graphics.Color.White);
                txt.SetBackgroundColor(bkgnd);
            }

            // Κενά κελιά μέχρι την ημέρα της εβδομάδας της 1ης του μήνα
            var today = DateTime.Today;
            var first = new DateTime(today.Year, today.Month, 1);
            for (int i = 0; i < ((int)first.DayOfWeek + 6) % 7; i++)
            {
                Cell("");
            }
            for (int day = 1; day <= DateTime.DaysInMonth(today.Year, today.Month); day++)
            {
                var txt = Cell(day.ToString());
                if (day == today.Day)
                {
                    txt.SetBackgroundColor(Android.Graphics.Color.LightGray);
                }
            }
            return view;
        }

        TextView Cell(string text)
        {
            var txt = new TextView(Context);
            txt.Text = text;
            txt.Gravity = GravityFlags.Center;
            txt.SetPadding(10, 10, 10, 10);
            txt.SetWidth(65);
            Days.AddView(txt);
            return txt;
        }
    }
}
