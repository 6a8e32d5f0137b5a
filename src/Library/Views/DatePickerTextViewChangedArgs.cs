/*
 * Carries the date chosen in a date-picker text view to change-event handlers; the constructor
 * fixes the date.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace AlsaTix.Library.Views
{
    public class DatePickerTextViewChangedArgs : EventArgs
    {
        public DatePickerTextViewChangedArgs(DateTime date)
        {
            Date = date;
        }
        public DateTime Date { get; private set; }
    }
}
