/*
 * View holder for one delivery row: finds the row's text views, always hides the category view and
 * hides the size view when sizes are off, and turns taps and long presses on the whole row into
 * event args carrying the view and its current adapter position. Two event-arg types, for row
 * presses and button presses, are declared beside it.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.App;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;

using static Android.Icu.Text.ListFormatter;

using static Android.Icu.Text.CaseMap;
using static AndroidX.AppCompat.App.ActionBarDrawerToggle;

namespace AlsaTix.Library.Adapters.Delivery
{

    public class DeliveryItemsAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView Year;
        public TextView Clbr;
        public TextView Code;
        public TextView Counter;
        public TextView Category;
        public TextView Quality;
        public TextView Size;
        public TextView Basics;
        public TextView Repairs;

        public DeliveryItemsAdapterViewHolder(View itemView, Action<DeliveryItemsAdapterClickEventArgs> clickListener,
                                            Action<DeliveryItemsAdapterClickEventArgs> longClickListener,
                                            Action<DeliveryItemsButtonClickEventArgs> ButtonClickListener) : base(itemView)
        {
            // ItemView is the view handed to the base constructor, so it and itemView find the
            // same children.
            Year = ItemView.FindViewById<TextView>(Resource.Id.textiii_view);
            Clbr = ItemView.FindViewById<TextView>(Resource.Id.texttoo_view);
            Counter = itemView.FindViewById<TextView>(Resource.Id.textNo_view);
            Code = itemView.FindViewById<TextView>(Resource.Id.textC_view);
            Category = itemView.FindViewById<TextView>(Resource.Id.textD_view);
            Quality = itemView.FindViewById<TextView>(Resource.Id.textK_view);
            Size = itemView.FindViewById<TextView>(Resource.Id.textS_view);
            Basics = itemView.FindViewById<TextView>(Resource.Id.textB_view);
            Repairs = itemView.FindViewById<TextView>(Resource.Id.textR_view);

            // Category stays hidden; the adapter shows the category description in Quality
            // instead.
            Category.Visibility = ViewStates.Gone;

            // Read once when the holder is created, so a later change to Settings.HasSizes only
            // affects holders created afterwards.
            if (Settings.HasSizes == false)
            {
                Size.Visibility = ViewStates.Gone;
            }

            // AdapterPosition is read at the press, so a recycled holder reports its current row;
            // it is -1 (NoPosition) when the holder has no current position.
            itemView.Click += (sender, e) => clickListener(new DeliveryItemsAdapterClickEventArgs
            {
                View = itemView,
                Position = AdapterPosition
            });

            itemView.LongClick += (sender, e) => longClickListener(new DeliveryItemsAdapterClickEventArgs
            {
                View = itemView,
                Position = AdapterPosition
            });
        }
    }

    public class DeliveryItemsAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
    public class DeliveryItemsButtonClickEventArgs : EventArgs
    {
        /// <summary>
        /// Tells button presses apart by the pressed view's id.
        /// </summary>
        public int id { get; set; }
        public View View { get; set; }
        public int Position { get; set; }
    }
}
