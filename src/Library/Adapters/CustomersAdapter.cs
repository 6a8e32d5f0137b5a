/*
 * Supplies customer rows to a RecyclerView from the CustomerRow layout. Each row shows a round
 * letter avatar, the customer's name, address and first remark. The avatar letter comes from the
 * last name, or else the first name. Its colour is cached per letter, so every customer sharing
 * that initial shows the same colour while the adapter lives. Holders forward taps and long
 * presses, with the current adapter position, to the adapter's events. LastChange reports the
 * newest Updated value in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Android.Content;

using Java.IO;
using AlsaTix.Data.Tables;
using XamarinTextDrawable.Util;
using XamarinTextDrawable.TextDrawable;
using Android.Graphics.Drawables;

namespace AlsaTix.Library.Adapters {
    public class CustomersAdapter : RecyclerView.Adapter {
        public event EventHandler<CustomersAdapterClickEventArgs> ItemClick;
        public event EventHandler<CustomersAdapterClickEventArgs> ItemLongClick;

        /// <summary>
        /// The list is public and kept by reference, so ClearData also empties the caller's list.
        /// </summary>
        public List<Customer> items;
        IBuilder mDrawableBuilder;

        ColorGenerator mColorGenerator = new ColorGenerator().GetMaterialColor();
        Dictionary<string, int> MyColors = new Dictionary<string, int>();

        public CustomersAdapter(List<Customer> data) {
            
            items = data;
            // Configures round text drawables with no border, reused for every avatar.
            mDrawableBuilder = new XamarinTextDrawable.TextDrawable.Builder().BeginConfig().WithBorder(0).EndConfig().Round();
        }

        // Create new views (invoked by the layout manager)
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent,
           int viewType) { 
            
            int resId = Resource.Layout.CustomerRow;
            View itemView = LayoutInflater.From(parent.Context).
                   Inflate(resId, parent, false);
            return new CustomersAdapterViewHolder(itemView, OnClick, OnLongClick);
        }


        public override int ItemCount {
            get {
                if (object.Equals(items, null)) { 

                    return 0; 
                }
                return items.Count;
        }
        }
        public Customer item(int Position) {
            return items[Position];
        }

        // Raises the item click event
        void OnClick(CustomersAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);
        void OnLongClick(CustomersAdapterClickEventArgs args) => ItemLongClick?.Invoke(this, args);

        // Replace the contents of a view (invoked by the layout manager)
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position) {

            var item = items[position];

            var holder = viewHolder as CustomersAdapterViewHolder;

            // Upper-casing here and in GetLetterColor keeps one colour per letter regardless of
            // case.
            var firstletter = FirstLetter(position).ToUpper();

            holder.Image.SetImageDrawable(mDrawableBuilder.Build(firstletter,GetLetterColor(firstletter)));

            // The name is shown last name first, separated by one space.
            holder.FullName.Text = string.Format("{0} {1}" , items[position].LastName, items[position].FirstName);

            holder.Address.Text = items[position].Address;

            holder.Remarks.Text = items[position].Remark1;

        }

        /// <summary>
        /// The first request for a letter draws a random material colour and caches it; later rows
        /// with the same letter reuse it.
        /// </summary>
        private int GetLetterColor(string letter) {
            int color = 0;
            if (MyColors.ContainsKey(letter.ToUpper()))
                return MyColors[letter.ToUpper()];

            color = mColorGenerator.GetRandomColor();
            MyColors.Add(letter.ToUpper(), color);
            return color;
        }
        string FirstLetter(int position) {

            string firstletter = " ";
            // A null LastName or FirstName throws here; only empty strings fall through. With an
            // empty LastName and FirstName "ab", the result is "a", upper-cased to "A" by the
            // caller.
            if (items[position].LastName.Length > 0) {
                firstletter = items[position].LastName[0].ToString();
            } else {
                // When both names are empty the avatar shows "-".
                firstletter = (items[position].FirstName.Length > 0) ? items[position].FirstName[0].ToString() : "-";
            }

            return firstletter;
        }
        public void ClearData() {
            items.Clear();
            NotifyDataSetChanged();
        }
        public void SetData(List<Customer> Data) {
            // SetData swaps in the new list reference and rebinds all rows.
            items = Data;
            NotifyDataSetChanged();
        }


        /// <summary>
        /// Returns DateTime.MinValue for a null or empty list; otherwise it returns the largest
        /// Updated value among the customers.
        /// </summary>
        public DateTime LastChange() {
            DateTime LastChange = DateTime.MinValue;
            if (!object.Equals(items, null) && (items.Count > 0)) {
                LastChange = (from i in items select i.Updated).Max(x => x);
            }
            return LastChange;
        }
    }


    public class CustomersAdapterViewHolder : RecyclerView.ViewHolder {

        public ImageView Image {get;private set;}
        public TextView FullName { get; private set; }
        public TextView Address { get; private set; }

        public TextView Remarks { get; private set; }

        private Customer _Customer;
        public Customer Customer { 
        
        get { 
            if(!object.Equals(_Customer, null)) {

            }
        return null;
        } 
        }
        public CustomersAdapterViewHolder(View itemView, Action<CustomersAdapterClickEventArgs> clickListener, Action<CustomersAdapterClickEventArgs> longClickListener) : base(itemView) {

            // AdapterPosition is read when the tap happens, so the event carries the row's current
            // position.
            itemView.Click += (sender, e) => clickListener(new CustomersAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new CustomersAdapterClickEventArgs { View = itemView, Position = AdapterPosition });

            Image = itemView.FindViewById<ImageView>(Resource.Id.Image);
            FullName = itemView.FindViewById<TextView>(Resource.Id.FullName);
            Address = itemView.FindViewById<TextView>(Resource.Id.Address);
            Remarks = itemView.FindViewById<TextView>(Resource.Id.Remarks);
        }
    }

    /// <summary>
    /// Carries the tapped view and its adapter position to ItemClick and ItemLongClick handlers.
    /// </summary>
    public class CustomersAdapterClickEventArgs : EventArgs {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
