using System;
using Android.Content;
using Android.OS;
using AlsaTix.Data.Tables;
using AlsaTix.Data.Templates;
using Android.Util;
using AlsaTix.Library.Scanning;
using AlsaTix.Data;

namespace AlsaTix.Library.Printing
{
    internal class Print
    {
        /// <summary>
        /// Static field, so a single printer connection is shared by every caller until it is
        /// replaced.
        /// </summary>
        public static Sunmi sunmi;

        /// <summary>
        /// Always returns false.
        /// </summary>
        public static bool OnSuccess(Android.Content.Context context, Guid OID, bool Detailed)
        {
            return false;
        }
   
        public static void PrintInvoice(Context context, Guid OID, bool Detailed)
        {

        }
    }
}
