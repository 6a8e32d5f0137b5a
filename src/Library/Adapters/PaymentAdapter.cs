/*
 * Lists the payment methods for a delivery screen in a ListView. The constructor builds a fixed
 * set of rows: credit (disabled), cash, and Viva on devices whose major version is above 7. Each
 * row's Summary is the sum of the hosting Delivery activity's payments for that method. Rows are
 * sorted once, with enabled rows first. GetView reuses recycled views through a holder kept in the
 * view's Tag and sets each row's text, amount, icon and background.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using AlsaTix.Data.Tables;
using AlsaTix.Deliveries;
using AlsaTix.Activities;
using Xamarin.Essentials;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlsaTix.Library.Adapters {
    public class PaymentAdapter : BaseAdapter {
        Context context;

        /// <summary>
        /// Built once in the constructor, so totals do not change when payments are added later
        /// unless a new adapter is created.
        /// </summary>
        readonly List<PaymentRow> Data;

        public PaymentRow RowFromPosition(int position) {
            return Data[position];
        }


        public PaymentAdapter(Context context) {
            this.context = context;

            var list = new List<PaymentRow>();
            list.Add(new PaymentRow(Servicers.Credit) { Description = "Πίστωση", Details = "", Summary = Sum(Servicers.Credit), Enabled = false });
            list.Add(new PaymentRow(Servicers.Cash) { Description = "Μετρητά", Details = "", Summary = Sum(Servicers.Cash), Enabled = true });

            // Version 8.0 has major 8 and gets the Viva row; 7.1 has major 7 and does not.
            if (DeviceInfo.Version.Major > 7) {
                list.Add(new PaymentRow(Servicers.Viva) { Description = "Viva", Details = "", Summary = Sum(Servicers.Viva), Enabled = true });
            }

            // OrderByDescending on the bool puts enabled rows first, then orders each group by the
            // Servicers value. The disabled credit row therefore comes last.
            this.Data = list.OrderByDescending(x => x.Enabled).ThenBy(y => y.servicer).ToList();
        }
        Guid Delivery {
            get {
                return Guid.Empty;
            }
        }
        /// <summary>
        /// The context must be an Activities.Delivery or the cast throws. A null data object gives
        /// zero. Otherwise the Value of every payment whose method matches the servicer's
        /// paymentMethod is added up, and an unknown servicer gives zero.
        /// </summary>
        decimal Sum(Servicers s) {
            if (Object.Equals(((Activities.Delivery)context).data, null)) { 
                return decimal.Zero; 
            }

	        switch(s) { 
                case Servicers.Cash:
                return ((Activities.Delivery)context).data.Payments.Where(x=>x.Method.Method==paymentMethod.paymentMethod_3).Sum(y=>y.Value);
                case Servicers.Viva:
                return ((Activities.Delivery)context).data.Payments.Where(x=>x.Method.Method==paymentMethod.paymentMethod_7).Sum(y => y.Value);
                case Servicers.Credit:
                return ((Activities.Delivery)context).data.Payments.Where(x=>x.Method.Method==paymentMethod.paymentMethod_5).Sum(y => y.Value);
                default :
                return Decimal.Zero;
            }
        }

        public override Java.Lang.Object GetItem(int position) {
            return position;
        }

        public override long GetItemId(int position) {
           return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent) {

            View view = convertView;
            PaymentsAdapterViewHolder holder = null;

            // A recycled view carries its holder in Tag; a new view or a Tag of another type leads
            // to inflating a fresh row.
            if (view != null)
                holder = view.Tag as PaymentsAdapterViewHolder;

            if (holder == null) {
                holder = new PaymentsAdapterViewHolder();

                // The row is inflated with parent for layout parameters but not attached, because
                // the ListView attaches it itself.
                view = context.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>().Inflate(Resource.Layout.ItemPayment, parent, false);

                holder.Description = view.FindViewById<TextView>(Resource.Id.Description);
                holder.Details = view.FindViewById<TextView>(Resource.Id.Details);
                holder.Summary = view.FindViewById<TextView>(Resource.Id.Summary);

                holder.Image = view.FindViewById<ImageView>(Resource.Id.Image);

                view.Tag = holder;
            }

            //fill in your items
            var row = Data[position];
            holder.Description.Text = row.Description;
            holder.Details.Text = row.Details;
            // "c2" formats the amount as currency with two decimals in the current culture.
            holder.Summary.Text = row.Summary.ToString("c2");
            Drawable myicon = null;

            // A servicer without a case leaves the icon null.
            switch(row.servicer) { 
            case Servicers.Credit:
                    myicon = context.GetDrawable(Resource.Drawable.btn_credit_normal);
                    break;
            case Servicers.Cash:
                    myicon = context.GetDrawable(Resource.Drawable.btn_coinsbag_normal);
                    break;
                case Servicers.Viva:
                    myicon = context.GetDrawable(Resource.Drawable.vivapayments);
                    break;

                 }


            // Both colours are set, so a recycled view that was greyed turns white for an enabled
            // row.
            view.SetBackgroundColor(row.Enabled ? Android.Graphics.Color.White : Android.Graphics.Color.WhiteSmoke);

            // When the icon is null, a recycled view keeps whatever image it showed before.
            if(!Object.Equals(myicon,null)) { 
            holder.Image.SetImageDrawable(myicon);
            }
            return view;

        }

        void Sms_Click(object sender, EventArgs e) {
        }

        void PhoneCall_Click(object sender, EventArgs e) {
        }

        /// <summary>
        /// Counts the rows fixed at construction: two, or three when the Viva row was added.
        /// </summary>
        public override int Count {
            get { return Data.Count; }
        }
    }

    /// <summary>
    /// Derives from Java.Lang.Object so it can be stored in a view's Tag and retrieved when the
    /// view is reused.
    /// </summary>
    public class PaymentsAdapterViewHolder :Java.Lang.Object {
        public ImageView Image { get; set; }
        public TextView Description { get; set; }
        public TextView Details { get; set; }
        public TextView Summary { get; set; }
    }
}
