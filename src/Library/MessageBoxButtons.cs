/*
 * Lists six button combinations, from a single OK to Retry/Cancel.
 */
namespace AlsaTix.Library
{
    public enum MessageBoxButtons
    {
        OK,
        OKCancel,
        AbortRetryIgnore,
        YesNoCancel,
        YesNo,
        RetryCancel
    }
}
