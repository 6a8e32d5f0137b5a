using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace AlsaTix.Library
{
    /// <summary>
    /// A question in a dialog that can be awaited.
    /// </summary>
    public static class AlertDialogHelper
    {
        /// <summary>
        /// True for the positive button, false for the negative one, null when the dialog is
        /// dismissed without either.
        /// </summary>
        public static Task<bool?> ShowAsync(Context context, string title, string message, string positive, string negative)
        {
            var answer = new TaskCompletionSource<bool?>();
            AlertDialog dialog = new AlertDialog.Builder(context)
                .SetTitle(title)
                .SetMessage(message)
                .SetPositiveButton(positive, (s, e) => answer.TrySetResult(true))
                .SetNegativeButton(negative, (s, e) => answer.TrySetResult(false))
                .Create();
            dialog.DismissEvent += (s, e) => answer.TrySetResult(null);
            dialog.Show();
            return answer.Task;
        }
    }
}
