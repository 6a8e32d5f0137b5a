/*
 * Shows a dashboard whose grid gets a row of seven single-letter day headers, rebuilt from scratch
 * on every resume.
 */
using AndroidX.Fragment.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AlsaTix.Activities;

namespace AlsaTix.Fragments
{
	public class NewDash : Fragment
	{

		private GridLayout Days;

		public override void OnCreate(Bundle savedInstanceState)
		{
			// Requires a Root host activity. Shows the toolbar and unlocks the navigation drawer,
			// as the dashboard does.
			base.OnCreate(savedInstanceState);
			((Root)Activity).mToolbar.Visibility = ViewStates.Visible;
			((Root)Activity).mDrawerLayout.SetDrawerLockMode(AndroidX.DrawerLayout.Widget.DrawerLayout.LockModeUnlocked);
		}
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{

			var view = inflater.Inflate(Resource.Layout.NewDash, container, false);

			Days = view.FindViewById<GridLayout>(Resource.Id.DayNames);

			return view;
		}

		public override void OnResume()
		{
			base.OnResume();
			string[] Header = new string[] { "Δ", "Τ", "Τ", "Π", "Π", "Σ", "Κ" };
			var bkgnd = Android.Graphics.Color.ParseColor("#333333");
			// Clearing first keeps repeated resumes from appending another set of seven header
			// cells.
			Days.RemoveAllViews();
			for (int i = 0; i < 7; i += 1)
			{
				var txt = new TextView(Context);
				txt.Text = Header[i];
				txt.SetTextColor(Android.Graphics.Color.White);
				txt.SetBackgroundColor(bkgnd);
				txt.Gravity = GravityFlags.Center;
				txt.SetPadding(10, 10, 10, 10);
				// SetWidth and SetPadding take pixels, so the cell size in screen terms changes
				// with display density.
				txt.SetWidth(65); 
				Days.AddView(txt);
			}
		}
	}
}
