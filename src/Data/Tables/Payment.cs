using System;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    /// <summary>
    /// A payment row; the database keeps the table and clears it with the reference tables.
    /// </summary>
    public class Payment : GuidBase
    {

        public Payment()
        {
        }

    }

}
