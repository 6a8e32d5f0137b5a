/*
 * Binds a list of CustomerActions rows to card views for an Android list. GetView inflates the
 * card layout only when no recycled view with a holder is offered. It caches the four child views
 * in a holder stored on the view's Tag, then fills the caption and phone text from the row at the
 * given position. Count and the position-based item and id lookups let the list widget walk the
 * rows.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using AlsaTix.Fragments;


namespace AlsaTix.Library.Adapters
{
    class ActionAdapter : BaseAdapter
    {
        readonly List<CustomerActions> Data;
        Context context;

        public ActionAdapter(Context context, List<CustomerActions> Data)
        {
            this.context = context;
            this.Data = Data;
        }

        /// <summary>
        /// Returns the position itself, not the CustomerActions row, so callers that want the row
        /// must index the data list.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            ActionAdapterViewHolder holder = null;
            if (view != null)
            {
                holder = view.Tag as ActionAdapterViewHolder;
            }
            // Reached for a fresh view, or for a recycled one whose Tag is not a holder. Click
            // handlers are attached only here, so each inflated card subscribes once however often
            // it is rebound.
            if (holder is null)
            {
                holder = new ActionAdapterViewHolder();
                var inflater = context.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>();
                view = inflater.Inflate(AlsaTix.Resource.Layout.cardlayout, parent, false);
                holder.Caption = view.FindViewById<TextView>(Resource.Id.txtCaption);
                holder.Phone = view.FindViewById<TextView>(Resource.Id.txtPhone);
                holder.PhoneCall = view.FindViewById<ImageView>(Resource.Id.ivPhoneCall);
                holder.Sms = view.FindViewById<ImageView>(Resource.Id.ivAddress);
                holder.PhoneCall.Click += PhoneCall_Click;
                holder.Sms.Click += Sms_Click;
                view.Tag = holder;
            }

            var item = Data[position];
            holder.Caption.Text = item.Caption;
            holder.Phone.Text = item.Phone;
            return view;
        }

        private void Sms_Click(object sender, EventArgs e)
        {
        }

        private void PhoneCall_Click(object sender, EventArgs e)
        {
        }

        public override int Count { get { return Data.Count; } }
    }

    class ActionAdapterViewHolder : Java.Lang.Object
    {
        public TextView Caption { get; set; }
        public TextView Phone { get; set; }
        public ImageView PhoneCall { get; set; }
        public ImageView Sms { get; set; }
        
    }
}
