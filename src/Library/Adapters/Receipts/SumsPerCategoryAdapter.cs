/*
 * Lists piece counts per category as cards and keeps one row highlighted. Long-pressing a card
 * stores its position in selectedItemPosition, whose setter rebinds all rows so the highlight
 * moves; binding paints the selected card light gray and the rest white. Category maps a row back
 * to its database Categorie by matching the row's CODE. The holders relay taps, long presses and
 * presses on the add and scan buttons to the adapter's events, passing the button's id so handlers
 * can tell the two buttons apart.
 */
using System;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using System.Collections.Generic;
using Android.Widget;
using System.Linq;
using AndroidX.AppCompat.App;
using Android.Util;
using Android.Content.Res;
using Android.Content;
using Android.Graphics;
using Android.OS;
using static Android.Icu.Text.ListFormatter;
using Android.App;
using Android.Icu.Number;
using AlsaTix.Data.Tables;
using CardView = AndroidX.CardView.Widget.CardView;
using static Android.Icu.Text.CaseMap;

namespace AlsaTix.Library.Adapters.Receipts
{

    public class SumsPerCategoryAdapter : RecyclerView.Adapter
    {
        public event EventHandler<SumsPerCategoryAdapterClickEventArgs> ItemClick;
        public event EventHandler<SumsPerCategoryAdapterClickEventArgs> ItemLongClick;

        public event EventHandler<SumsPerCategoryButtonClickEventArgs> ButtonClick;

        /// <summary>
        /// Held by reference: ClearData empties the list given to the constructor or SetData, not a
        /// copy of it.
        /// </summary>
        private List<SumsPerCategory> items;

        public SumsPerCategoryAdapter(List<SumsPerCategory> data)
        {
            items = data;
        }

        public List<SumsPerCategory> Data
        {
            get { return items; }
        }

        public void ClearData()
        {
            // Clears and rebinds in one step, unlike the delivery adapter's ClearData.
            items.Clear();
            NotifyDataSetChanged();
        }

        public void SetData(List<SumsPerCategory> Data)
        {
            items = Data;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Scans Helper.dbHelper.Categories for the first entry whose OID equals the row's CODE and
        /// returns null when none matches; a position outside the list throws from the list
        /// indexer.
        /// </summary>
        public Categorie Category(Int32 Position)
        {
            var result = from x in Helper.dbHelper.Categories
                         where x.OID == this.Data[Position].CODE
                         select x;

            return result.FirstOrDefault();
        }

        // Create new views (invoked by the layout manager)
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var id = Helper.Layouts.CategoryName;
            //Setup the view
            View itemView = LayoutInflater.From(parent.Context).Inflate(id, parent, false);
            var holder = new SumsPerCategoryAdapterViewHolder(itemView, OnClick, OnLongClick, OnButtonClick);
            // Added once per card; the position is read at the press, so it follows the row shown.
            holder.Card.LongClick += (sender, e) =>
            {
                selectedItemPosition = holder.AdapterPosition;
                // The setter above already notifies; this call notifies once more.
                NotifyDataSetChanged();
            };
            return holder;
        }
        /// <summary>
        /// Starts at 0, so the first row is highlighted before any long press; a value outside the
        /// list, such as -1, highlights none.
        /// </summary>
        public int selectedItemPosition
        {
            get { return _selectedItemPosition; }
            set
            {
                _selectedItemPosition = value;
                NotifyDataSetChanged();
            }
        }
        private int _selectedItemPosition;
        // Replace the contents of a view (invoked by the layout manager)
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = items[position];

            // Replace the contents of the view with that element
            var holder = viewHolder as SumsPerCategoryAdapterViewHolder;
            // The CODE view shows the piece count; the category code itself is not displayed.
            holder.CODE.Text = items[position].PIECES.ToString();
            holder.DESC.Text = items[position].DESC;

            // Both branches set a colour, so a recycled card never keeps the highlight of the row
            // it showed before.
            if (selectedItemPosition == position)
            {
                holder.Card.SetBackgroundColor(Android.Graphics.Color.LightGray);
            }
            else
            {
                holder.Card.SetBackgroundColor(Android.Graphics.Color.White);
            }
        }

        public override int ItemCount
        {
            get { return items.Count; }
        }

        void OnClick(SumsPerCategoryAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);
        void OnLongClick(SumsPerCategoryAdapterClickEventArgs args) => ItemLongClick?.Invoke(this, args);

        void OnButtonClick(SumsPerCategoryButtonClickEventArgs args) => ButtonClick?.Invoke(this, args);
    }

    public class SumsPerCategoryAdapterViewHolder : RecyclerView.ViewHolder
    {
        public CardView Card;
        public TextView CODE { get; set; }
        public TextView DESC { get; set; }
        public ImageButton ScanItem { get; set; }
        public ImageButton AddItem { get; set; }

        public SumsPerCategoryAdapterViewHolder(View itemView, Action<SumsPerCategoryAdapterClickEventArgs> clickListener,
                                                               Action<SumsPerCategoryAdapterClickEventArgs> longClickListener,
                                                               Action<SumsPerCategoryButtonClickEventArgs> ButtonClickListener) : base(itemView)
        {
            Card = itemView.FindViewById<CardView>(Resource.Id.RecyclerView_CardView);
            CODE = itemView.FindViewById<TextView>(Resource.Id.textI_view);
            DESC = itemView.FindViewById<TextView>(Resource.Id.textD_view);
            AddItem = itemView.FindViewById<ImageButton>(Resource.Id.addItem);
            ScanItem = itemView.FindViewById<ImageButton>(Resource.Id.scanItem);

            // The scan button is shown and wired only on devices with an internal scanner;
            // otherwise its visibility stays as the layout sets it.
            if (Helper.DeviceInfo.InternalScanner == true)
            {
                ScanItem.Visibility = ViewStates.Visible;
                ScanItem.Click += (sender, e) =>
                {
                    ButtonClickListener(new SumsPerCategoryButtonClickEventArgs
                    {
                        id = ScanItem.Id,
                        View = itemView,
                        Position = AdapterPosition
                    });
                };

            }

            // Row taps and long presses carry the AdapterPosition read at the moment of the press.
            itemView.Click += (sender, e) => clickListener(new SumsPerCategoryAdapterClickEventArgs
            {
                View = itemView,
                Position = AdapterPosition
            });

            itemView.LongClick += (sender, e) => longClickListener(new SumsPerCategoryAdapterClickEventArgs
            {
                View = itemView,
                Position = AdapterPosition
            });

            // The add button is wired on every device.
            AddItem.Click += (sender, e) =>
            {
                ButtonClickListener(new SumsPerCategoryButtonClickEventArgs
                {
                    id = AddItem.Id,
                    View = itemView,
                    Position = AdapterPosition
                });
            };
        }
    }
    public class SumsPerCategoryAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
    public class SumsPerCategoryButtonClickEventArgs : EventArgs
    {
        public int id { get; set; }
        public View View { get; set; }
        public int Position { get; set; }
    }
    /// <summary>
    /// One row of the summary; Category matches CODE against Categorie.OID, and this adapter does
    /// not read SORT.
    /// </summary>
    public class SumsPerCategory
    {
        public int SORT { get; set; }
        public Guid CODE { get; set; }
        public string DESC { get; set; }
        public int PIECES { get; set; }
    }
}
