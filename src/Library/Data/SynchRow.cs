/*
 * Requires implementers to expose a readable and writable SourceObject of any type.
 */
namespace AlsaTix.Library.Data
{
    internal interface SynchRow
    {
        object SourceObject { get; set; }
    }
}
