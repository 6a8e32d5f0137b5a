using System;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    /// <summary>
    /// A remark that can be noted on a received item.
    /// </summary>
    public class CarpetRemark : Auxiliary
    {

        public CarpetRemark()
        {
        }

        public CarpetRemark(Deliveries.CarpetRemark r)
            : base(r)
        {
        }

    }

}
