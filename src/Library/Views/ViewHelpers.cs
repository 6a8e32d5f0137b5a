/*
 * Finds the Activity that hosts a view, so a dialog can be shown from a plain view. A null view
 * throws, and a view with no Activity in its context chain gives null.
 */
using System;
using Android.App;
using Android.Views;

namespace AlsaTix.Library.Views
{
    public static class ViewHelpers
    {
        public static Activity HostActivity(this View view)
        {
            if (view == null)
            {
                throw new NullReferenceException("Need a valid View reference in order to find the hosting activity.");
            }

            Activity activity = null;
            var context = view.Context as Android.Content.ContextWrapper;
            // Follows BaseContext through nested ContextWrappers until it reaches an Activity. The
            // loop ends with null when a context isn't a ContextWrapper.
            while (context != null)
            {
                if (context is Activity)
                {
                    activity = (Activity)context;
                    break;
                }

                context = context.BaseContext as Android.Content.ContextWrapper;
            }

            return activity;
        }
    }
}
