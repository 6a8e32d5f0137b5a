/*
 * An abstract base with no members, the type that ioPrinter.Document returns.
 */
namespace AlsaTix.Library.Printing
{
    public abstract class ioDocument
    {
    }  
}
