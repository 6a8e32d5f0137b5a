/*
 * A horizontal layout that inflates a caption and a value text and shows a date in them. Setting
 * Date drops the time part and rewrites both texts at once.
 */
using System;

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;


namespace AlsaTix.Library.Views
{
    /// <summary>
    /// Horizontal row showing a caption and the date as dd/MM/yyyy; the twin of TimePickerTextView.
    /// </summary>
    public class DatePickerTextView : LinearLayout
    {
        #region Public Properties

        /// <summary>
        /// Only the date part is kept and shown.
        /// </summary>
        public DateTime Date { get { return theDate; } set { theDate = value.Date; UpdateDisplayedDate(); } }

        #endregion

        #region Private Members

        private TextView textView;

        private TextView captionView;

        /// <summary>
        /// Starts at today, so the view shows a date before Date is first set.
        /// </summary>
        private DateTime theDate = DateTime.Today;

        private static readonly string DEFAULT_DATE_FORMAT = "dd/MM/yyyy";

        #endregion

        #region Constructors

        public DatePickerTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SetGravity(GravityFlags.CenterVertical);
            Orientation = Android.Widget.Orientation.Horizontal;
            // Inflating with this as root puts the layout's views inside this LinearLayout, and
            // the FindViewById calls below rely on that.
            LayoutInflater.FromContext(Context).Inflate(Resource.Layout.texttimeview, this);
            textView = FindViewById<TextView>(Resource.Id.date_holder_text_time);
            captionView = FindViewById<TextView>(Resource.Id.title_holder_text_time);
            UpdateDisplayedDate();
        }

        #endregion

        #region Update Methods

        private void UpdateDisplayedDate()
        {
            textView.Text = theDate.ToString(DEFAULT_DATE_FORMAT);
            // The caption is fixed here, so a caption set elsewhere is overwritten on every date
            // change.
            captionView.Text = "Ημερομηνία";
        }

        #endregion
    }
}
