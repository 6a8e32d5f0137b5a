/*
 * A printer type that has no document to give, so Document always throws.
 */
using System;

namespace AlsaTix.Library.Printing
{

    public class StartPrinter : ioPrinter
    {
        public StartPrinter()
        { }
        public override ioDocument Document()
        {
            throw new NotSupportedException();
        }
    }
}
