/*
 * A compound widget showing a time of day next to a caption, with a round button that opens a
 * 24-hour TimePickerDialog. Only hour and minute matter: a picked time is stored on 1900-01-01,
 * shown as "HH:mm", and reported through DateChanged. A nested DialogFragment holds a direct
 * reference to the widget, reads its current time and calls back OnDateSet. View state is saved as
 * the "HH:mm" text inside a Bundle, next to the parent layout's state.
 */
using System;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.OS;

using Refractored.Controls;


namespace AlsaTix.Library.Views
{
    public class TimePickerTextView : LinearLayout
    {
        #region Public Events

        /// <summary>
        /// A public field that starts as an empty delegate, so raising it with no subscribers never
        /// hits null. Only OnDateSet raises it.
        /// </summary>
        public EventHandler<TimePickerTextViewChangedArgs> DateChanged = (sender, e) => { };

        #endregion

        #region Public Properties

        /// <summary>
        /// Setting Date refreshes the text but does not raise DateChanged.
        /// </summary>
        public DateTime Date { get { return theDate; } set { theDate = value; UpdateDisplayedDate(); } }

        /// <summary>
        /// The setter doesn't touch captionView. A new caption shows only at the next
        /// UpdateDisplayedDate: setting Date, restoring state or picking a time.
        /// </summary>
        public string SubTitle { get { return theCaption; } set { theCaption = value; } }

        #endregion

        #region Private Members

        private TextView textView;

        private TextView captionView;

        private CircleImageView dateButton;

        /// <summary>
        /// Shown as "00:00"; the one second is never displayed.
        /// </summary>
        private DateTime theDate = new DateTime(1900, 1, 1, 0, 0, 1);

        private string theCaption = "Υπότιτλος";

        private static readonly string DEFAULT_TIME_FORMAT = "HH:mm";

        private static readonly string KEY_PARENT_STATE = "timepicker_parent_state";

        private static readonly string KEY_TIMEPICKER_STATE = "timepicker_state";
        #endregion

        #region Constructors

        public TimePickerTextView(Context context) : base(context)
        {
            Initialize(Tuple.Create<IAttributeSet, int>(null, 0));
        }

        public TimePickerTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(Tuple.Create(attrs, 0));
        }

