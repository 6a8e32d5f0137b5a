using System;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using Refractored.Controls;


namespace AlsaTix.Library.Views
{
    /// <summary>
    /// Horizontal row showing a caption, the date as dd/MM/yyyy, and a round button that opens a
    /// date dialog; the twin of TimePickerTextView.
    /// </summary>
    public class DatePickerTextView : LinearLayout
    {
        #region Public Events

        public EventHandler<DatePickerTextViewChangedArgs> DateChanged = (sender, e) => { };

        #endregion

        #region Public Properties

        /// <summary>
        /// Only the date part is kept and shown.
        /// </summary>
        public DateTime Date { get { return theDate; } set { theDate = value.Date; UpdateDisplayedDate(); } }

        #endregion

        #region Private Members

        private TextView textView;

        private TextView captionView;

        private DateTime theDate = DateTime.Today;

        private static readonly string DEFAULT_DATE_FORMAT = "dd/MM/yyyy";

        #endregion

        #region Constructors

        public DatePickerTextView(Context context) : base(context)
        {
            Initialize(null);
        }

        public DatePickerTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(attrs);
        }

        public DatePickerTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs)
        {
            Initialize(attrs);
        }

        #endregion

        #region Initialization Methods

        private void Initialize(IAttributeSet attrs)
        {
            SetGravity(GravityFlags.CenterVertical);
            Orientation = Android.Widget.Orientation.Horizontal;

            // The same date attribute as TimePickerTextView; blank keeps today.
            TypedArray typedArray = Context.ObtainStyledAttributes(attrs, Resource.Styleable.DatePicker);
            string dateValue = typedArray.GetString(Resource.Styleable.DatePicker_date);
            if (!string.IsNullOrWhiteSpace(dateValue) && !DateTime.TryParse(dateValue, out theDate))
            {
                throw new ArgumentException("Could not parse the `date` value from the widget attributes for the DatePickerTextView.");
            }

            LayoutInflater.FromContext(Context).Inflate(Resource.Layout.texttimeview, this);
            textView = FindViewById<TextView>(Resource.Id.date_holder_text_time);
            captionView = FindViewById<TextView>(Resource.Id.title_holder_text_time);
            FindViewById<CircleImageView>(Resource.Id.timePicker1).Click += DateButton_Click;
            UpdateDisplayedDate();
        }

        #endregion

        #region Update Methods

        private void UpdateDisplayedDate()
        {
            textView.Text = theDate.ToString(DEFAULT_DATE_FORMAT);
            captionView.Text = "Ημερομηνία";
        }

        #endregion

        #region Event Handlers

        void DateButton_Click(object sender, EventArgs e)
        {
            var fragment = DatePickerTextViewCalendarDialogFragment.Create(this);
            fragment.Show(this.HostActivity().FragmentManager, "date_picker_dialog");
        }

        private void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            theDate = e.Date.Date;
            UpdateDisplayedDate();
            DateChanged(this, new DatePickerTextViewChangedArgs(theDate));
        }

        #endregion

        #region Nested Classes

        private class DatePickerTextViewCalendarDialogFragment : DialogFragment
        {
            private DatePickerTextView hostWidget;

            public static DatePickerTextViewCalendarDialogFragment Create(DatePickerTextView view)
            {
                return new DatePickerTextViewCalendarDialogFragment {
                    hostWidget = view ?? throw new NullReferenceException("Must have a valid DatePickerTextView for the host.")
                };
            }

            /// <summary>
            /// The dialog's months count from 0.
            /// </summary>
            public override Dialog OnCreateDialog(Bundle savedInstanceState)
            {
                DateTime date = hostWidget.theDate;
                return new DatePickerDialog(hostWidget.HostActivity(), hostWidget.OnDateSet, date.Year, date.Month - 1, date.Day);
            }
        }

        #endregion
    }
}
