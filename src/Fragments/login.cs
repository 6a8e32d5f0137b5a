/*
 * Shows the sign-in form with the toolbar hidden and the drawer locked closed. Pressing the button
 * marks the session as logged in and swaps the calendar fragment into the main frame.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using AndroidX.Fragment.App;
using AlsaTix.Activities;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace AlsaTix.Fragments
{
    public class login : Fragment
    {
        #region Fields

        private EditText UserLogin;
        private EditText UserPass;
        private Button LoginButton;
        #endregion

        #region Methods
        public override void OnCreate(Bundle savedInstanceState)
        {
            // The cast requires a Root host. Invisible hides the toolbar but keeps its layout
            // space. Locking the drawer closed stops it being opened by swipe until a later
            // fragment, such as the dashboard, unlocks it.
            base.OnCreate(savedInstanceState);
            ((Root)Activity).mToolbar.Visibility = ViewStates.Invisible;
            ((Root)Activity).mDrawerLayout.SetDrawerLockMode(AndroidX.DrawerLayout.Widget.DrawerLayout.LockModeLockedClosed);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_login, container, false);

            UserLogin = view.FindViewById<EditText>(Resource.Id.UserLogin);
            UserPass = view.FindViewById<EditText>(Resource.Id.UserPass);
            LoginButton = view.FindViewById<Button>(Resource.Id.LoginButton);
            
            LoginButton.Click += LoginButton_Click;
            return view;
        }

        private void LoginButton_Click(object sender, EventArgs e)
        {
            // This handler does not read the entered name or password. It only sets the flag and
            // then loads the calendar under the tag "Dashboard" with fade animations.
            Library.Helper.IsLoged = true;
            ((Root)Activity).LoadFragment(new Appointments.Calendar(), Resource.Id.layFrame, "Dashboard", Resource.Animation.Animation_Fade_In, Resource.Animation.Animation_Fade_Out);
            return;
        }

        #endregion
    }

}
