/*
 * Declares four status values: active, delayed, completed and canceled.
 */
namespace AlsaTix.Library
{
    public enum AppStatus { Active, Delayed, Completed, Canceled }
}
