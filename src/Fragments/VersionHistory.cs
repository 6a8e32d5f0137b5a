/*
 * Reads the text asset version.txt once in OnCreate and shows it in a scrollable TextView. The
 * text is set in OnResume, after OnCreateView has found the view.
 */
using System.IO;
using Android.Graphics;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AlsaTix;
using Xamarin.Essentials;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace AlsaTix.Fragments
{
	public class VersionHistory : Fragment
	{
		string content;
		TextView versionTextView;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			Stream file = this.Context.Assets.Open("version.txt");
			file.Close();
			file = this.Resources.Assets.Open("version.txt");
			StreamReader reader = new StreamReader(file);
			content = reader.ReadToEnd();
			reader.Close();

		}
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Use this to return your custom view for this Fragment
			var layout = inflater.Inflate(Resource.Layout.VersionHistory, container, false);
			 versionTextView = layout.FindViewById<TextView>(Resource.Id.versionText);
			// Lets the TextView scroll its own text without a surrounding ScrollView.
			versionTextView.MovementMethod = new ScrollingMovementMethod();

			return layout;
		}

		public override void OnResume()
		{
			base.OnResume();
			
			versionTextView.Text = content;
		}
	}
}
