/*
 * Shows a route's Appointments as rows with customer, address, region, floor, times, series,
 * number and action buttons. The constructor orders a copy of the data by status descending and
 * then Sort. SetData reorders by FinalSort and, unless Settings.ShowPrinted is set, keeps only
 * statuses 0 and 1. Button handlers are wired once per holder in OnCreateViewHolder. They look up
 * the appointment by the holder's current position, then start the Receipt or Delivery activity on
 * the hosting Root activity, open a map, or call dialogs on the Apps fragment that Root holds as
 * current. While binding, the row's address, region and floor come from the local database, and
 * the customer's own address is used when none is set. The adapter implements
 * ITemTouchHelperAdapter, so RouteItemTouchHelperCallback can swap rows while dragging.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using AlsaTix.Activities;
using AlsaTix.Data.Tables;
using AlsaTix.Fragments;
using AlsaTix.HelperClasses;
using AlsaTix.Library.Data;
using AlsaTix.Library.Touch;
using Google.Android.Material.Snackbar;
using Xamarin.Essentials;
using XamarinTextDrawable;
using XamarinTextDrawable.Util;
using Address = AlsaTix.Data.Tables.Address;
using Region = AlsaTix.Data.Tables.Region;
using Customer = AlsaTix.Library.Data.Customer;
using Appointment = AlsaTix.Library.Data.Appointment;

namespace AlsaTix.Library.Adapters
{
    /// <summary>
    /// The context must be a Root activity whose mCurrentFragment is an Apps fragment, because
    /// several handlers cast both of them.
    /// </summary>
    public class RouteAppsAdapter : RecyclerView.Adapter, ITemTouchHelperAdapter, View.IOnLongClickListener, View.IOnDragListener
    {

        Context context;
        List<Appointment> items;
        ColorGenerator mColorGenerator = new ColorGenerator().GetMaterialColor();
        private readonly IOnStartDragListener _mDragStartListener;
        private RecyclerView.ViewHolder _reOrderViewHolder;
        private XamarinTextDrawable.TextDrawable.IBuilder mDrawableBuilder;

        /// <summary>
        /// Position of the highlighted row; it starts at 0, so the first row is highlighted before
        /// any tap.
        /// </summary>
        int selectedItemPosition = 0;

        public RouteAppsAdapter(Context context, List<Appointment> data, IOnStartDragListener mDragStartListener)
        {
            this.context = context;
            // ToList builds a new list, so later reordering, swaps and ClearData don't touch the
            // caller's list. Higher Status values come first, and ties are ordered by ascending
            // Sort.
            items = data.OrderByDescending(x => x.Status).ThenBy(x => x.Sort).ToList();
            _mDragStartListener = mDragStartListener;
            // Builds round badges with no border, used to draw the Sort number in the status
            // colour.
            mDrawableBuilder = new XamarinTextDrawable.TextDrawable.Builder().BeginConfig().WithBorder(0).EndConfig().Round();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_apps_custom, parent, false);
            RouteAppsAdapterViewHolder holder = new RouteAppsAdapterViewHolder(itemView);

            holder.Receipt.Click += (sender, e) =>
            {
                try
                {
                    // The position is read at click time; a -1 position fails the index and ends
                    // in the catch, which shows the exception message.
                    Appointment item = items[holder.AdapterPosition];
                    // A locked document only shows a message and never opens the editor.
                    if (!item.LocalObject.Locked)
                    {
                        Intent intent = new Intent(context, typeof(Receipt));
                        // The appointment's own OID is passed as the "OID" extra, and Root
                        // receives the result under request code 2001.
                        intent.PutExtra("OID", item.OID.ToString());
                        ((Root)context).StartActivityForResult(intent, 2001);
                    }
                    else
                    {
                        Helper.ShowMessage("Παραστατικό παραλαβής", "Το παραστατικό είναι κλειδωμένο", Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);
                    }
                }

                catch (Exception ex)
                {
                    Helper.ErrorMessage("", ex.Message);
                }
            };

            holder.Delivery.Click += (sender, e) =>
            {
                try
                {
                    Appointment item = items[holder.AdapterPosition];
                    if (!item.LocalObject.Locked)
                    {
                        Intent intent = new Intent(context, typeof(AlsaTix.Activities.Delivery));
                        // Here the "OID" extra carries the Delivery document id, not the
                        // appointment's id, and the result returns to Root under request code
                        // 2002.
                        intent.PutExtra("OID", item.Delivery.ToString());
                        ((Root)context).StartActivityForResult(intent, 2002);
                    }
                    else
                    {
                        Helper.ShowMessage("Παραστατικό παράδοσης", "Το παραστατικό είναι κλειδωμένο", Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);
                    }
                }
                catch (Exception ex)
                {
                    Helper.ErrorMessage("", ex.Message);
                }
            };

            holder.Navigate.Click += (sender, e) =>
            {
                Appointment app = items[holder.AdapterPosition];

                // Coordinates are stored as text that may use a comma as the decimal separator.
                // Commas are turned into dots and parsed with en-US, so "37,98" and "37.98" both
                // give 37.98 on any device locale; empty or missing coordinates give 0.
                System.Globalization.CultureInfo cultures = new System.Globalization.CultureInfo("en-US");
                Double Lat;
                Double Lon;

                Double.TryParse(app.FinalAddress()?.Lat?.Replace(",", "."), System.Globalization.NumberStyles.Float, cultures, out Lat);
                Double.TryParse(app.FinalAddress()?.Lon?.Replace(",", "."), System.Globalization.NumberStyles.Float, cultures, out Lon);

                // If either coordinate is 0, the address counts as missing, so a parse failure in
                // just one of them still shows the "no address" message.
                if ((Lat != 0) && (Lon != 0))
                {
                    Map.OpenAsync(new Location(Lat, Lon));
                }
                else
                {
                    Helper.ShowMessage("Πλοήγηση", "Δεν βρέθηκε έγκυρη διεύθυνση", Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);
                }


            };

            holder.SwipeRowLayout.Click += (sender, e) =>
            {
                // Only the stored index changes here; the full rebind clears the old highlight and
                // draws the new one in OnBindViewHolder.
                selectedItemPosition = holder.AdapterPosition;
                NotifyDataSetChanged();
            };

            holder.ShowMore.Click += (sender, e) =>
            {
                Appointment app = items[holder.AdapterPosition];
                // Fails with a cast exception if the current fragment of Root is not Apps.
                Apps apps = (Apps)((Root)context).mCurrentFragment;
                apps.ShowBottomSheetDialog(app);
            };

            holder.SortImage.Click += (sender, e) =>
            {
                Apps apps = (Apps)((Root)context).mCurrentFragment;
                Appointment item = items[holder.AdapterPosition];
                // The adapter itself is handed over so the status dialog can work on this adapter
                // and the tapped appointment.
                apps.ShowStatusDialog(this, item);
            };

            return holder;
        }

        public override int ItemCount
        {
            get
            {
                if (Object.Equals(items, null))
                {
                    return 0;
                }
                return items.Count;
            }
        }

        /// <summary>
        /// Returns the appointment at the given position in the current, possibly filtered, order.
        /// </summary>
        public Appointment item(int Position)
        {
            return items[Position];
        }

        /// <summary>
        /// A Guid.Empty address id means the customer's own address: an unsaved Address with an
        /// empty OID, built from the customer's address, floor, region and coordinates. Any other
        /// id is looked up in the local database. If either path throws, for example on a null
        /// customer Floor or Region, the same customer address is built with null-guarded fields
        /// (Guid.Empty ids, "0" coordinates) and an error message is shown. Binding calls this
        /// three times per row.
        /// </summary>
        Address DeliveryAddress(Customer customer, Guid Address)
        {
            Address deliveryAddress = null;
            try
            {
                if (Address == Guid.Empty)
                {
                    deliveryAddress = new Address()
                    {
                        OID = Guid.Empty,
                        Customer = customer.OID,
                        DESCRIPTION = "Εδρα Πελάτη",
                        Name = customer.Address,
                        Floor = customer.Floor.OID,
                        Region = customer.Region.OID,
                        AreaCode = "",
                        Lat = customer.Lat,
                        Lon = customer.Lon,
                    };
                }
                else
                {
                    deliveryAddress = Helper.dbHelper.db.Find<Address>(Address);
                }
            }
            catch (Exception ex)
            {
                deliveryAddress = new Address()
                {
                    OID = Guid.Empty,
                    Customer = customer.OID,
                    DESCRIPTION = "Εδρα Πελάτη",
                    Name = customer.Address,
                    Floor = !Object.Equals(customer.Floor, null) ? customer.Floor.OID : Guid.Empty,
                    Region = !Object.Equals(customer.Region, null) ? customer.Region.OID : Guid.Empty,
                    AreaCode = "",
                    Lat = !Object.Equals(customer.Lat, null) ? customer.Lat : "0",
                    Lon = !Object.Equals(customer.Lon, null) ? customer.Lon : "0",
                };
                Helper.ErrorMessage("Εναλλακτική διεύθυνση", "Πρόβλημα με την εναλλακτική διεύθυνση πελάτη!\r\nΠαρακαλώ ανανεώστε τους βοηθητικούς πίνακες.");
            }
            return deliveryAddress;
        }

        /// <summary>
        /// Resolves the address again through DeliveryAddress and looks up its Region. Any
        /// exception yields an unsaved placeholder region with an empty Warehouse id, so the region
        /// text still has a value.
        /// </summary>
        Region DeliveryRegion(Customer customer, Guid Address)
        {
            Region region = null;
            try
            {
                region = Helper.dbHelper.db.Find<Region>(DeliveryAddress(customer, Address).Region);
            }
            catch (Exception ex)
            {
                region = new Region()
                {
                    OID = Guid.Empty,
                    DESCRIPTION = "Αγνωστη",
                    Warehouse = Guid.Empty,
                    ENABLED = true
                };
            }
            return region;
        }

        /// <summary>
        /// Same pattern for the floor: any exception while resolving returns an unsaved enabled
        /// placeholder floor with an empty OID.
        /// </summary>
        Floor DeliveryFloor(Customer customer, Guid Address)
        {
            Floor floor = null;

            try
            {
                return Helper.dbHelper.db.Find<Floor>(DeliveryAddress(customer, Address).Floor);
            }
            catch (Exception ex)
            {
                floor = new Floor
                {
                    OID = Guid.Empty,
                    DESCRIPTION = "Αγνωστος",
                    ENABLED = true
                };

            }
            return floor;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = items[position];
            RouteAppsAdapterViewHolder VH = viewHolder as RouteAppsAdapterViewHolder;

            // Background colour goes on the parent of SwipeRowLayout, which must be a
            // LinearLayout. Both branches set it because recycled rows keep their previous colour.
            if (selectedItemPosition == position)
            {
                ((LinearLayout)VH.SwipeRowLayout.Parent).SetBackgroundColor(Android.Graphics.Color.LightGray);
            }
            else
            {
                ((LinearLayout)VH.SwipeRowLayout.Parent).SetBackgroundColor(Android.Graphics.Color.White);
            }


            VH.FullName.Text = $"{items[position].Customer.LastName} {items[position].Customer.FirstName}";
            // A null DeliveryAddress is passed as Guid.Empty, which selects the customer's own
            // address.
            VH.Address.Text = DeliveryAddress(items[position].Customer, item.DeliveryAddress != null ? items[position].DeliveryAddress.OID : Guid.Empty).Name;

            Region customerRegion = DeliveryRegion(items[position].Customer, item.DeliveryAddress != null ? items[position].DeliveryAddress.OID : Guid.Empty);
            VH.Region.Text = customerRegion.DESCRIPTION;
            // The warehouse of the resolved region supplies the colour of the region text.
            Warehouse warehouse = Helper.dbHelper.db.Find<Warehouse>(customerRegion.Warehouse);

            Android.Graphics.Color forecolor;
            // ParseColor throws on a malformed colour string, and a null warehouse throws when its
            // Color is read; either way the text falls back to black.
            try
            {
                forecolor = Android.Graphics.Color.ParseColor(warehouse.Color);
            }
            catch (Exception ex)
            {
                forecolor = Android.Graphics.Color.ParseColor("#000000");
            }

            
            VH.Tasks.Text = items[position].Tasks;

            VH.Region.SetTextColor(forecolor);
            VH.Remarks.Text = items[position].Description;
            VH.DoorBell.Text = items[position].Customer.DoorBell;
            VH.Floor.Text = DeliveryFloor(items[position].Customer, item.DeliveryAddress != null ? items[position].DeliveryAddress.OID : Guid.Empty).DESCRIPTION;

            VH.StartHour.Text = items[position].Start.ToString("HH:mm");
            VH.FinishHour.Text = items[position].Finish.ToString("HH:mm");
            VH.EstHour.Text = items[position].Arrival.ToString("HH:mm");

            VH.Serie.Text = items[position].Serie.ToString();
            VH.Number.Text = items[position].LocalObject.Number.ToString();

            // The Sort number is drawn on a badge coloured by status: Active red, Delayed gray,
            // Canceled black, Completed dark green. Other status values set no image here.
            switch ((AppStatus)items[position].Status)
            {
                case AppStatus.Active:
                    VH.SortImage.SetImageDrawable(mDrawableBuilder.Build(items[position].Sort.ToString(), (int)Android.Graphics.Color.Red));
                    break;
                case AppStatus.Delayed:
                    VH.SortImage.SetImageDrawable(mDrawableBuilder.Build(items[position].Sort.ToString(), (int)Android.Graphics.Color.Gray));
                    break;
                case AppStatus.Canceled:
                    VH.SortImage.SetImageDrawable(mDrawableBuilder.Build(items[position].Sort.ToString(), (int)Android.Graphics.Color.Black));
                    break;
                case AppStatus.Completed:
                    VH.SortImage.SetImageDrawable(mDrawableBuilder.Build(items[position].Sort.ToString(), (int)Android.Graphics.Color.DarkGreen));
                    break;
            }

            // Receipt text is bold when a receipt document exists, green once printed and red
            // before that; with no receipt it is plain black.
            if (items[position].Receipt != Guid.Empty)
            {
                VH.Receipt.SetTypeface(null, TypefaceStyle.Bold);

                if (items[position].Printed)
                {
                    VH.Receipt.SetTextColor(Android.Graphics.Color.ForestGreen);
                }
                else
                {
                    VH.Receipt.SetTextColor(Android.Graphics.Color.Red);
                }
            }
            else
            {
                VH.Receipt.SetTypeface(null, TypefaceStyle.Normal);
                VH.Receipt.SetTextColor(Android.Graphics.Color.Black);
            }

            // The delivery button follows the same colours and is disabled when there is no
            // delivery document.
            if (items[position].Delivery != Guid.Empty)
            {
                VH.Delivery.SetTypeface(null, TypefaceStyle.Bold);
                VH.Delivery.Enabled = items[position].Delivery != Guid.Empty;
                if (items[position].IsDeliveryPrinted)
                {
                    VH.Delivery.SetTextColor(Android.Graphics.Color.ForestGreen);
                }
                else
                {
                    VH.Delivery.SetTextColor(Android.Graphics.Color.Red);
                }
            }
            else
            {
                VH.Delivery.Enabled = items[position].Delivery != Guid.Empty;
                VH.Delivery.SetTypeface(null, TypefaceStyle.Normal);
                VH.Delivery.SetTextColor(Android.Graphics.Color.Black);
            }

            // Each optional field is Gone, taking no space, when it is null or whitespace.
            // Visibility is set on every bind because recycled rows keep their earlier state.
            if (!Object.Equals(items[position].Customer.DoorBell, null) && items[position].Customer.DoorBell.Trim().Length > 0)
            {
                VH.DoorBell.Visibility = ViewStates.Visible;
            }
            else
            {
                VH.DoorBell.Visibility = ViewStates.Gone;
            }

            if (!Object.Equals(items[position].Description, null) && items[position].Description.Trim().Length > 0)
            {
                VH.Remarks.Visibility = ViewStates.Visible;
            }
            else
            {
                VH.Remarks.Visibility = ViewStates.Gone;
            }

            if (!Object.Equals(items[position].Tasks, null) && items[position].Tasks.Trim().Length > 0)
            {
                VH.Tasks.Visibility = ViewStates.Visible;
            }
            else
            {
                VH.Tasks.Visibility = ViewStates.Gone;
            }

        }

        /// <summary>
        /// Empties the adapter's own list, which is never the caller's because both the constructor
        /// and SetData build new lists.
        /// </summary>
        public void ClearData()
        {
            items.Clear();
            NotifyDataSetChanged();
        }

        public void SetData(List<Appointment> Data)
        {
            // Example with rows (Status 1, FinalSort 1), (Status 0, FinalSort 5), (Status 2,
            // FinalSort 0): with ShowPrinted all three appear in FinalSort order 0, 1, 5. Without
            // it the Status 2 row is dropped and the order is Status 0 first, then Status 1, by
            // FinalSort within each status.
            if (Settings.ShowPrinted)
            {
                items = Data.Select(d => d).OrderBy(x => x.FinalSort).ToList().ToList();
            }
            else
            {
                items = Data.Where(d => (d.Status == 0 || d.Status == 1)).OrderBy(x => x.Status).ThenBy(x => x.FinalSort).ToList();
            }
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Latest Updated value among the shown rows, or DateTime.MinValue when the list is null or
        /// empty.
        /// </summary>
        public DateTime LastChange()
        {
            DateTime result = DateTime.MinValue;
            if (!Object.Equals(items, null) && items.Count > 0)
            {
                result = items.Select(i => i.Updated).Max(x => x);
            }
            return result;
        }


        /// <summary>
        /// Swaps the two entries instead of shifting the ones in between. The callback calls this
        /// for each row crossed, and for adjacent positions such as 2 and 3 a swap matches what
        /// NotifyItemMoved announces. Only the in-memory order changes; Sort values are left as
        /// they were.
        /// </summary>
        public bool OnItemMove(int fromPosition, int toPosition)
        {
            Appointment movedItem = items[fromPosition];
            items[fromPosition] = items[toPosition];
            items[toPosition] = movedItem;
            NotifyItemMoved(fromPosition, toPosition);
            return true;
        }

        /// <summary>
        /// Removes the row only from the adapter's list; nothing is deleted from storage here.
        /// </summary>
        public void OnItemDismiss(int position)
        {
            Appointment removedItem = items[position];
            items.Remove(removedItem);
            NotifyItemRemoved(position);
        }

        public bool OnLongClick(View v)
        {
            _mDragStartListener.OnStartDrag(_reOrderViewHolder);
            return true;
        }

        /// <summary>
        /// Returning false means drag events reaching a row view are not consumed here.
        /// </summary>
        public bool OnDrag(View v, DragEvent e)
        {
            return false;
        }

        public void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
        {
            Apps apps = (Apps)((Root)context).mCurrentFragment;

        }

        public void OnMoved(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, int fromPos, RecyclerView.ViewHolder target, int toPos, int x, int y)
        {
        }
    }

    /// <summary>
    /// Finds every row child view once, when the holder is created, so binding only sets values.
    /// </summary>
    public class RouteAppsAdapterViewHolder : RecyclerView.ViewHolder
    {
        public LinearLayout SwipeRowLayout;
        public TextView Navigate, Receipt, Delivery, Tasks, ShowMore;
        public ImageView EditRow;
        public ImageView SortImage { get; private set; }
        public TextView FullName { get; private set; }
        public TextView Address { get; private set; }
        public TextView Remarks { get; private set; }
        public TextView DoorBell { get; private set; }
        public TextView Profession { get; private set; }
        public TextView Floor { get; private set; }
        public TextView Region { get; private set; }
        public TextView StartHour { get; private set; }
        public TextView FinishHour { get; private set; }
        public TextView EstHour { get; private set; }
        public TextView Serie { get; private set; }
        public TextView Number { get; private set; }


        private AlsaTix.Data.Tables.Customer _Customer;
        public AlsaTix.Data.Tables.Customer Customer
        {
            get
            {
                Object.Equals(_Customer, null);
                return null;
            }
        }

        public RouteAppsAdapterViewHolder(View itemView) : base(itemView)
        {
            SwipeRowLayout = base.ItemView.FindViewById<LinearLayout>(Resource.Id.SwipeRowLayout);
            SortImage = itemView.FindViewById<ImageView>(Resource.Id.SortImage);
            FullName = itemView.FindViewById<TextView>(Resource.Id.txtFullName);
            Address = itemView.FindViewById<TextView>(Resource.Id.txtAddress);
            Remarks = itemView.FindViewById<TextView>(Resource.Id.txtRemarks);
            StartHour = itemView.FindViewById<TextView>(Resource.Id.txtStartHour);
            FinishHour = itemView.FindViewById<TextView>(Resource.Id.txtFinishHour);
            EstHour = itemView.FindViewById<TextView>(Resource.Id.txtEstHour);
            Navigate = itemView.FindViewById<TextView>(Resource.Id.btnNavigate45);
            DoorBell = itemView.FindViewById<TextView>(Resource.Id.txtDoorBell);
            Floor = itemView.FindViewById<TextView>(Resource.Id.txtFloor);
            Region = itemView.FindViewById<TextView>(Resource.Id.txtRegion);
            Tasks = base.ItemView.FindViewById<TextView>(Resource.Id.txtTasks);
            Receipt = itemView.FindViewById<TextView>(Resource.Id.btnReceipt);
            Delivery = itemView.FindViewById<TextView>(Resource.Id.btnDelivery);
            ShowMore = itemView.FindViewById<TextView>(Resource.Id.btnShowMore);
            Serie = itemView.FindViewById<TextView>(Resource.Id.txtSerie);
            Number = itemView.FindViewById<TextView>(Resource.Id.txtNumber);
        }
    }

    /// <summary>
    /// Holds a row view and its adapter position for click events.
    /// </summary>
    public class RouteAppsAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
