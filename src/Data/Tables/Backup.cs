using System;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    /// <summary>
    /// A backup row; the database keeps the table.
    /// </summary>
    public class Backup : GuidBase
    {

        public Backup()
        {
        }

    }

}
