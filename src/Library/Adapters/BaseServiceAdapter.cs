/*
 * Loads the service records from Helper.dbHelper.Services when constructed and holds them in
 * Services, which Item reads by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using EDMTDev.SmoothProgressView;
using Java.IO;
using Refractored.Controls;
using SQLite;
using AlsaTix.Data.Tables;
using AlsaTix.Library;

namespace AlsaTix.Library.Adapters {
    class BaseServiceAdapter : BaseAdapter {
        Context context;
        public List<Service> Services;
        List<Guid> sv;
        public BaseServiceAdapter(Context context) {
            this.context = context;
            // sv collects every service OID, and the join keeps each service once per matching OID
            // in sv. With unique OIDs the result equals the service list; an OID listed twice
            // yields its service twice.
            sv = (Helper.dbHelper.Services.Select(i => i.OID).ToList());
            Services = Helper.dbHelper.Services.Join(sv, c => c.OID, v => v, (c, v) => c).ToList();

        }


        public override int Count {
            get {
                if (!Object.Equals(Services, null)) {
                    return Services.Count;
                  }
               return -1;
            }
        }

        public override Java.Lang.Object GetItem(int position) {
            return null;
        }

        public override long GetItemId(int position) {
            return position;
        }
        public Service Item(int position) {
            // The null-conditional only covers a null list; an out-of-range position still throws
            // ArgumentOutOfRangeException.
            return Services?[position];
        }

        public override View GetView(int position, View convertView, ViewGroup parent) {
            return convertView;
        }
    }
}
