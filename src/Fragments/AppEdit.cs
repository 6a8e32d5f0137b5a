/*
 * Shows a dialog with the date, start time and finish time of an appointment owned by an
 * AppEditContainer. The appointment is never stored here: Record reads it from the container on
 * each access. The three picker views are filled from it when the view is built and again on every
 * resume.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using AndroidX.Fragment.App;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;
using AlsaTix.Library.Views;

namespace AlsaTix.Fragments
{
    public class AppEdit : DialogFragment
    {

        /// <summary>
        /// Owner passed to the constructor. Record dereferences it, so it must be non-null before
        /// the view is created.
        /// </summary>
        AppEditContainer parent = null;
        public FrameLayout fragmentContainer;

        DatePickerTextView DatePicker;
        TimePickerTextView TimeFrom;
        TimePickerTextView TimeTo;


        public AppEdit(AppEditContainer Parent)
        {
            parent = Parent;
        }

        public Deliveries.Appointment Record
        {
            get
            {
                return parent.Appointment;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.dialog_appedit, container, false);
            // Looked up on the hosting activity, not on the inflated dialog layout, so it is null
            // when the activity has no view with that id.
            fragmentContainer = Activity.FindViewById<FrameLayout>(Resource.Id.layPreview);

            HasOptionsMenu = true;

            DatePicker = view.FindViewById<DatePickerTextView>(Resource.Id.DatePicker);
            TimeFrom = view.FindViewById<TimePickerTextView>(Resource.Id.TimeFrom);
            TimeTo = view.FindViewById<TimePickerTextView>(Resource.Id.TimeTo);

            DatePicker.Date = Record.DoDate;
            TimeFrom.Date = Record.Start;
            TimeTo.Date = Record.Finish;

            return view;
        }
        public override void OnResume()
        {
            base.OnResume();

            // Repeats the assignments from OnCreateView so that changes made to the container's
            // appointment while the dialog was paused show when it returns.
            DatePicker.Date = Record.DoDate;
            TimeFrom.Date = Record.Start;
            TimeTo.Date = Record.Finish;

        }

        public override void OnStart()
        {
            base.OnStart();
        }

    }

}
