/*
 * Declares where data can come from: none, the local database or the web.
 */
namespace AlsaTix.Library
{
    public enum Source { None, LocalDB, Web }
}
