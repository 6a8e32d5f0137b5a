/*
 * Builds plain-text blocks for an appointment's printed report from the local database: a
 * per-category item count, a per-item list, and a customer block. Each method queries the tables
 * on its own and returns a string with "\r\n" line ends.
 */
using Android.Content;
using Java.Nio;
using AlsaTix.Data;
using AlsaTix.Data.Tables;
using System.Linq;
using System;
using System.Collections.Generic;

namespace AlsaTix.Library.Printing
{
    internal static class Reports
    {
        /// <summary>
        /// Groups the appointment's items by category and writes one line per category with its
        /// item count. For example, two items in category A and one in category B give "A  2\r\n"
        /// then "B  1\r\n", ordered by the category's Sort value.
        /// </summary>
        private static string DocumentItems(Appointment App)
        {
            string p = "";
            List<Incoming> items = Helper.dbHelper.db.Table<Incoming>().Where(o => o.Appointment == App.OID).ToList();
            // The join yields one category per matching item, so Distinct collapses repeats,
            // leaving each used category once. Categories with no items for this appointment never
            // appear.
            List<Categorie> Categories = (from category in Helper.dbHelper.Categories join item in items on category.OID equals item.Category select category).Distinct().OrderBy(it => it.Sort).ToList();
            if (!Equals(Categories, null))
            {
                foreach (var c in Categories)
                {
                    int count = items.Where(o => o.Category == c.OID).Count();
                    p = p + c.DESCRIPTION + "  " + count.ToString() + "\r\n";
                }
            }
            return p;
        }
      
        private static string DocumentItemsDetails(Appointment App)
        {
            string p = "";
            // One line per item, ordered by Carpet, with the description trimmed.
            var items = Helper.dbHelper.db.Table<Incoming>().Where(o => o.Appointment == App.OID).OrderBy(x => x.Carpet).ToList();
            foreach (var i in items) 
            {
                p = p + i.Carpet.ToString() + "  " + i.Description.Trim() + "\r\n";
            }
            return p;
        }

        private static string DocumentOwner(Appointment App)
        {
            // Stays empty when the customer isn't found, so nothing is printed for the owner.
            string p = "";
            var c = Helper.dbHelper.db.Find<Customer>(App.Customer);
            if (!Equals(c, null))
            {
                p = "------------------------------------------------ \r\n";
                // Control characters are put before the name line and again before the address
                // line; the phone line gets none.
                p += (char)0x1D + "!" + (char)0x11 + c.LastName + " " + c.FirstName + "\r\n";
                p += (char)0x1D + "!" + Convert.ToChar(0) + c.Address + "\r\n";
                p += c.HomePhone + "\r\n";
                p += "------------------------------------------------ \r\n";
            }
            return p;
        }

        private static byte[] getByteArrayFromByteBuffer(ByteBuffer byteBuffer)
        {
            int remaining = byteBuffer.Remaining();
            byte[] bytes = new byte[remaining];
            byteBuffer.Get(bytes, 0, bytes.Length);
            return bytes;
        }

        private static void PrintOnZebra(Context context, Appointment app)
        {
        }
    }
}
