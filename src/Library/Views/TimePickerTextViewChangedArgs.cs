/*
 * Carries the new DateTime to DateChanged handlers; it is set only in the constructor.
 */
using System;


namespace AlsaTix.Library.Views
{
    public class TimePickerTextViewChangedArgs
    {
        public TimePickerTextViewChangedArgs(DateTime date)
        {
            Date = date;
        }

        public DateTime Date
        {
            get;
            private set;
        }
    }
}
