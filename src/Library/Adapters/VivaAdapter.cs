/*
 * Binds card-payment rows to the viva_row layout. The adapter holds a list, and each bind copies
 * one payment's fields into the five text views that the view holder looked up once. SetData swaps
 * the list and ClearData empties it; both redraw every row.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace AlsaTix.Library.Adapters
{
    /// <summary>
    /// Lists card payments: when, how much, the outcome, the card and the terminal's message.
    /// </summary>
    public class VivaAdapter : RecyclerView.Adapter
    {
        List<AlsaTix.Data.Tables.Viva> items;

        public VivaAdapter(List<AlsaTix.Data.Tables.Viva> data)
        {
            items = data;
        }

        public void ClearData()
        {
            // Clears the list object itself, so whoever passed it in, through the constructor or
            // SetData, sees it emptied too.
            items.Clear();
            NotifyDataSetChanged();
        }

        public void SetData(List<AlsaTix.Data.Tables.Viva> Data)
        {
            items = Data;
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new VivaAdapterViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.viva_row, parent, false));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = items[position];
            var VH = (VivaAdapterViewHolder)viewHolder;
            // The "/" in the format is the current culture's date separator, and HH gives a
            // 24-hour clock.
            VH.Date.Text = item.Created.ToString("dd/MM/yyyy HH:mm");
            VH.Amount.Text = item.amount.ToString();
            VH.Status.Text = item.status;
            // Trim drops the space when either part is empty or null; for example, no card type
            // and 1234 gives 1234.
            VH.Card.Text = $"{item.cardType} {item.accountNumber}".Trim();
            VH.Message.Text = item.message;
        }

        public override int ItemCount
        {
            get { return items.Count; }
        }
    }

    /// <summary>
    /// The same list, made for a screen before it has any rows.
    /// </summary>
    public class VivaItemsAdapter : VivaAdapter
    {
        /// <summary>
        /// Starts from an empty list, so ItemCount is 0 until SetData is called.
        /// </summary>
        public VivaItemsAdapter(Android.App.Activity context) : base(new List<AlsaTix.Data.Tables.Viva>())
        {
        }
    }

    public class VivaAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView Date { get; private set; }
        public TextView Amount { get; private set; }
        public TextView Status { get; private set; }
        public TextView Card { get; private set; }
        public TextView Message { get; private set; }

        public VivaAdapterViewHolder(View itemView) : base(itemView)
        {
            Date = itemView.FindViewById<TextView>(Resource.Id.vivaDate);
            Amount = itemView.FindViewById<TextView>(Resource.Id.vivaAmount);
            Status = itemView.FindViewById<TextView>(Resource.Id.vivaStatus);
            Card = itemView.FindViewById<TextView>(Resource.Id.vivaCard);
            Message = itemView.FindViewById<TextView>(Resource.Id.vivaMessage);
        }
    }
}
