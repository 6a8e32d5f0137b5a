/*
 * View holder for one row of the receipt match list: finds the card and text views, hides the size
 * view when Settings.HasSizes is false, and reports taps and long presses on the whole row with
 * the row's adapter position. Unlike the delivery holder, it keeps the category view visible and
 * takes no button callback.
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

namespace AlsaTix.Library.Adapters.Receipts
{

    public class MatchViewHolder : RecyclerView.ViewHolder
    {
        public CardView Card;
        public TextView Year;
        public TextView Clbr;
        public TextView Counter;
        public TextView Code;
        public TextView Category;
        public TextView Quality;
        public TextView Size;
        public TextView Basics;
        public TextView Repairs;
        public CheckBox Switch;

        public MatchViewHolder(View itemView, Action<RecyclerViewClickEventArgs> clickListener,
                            Action<RecyclerViewClickEventArgs> longClickListener) : base(itemView)
        {
            Card = itemView.FindViewById<CardView>(Resource.Id.RecyclerView_CardView);
            Year = ItemView.FindViewById<TextView>(Resource.Id.textiii_view);
            Clbr = ItemView.FindViewById<TextView>(Resource.Id.texttoo_view);
            Counter = itemView.FindViewById<TextView>(Resource.Id.textNo_view);
            Code = itemView.FindViewById<TextView>(Resource.Id.textC_view);
            Category = itemView.FindViewById<TextView>(Resource.Id.textD_view);
            Quality = itemView.FindViewById<TextView>(Resource.Id.textK_view);
            Size = itemView.FindViewById<TextView>(Resource.Id.textS_view);
            Basics = itemView.FindViewById<TextView>(Resource.Id.textB_view);
            Repairs = itemView.FindViewById<TextView>(Resource.Id.textR_view);

            // Checked only at creation, so holders built before a change keep their old
            // visibility.
            if (Settings.HasSizes == false)
            {
                Size.Visibility = ViewStates.Gone;
            }

            // The position is read at the press, so it follows the row the holder currently shows.
            itemView.Click += (sender, e) => clickListener(new RecyclerViewClickEventArgs
            {
                View = itemView,
                Position = AdapterPosition
            });

            itemView.LongClick += (sender, e) => longClickListener(new RecyclerViewClickEventArgs
            {
                View = itemView,
                Position = AdapterPosition
            });
        }
    }
    /// <summary>
    /// Shared by the click and long-click callbacks; Position may be -1 if the holder has no
    /// current position.
    /// </summary>
    public class RecyclerViewClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
