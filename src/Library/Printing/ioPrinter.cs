/*
 * An abstract printer type; each subclass supplies its ioDocument through Document.
 */
namespace AlsaTix.Library.Printing
{
    public abstract class ioPrinter
    {
        public abstract ioDocument Document();
    }
}
