using System;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    /// <summary>
    /// A colour that a received item can have.
    /// </summary>
    public class Color : Auxiliary
    {

        public Color()
        {
        }

        public Color(Deliveries.Color r)
            : base(r)
        {
        }

    }

}
