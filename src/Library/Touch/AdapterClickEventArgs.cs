/*
 * Event data carrying the clicked View and its adapter Position.
 */
using System;
using Android.Views;


namespace AlsaTix.Library.Touch
{
    public class AdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