        public TimePickerTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs)
        {
            Initialize(Tuple.Create(attrs, defStyle));
        }

        #endregion

        #region Instance Saving and Restoring

        protected override IParcelable OnSaveInstanceState()
        {
            var bundle = new Bundle();
            bundle.PutParcelable(KEY_PARENT_STATE, base.OnSaveInstanceState());
            // Only hour and minute are kept, so the date part and the seconds are lost across save
            // and restore.
            bundle.PutString(KEY_TIMEPICKER_STATE, theDate.ToString(DEFAULT_TIME_FORMAT));
            return bundle;
        }

        protected override void OnRestoreInstanceState(IParcelable state)
        {
            // State not saved by this widget goes to the base class unchanged.
            if (!(state is Bundle bundle))
            {
                base.OnRestoreInstanceState(state);
            }
            else
            {
                base.OnRestoreInstanceState(bundle.GetParcelable(KEY_PARENT_STATE) as IParcelable);
                var dateValue = bundle.GetString(KEY_TIMEPICKER_STATE, "");
                // A missing or blank value resets the widget to the default time.
                if (string.IsNullOrWhiteSpace(dateValue))
                {
                    theDate = new DateTime(1900, 1, 1, 0, 0, 1);
                }
                else
                {
                    // DateTime.TryParse on "HH:mm" text gives that time on the current date, not
                    // on 1900-01-01.
                    SetDateInternal(dateValue);
                }
                UpdateDisplayedDate();
            }
        }

        #endregion

        #region Initialization Methods

        /// <summary>
        /// The order matters: attributes may set theDate, and UpdateDisplayedDate needs the views
        /// that InflateLayout looks up.
        /// </summary>
        private void Initialize(Tuple<IAttributeSet, int> values)
        {
            InitializeLinearLayoutProperties();
            InitializeStyleAttributeProperties(values.Item1);
            InflateLayout();
            UpdateDisplayedDate();
        }

        private void InflateLayout()
        {
            var inflater = LayoutInflater.FromContext(Context);
            // Inflates into this layout, so the child views become its children and the
            // FindViewById calls that follow find them.
            inflater.Inflate(Resource.Layout.texttimeview, this);
            textView = FindViewById<TextView>(Resource.Id.date_holder_text_time);
            captionView = FindViewById<TextView>(Resource.Id.title_holder_text_time);
            textView.SetSingleLine(true);
            dateButton = FindViewById<CircleImageView>(Resource.Id.timePicker1);
            dateButton.Click += DateButton_Click;
        }

        #endregion

        #region Update Methods

        private void UpdateDisplayedDate()
        {
            textView.Text = theDate.ToString(DEFAULT_TIME_FORMAT);
            captionView.Text = theCaption;
        }

        #endregion

        #region Initial Properties and Styling

        private void InitializeLinearLayoutProperties()
        {
            SetGravity(GravityFlags.CenterVertical);
            Orientation = Android.Widget.Orientation.Horizontal;
            // Start padding is used left and right and end padding top and bottom. Both pixel
            // values are converted to int.
            var horizontalPadding = System.Convert.ToInt32(Resources.GetDimension(Resource.Dimension.abc_action_bar_default_padding_start_material));
            var verticalPadding = System.Convert.ToInt32(Context.Resources.GetDimension(Resource.Dimension.abc_action_bar_default_padding_end_material));
            SetPadding(horizontalPadding, verticalPadding, horizontalPadding, verticalPadding);
        }

        private void InitializeStyleAttributeProperties(IAttributeSet attrs)
        {
            var typedArray = Context.ObtainStyledAttributes(attrs, Resource.Styleable.DatePicker);
            InitializeDateFromCustomViewAttributes(typedArray);
        }

        private void InitializeDateFromCustomViewAttributes(TypedArray typedArray)
        {
            // An optional date attribute sets the starting value; a blank or missing one keeps the
            // default.
            string dateValue = typedArray.GetString(Resource.Styleable.DatePicker_date);
            if (!string.IsNullOrWhiteSpace(dateValue))
            {
                SetDateInternal(dateValue);
            }
        }

        private void SetDateInternal(string newDateValue)
        {
            // On failure TryParse has already set theDate to DateTime.MinValue before the
            // exception is thrown.
            if (!DateTime.TryParse(newDateValue, out theDate))
            {
                throw new ArgumentException("Could not parse the `date` value from the widget attributes for the DatePickerTextView.");
            }
        }

        #endregion

        #region Event Handlers

        void DateButton_Click(object sender, EventArgs e)
        {
            var fragment = TimePickerTextViewCalendarDialogFragment.Create(this);
            // The fragment is shown on the activity found by walking the view's context chain.
            fragment.Show(this.HostActivity().FragmentManager, "date_picker_dialog");
        }

        private void OnDateSet(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            // Keeps only the picked hour and minute, on the fixed date with zero seconds.
            theDate = new DateTime(1900, 1, 1, e.HourOfDay, e.Minute, 0) ;
            UpdateDisplayedDate();
            // Raised after the display update, so handlers already see the new text.
            DateChanged(this, new TimePickerTextViewChangedArgs(theDate));
        }

        #endregion

        #region Nested Classes

        /// <summary>
        /// Holds a direct reference to the widget, set only by Create. An instance built any other
        /// way has no host and closes at once.
        /// </summary>
        private class TimePickerTextViewCalendarDialogFragment : DialogFragment
        {

            #region Specialized Fragment Elements

            private TimePickerTextView hostWidget;

            public static TimePickerTextViewCalendarDialogFragment Create(TimePickerTextView view)
            {
                return new TimePickerTextViewCalendarDialogFragment {
                    hostWidget = view ?? throw new NullReferenceException("Must have a valid DatePickerTextView for the host.")
                };
            }

            #endregion

            #region DialogFragment Overrides

            public override Dialog OnCreateDialog(Bundle savedInstanceState)
            {
                // Recreated by the system (e.g. after a rotation) without Create, it has no widget
                // to open at or report to, so it closes instead of showing.
                if (hostWidget is null)
                {
                    ShowsDialog = false;
                    Dismiss();
                    return null;
                }
                int year = hostWidget.theDate.Year;
                int month = hostWidget.theDate.Month;
                int day = hostWidget.theDate.Day;
                int hour = hostWidget.theDate.Hour;
                int minute = hostWidget.theDate.Minute;

                // Opens in 24-hour mode at the widget's current hour and minute, and reports the
                // choice to the widget's OnDateSet.
                return new TimePickerDialog(hostWidget.HostActivity(), hostWidget.OnDateSet, hour, minute, true);
            }

            #endregion

        }

        #endregion
    }
}
