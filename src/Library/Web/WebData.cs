/*
 * Stores rolls returned by a web request in the local database, inserting or updating each one by
 * its OID; GetWebTableData returns false for any table name.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using AlsaTix.Data.Tables;
using AlsaTix.Deliveries;
using Roll = AlsaTix.Data.Tables.Roll;

namespace AlsaTix.Library.Web
{
    public abstract class WebData
    {
        public static bool GetWebTableData(string Table)
        {
            return false;
        }
        #region Completed
        public static void Deliveries_GetRollsCompleted(object sender, GetRollsCompletedEventArgs e)
        {
            // Runs only when the call finished without error and returned a result.
            if (Object.Equals(e.Error,null) && ! Object.Equals(e.Result,null))
            {
                foreach (var o in e.Result)
                {
                    // Each row has its own try, so an exception on one roll is swallowed and the
                    // loop moves on to the next.
                    try
                    {
                        if (object.Equals(Helper.dbHelper.db.Find<Roll>(o.OID),null))
                        {
                            var r = new Roll(o);
                            Helper.dbHelper.db.Insert(r);
                        }
                        else
                        {
                            var r = new Roll(o);
                            Helper.dbHelper.db.Update(r);
                        }
                    }
                    catch (Exception )
                    {
                    }
                }
            }
        }
        #endregion Completed
    }
}
