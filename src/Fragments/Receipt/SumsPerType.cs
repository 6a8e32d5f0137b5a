/*
 * Shows, for the receipt activity's current appointment, a grid of cards, one per item type, each
 * with the count of incoming items whose category belongs to that type. The adapter builds its
 * type list only once, from fixed parallel ID and title arrays, and keeps only the types that have
 * at least one enabled category. Counts are queried from the database each time a card is bound.
 * Tapping a card stores the chosen GroupSum on the activity as CurrentGroup and swaps in
 * SumsPerCategory. The options menu adds a print entry that calls the activity's PrintDocument.
 * The fragment, its adapter and its cards all cast Activity to Activities.Receipt, so they work
 * only inside that activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Snackbar;
using AlsaTix.Activities;
using AlsaTix.Data.Tables;
using AlsaTix.Library;


namespace AlsaTix.Fragments.Receipt
{
    public class SumsPerType : AndroidX.Fragment.App.Fragment
    {
        public const string SCREEN_NAME = "GROUPS";
        GridView grid;   // Το GridView της λίστας
        public SumsPerTypeAdapter adapter;
         

        /// <summary>
        /// A direct cast, so it throws InvalidCastException if the host activity is not
        /// Activities.Receipt.
        /// </summary>
        public AlsaTix.Activities.Receipt Parent
        {
            get
            {
                return (Activities.Receipt)Activity;
            }
        }


        /// <summary>
        /// Only notifies the grid. The adapter's cached group list is not rebuilt, but the counts
        /// change because GetView queries them again.
        /// </summary>
        public void Refresh()
        {
            adapter.NotifyDataSetChanged();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Sets the host activity's title bar, so the activity layout must contain AppBarTitle.
            Activity.FindViewById<TextView>(Resource.Id.AppBarTitle).Text = Context.Resources.GetString(Resource.String.CATEGORIES);            
            // Without this, OnCreateOptionsMenu is not called and the print entry never appears.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The inflated layout must contain the lvGroups GridView, which is looked up next.
            var view = inflater.Inflate(Resource.Layout.appointments, container, false);
            var activity = (Activities.Receipt)Activity;

            grid = view.FindViewById<GridView>(Resource.Id.lvGroups);
            // The adapter constructor reads Owner.Activity, so the adapter can only be created
            // once the fragment is attached.
            adapter = new SumsPerTypeAdapter(this.Context, this);
            adapter.OnAddClicked += Adapter_OnAddClicked;
            adapter.OnRemoveClicked += Adapter_OnRemoveClicked;
            grid.Adapter = adapter;
            grid.ItemClick += Grid_ItemClick;
            return view;
        }

        // Ένα κουμπί τύπου Add έγινε Click
        private void Adapter_OnAddClicked(object sender, SumsPerTypeAdapterClickEventArgs e)
        {  
        }

        // Ένα κουμπί τύπου Remove έγινε Click
        private void Adapter_OnRemoveClicked(object sender, SumsPerTypeAdapterClickEventArgs e)
        {
            var parent = (Activities.Receipt)Activity;
           
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            // Id 9700 must match the print case in OnOptionsItemSelected. ShowAsAction.Never keeps
            // the entry in the overflow menu.
            menu.Add(0, 9700, 0, Resource.String.CONTEXT_PRINT).SetShowAsAction(ShowAsAction.Never);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var mnuId = item.ItemId;
            switch (mnuId)
            {
                // Εκτύπωση
                case 9700:
                    {
                        // The wait message is shown with an indefinite length before
                        // PrintDocument(true) runs on the UI thread.
                        Activity.RunOnUiThread(() =>
                        {
                            Helper.ShowMessage("Εκτύπωση δελτίου", "Παρακαλώ περιμένετε ....", Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);
                            ((AlsaTix.Activities.Receipt)Activity).PrintDocument(true);
                        });
                        return true;
                    }
                // Έλεγχος Ειδών
                case 9999:
                    {
                        ((AlsaTix.Activities.Receipt)Activity).LoadFragment(new AlsaTix.Fragments.Receipt.SerialNums(), Resource.String.SPECIAL_CASES, "SerialNums");
                        return true;
                    }
            }
            // Every item id is reported as handled, so base handling is never used.
            return true;
        }

        #region Event Handling 
        // Συμβαίνει όταν ο χρήστης πατήσει πάνω σε μία κατηγορία
        void Grid_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Id comes from GetItemId, which returns the position, so index equals the tapped
            // position in Groups.
            var index = (int)e.Id;

            var grp = adapter.Group(index);


            // Με το πάτημα μίας κατηγορίας ανοίγουμε το SumsPerCategory
            var x = ((Activities.Receipt)Activity);
            // The chosen group is stored on the activity before SumsPerCategory replaces this
            // fragment.
            x.CurrentGroup = grp;
            var FragmentGroups = new Receipt.SumsPerCategory();

            // The same pair of animations is used for enter/exit and pop enter/exit.
            AndroidX.Fragment.App.FragmentTransaction Transaction = x.SupportFragmentManager.BeginTransaction().SetCustomAnimations(Resource.Animation.WayIn, Resource.Animation.WayOut, Resource.Animation.WayIn, Resource.Animation.WayOut);
            Transaction.Replace(Resource.Id.content_frame, FragmentGroups, "SumsPerCategory");
            // No AddToBackStack call is made, so this replacement is not recorded on the fragment
            // back stack.
            Transaction.Commit();
            // Keeps the activity's record of the displayed fragment in step with the transaction
            // just committed.
            x.mCurrentFragment = FragmentGroups;
        }
        #endregion

        public void UpdateSums()
        {
        }

        private void ListView_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {          
        }

        #region Classes 
        // Holds a type of items and the number of its pieces
        public class GroupSum
        {
            short _ID;
            string _Name;
            short _Pieces;
            bool _IsGroup;

            public GroupSum() { }

            /// <summary>
            /// ID is the type code that Pieces(position) compares against Categorie.Type.
            /// </summary>
            public GroupSum(short ID, string Name, bool Group)
            {
                _ID = ID;
                _Name = Name;
                _IsGroup = Group;
            }
            public short ID
            {
                get
                {
                    return _ID;
                }
            }

            public string Name
            {
                get
                {
                    return _Name;
                }
            }

            public short Pieces
            {
                get
                {
                    return _Pieces;
                }
                set
                {
                    _Pieces = value;
                }
            }

            public bool IsGroup
            {
                get
                {
                    return _IsGroup;
                }
            }

        }

        #region SumsPerTypeAdapter
        /// <summary>
        /// Feeds the grid. Position i maps to Groups[i], and each card shows that group's title and
        /// a count queried live from the database.
        /// </summary>
        public class SumsPerTypeAdapter : BaseAdapter
        {
            Context self;
            List<Guid> sv;
            List<GroupSum> GroupSums = new List<GroupSum>();
            /// <summary>
            /// Parallel arrays: ids[i] pairs with titles[i], so both must keep the same length. For
            /// example, id 99 takes the last title.
            /// </summary>
            short[] ids = new short[] { 0, 1, 2, 3, 4, 5, 99 };
            string[] titles = new string[] { "Αγνωστα", "Χαλιά", "Ρουχισμός", "Λευκά είδη", "Αξεσουάρ", "Κλινοσκεπάσματα", "Λοιπά" };
            List<GroupSum> _groups = null;


            SumsPerType Owner;
            /// <summary>
            /// Built on first access and cached afterwards; neither ClearData nor Refresh resets
            /// _groups. Types with no enabled category are skipped, so a position is not a type id.
            /// If only types 1 and 99 have enabled categories, position 0 maps to ID 1 and position
            /// 1 maps to ID 99.
            /// </summary>
            private List<GroupSum> Groups
            {
                get
                {
                    if (Object.Equals(_groups, null))
                    {
                        _groups = new List<GroupSum>();

                        for (int i = 0; i < ids.Count(); i++)
                        {
                            // Copies the id into a local int so that the query predicate captures
                            // a plain value.
                            int idx = ids[i];
                            if (Helper.dbHelper.db.Table<Categorie>().Where(x => x.Type == idx &&
                                                                                    x.ENABLED == true).ToList().Count > 0)
                            {
                                _groups.Add(new GroupSum(ids[i], titles[i], true));
                            }
                        }
                    }
                    return _groups;
                }
            }

            public event EventHandler<SumsPerTypeAdapterClickEventArgs> OnAddClicked;
            public event EventHandler<SumsPerTypeAdapterClickEventArgs> OnRemoveClicked;

            /// <summary>
            /// Collects every category OID, then adds categories referenced by this appointment's
            /// incoming rows that are not already listed, using Contains to avoid duplicates.
            /// </summary>
            public SumsPerTypeAdapter(Context s, SumsPerType Owner)
            {
                self = s;
                this.Owner = Owner;
                // Obtain all categories in to a list
                sv = Helper.dbHelper.db.Table<Categorie>().Select(i => i.OID).ToList();
                // Requires the owner fragment to be attached to an Activities.Receipt with a
                // loaded App.
                var _AppID = ((AlsaTix.Activities.Receipt)Owner.Activity).App.OID;

                // And then add the categories of the appointment's incomings that are not in the list yet
                foreach (var n in Helper.dbHelper.db.Table<Incoming>().Where(k => k.Appointment == _AppID).Select(k => k.Category).Distinct().ToList())
                {
                    if (!sv.Contains(n))
                    {
                        sv.Add(n);
                    }
                }
            }

            public int lidx { get { return _lidx; } set { _lidx = value; } }
            public int _lidx = -1;
            public override Android.Views.View GetView(int position, Android.Views.View convertView, ViewGroup parent)
            {
                CardViewLayout cardViewLayout;
                // A recycled card is reused as is; only its two texts are overwritten below.
                if (convertView == null)
                {
                    cardViewLayout = new CardViewLayout(self);
                }
                else
                {
                    cardViewLayout = (CardViewLayout)convertView;
                }
                // Runs a join query for every bound card.
                cardViewLayout.CODE.Text = Pieces(position).ToString();
                // Shows an empty name if Group returns null.
                cardViewLayout.DESC.Text = (Object.Equals(Group(position), null) ? "" : Group(position).Name);

                return cardViewLayout;

            }
            // Μηδενισμός των τεμαχίων
            public void ClearData()
            {
                foreach (var group in Groups)
                {
                    group.Pieces = 0;
                }
                NotifyDataSetInvalidated();
            }
            // Ανανέωση των δεδομένων
            public void Refresh()
            {
                ClearData();
                sv = Helper.dbHelper.Categories.Select(i => i.OID).ToList();

                var _AppID = ((AlsaTix.Activities.Receipt)Owner.Activity).App.OID;
                foreach (var n in Helper.dbHelper.db.Table<Incoming>().Where(k => k.Appointment == _AppID).Select(k => k.Category).Distinct().ToList())
                {
                    if (!sv.Contains(n))
                    {
                        sv.Add(n);
                    }
                }

                NotifyDataSetChanged();
            }

            private void Button_Click(object sender, EventArgs e)
            {
            }

            public override int Count
            {
                get
                {
                    // The Groups getter creates the list when it is missing, so this returns the
                    // number of types found.
                    if (Groups != null)
                    {
                        return Groups.Count;
                    }
                    return -1;
                }
            }

            public override Java.Lang.Object GetItem(int position)
            {
                // Returns no item; callers use Group(position) instead.
                return null;
            }

            public override long GetItemId(int position)
            {
                // Returns the position as the id, which Grid_ItemClick uses as the index into
                // Groups.
                return position;
            }

            public GroupSum Group(int position)
            {
                // A position outside the list throws ArgumentOutOfRangeException.
                return Groups?[position];
            }

            List<Guid> CatsInGroup(short group)
            {
                // Includes disabled categories, unlike the filter used by Groups.
                return Helper.dbHelper.db.Table<Categorie>().Where(c => c.Type == group).Select(x => x.OID).ToList();
            }

            Guid AppID
            {
                get
                {
                    return ((AlsaTix.Activities.Receipt)Owner.Activity).App.OID;
                }
            }

            /// <summary>
            /// Counts incoming rows for the current appointment whose category has Type equal to
            /// the group's ID, with no ENABLED filter. A group with ID 2 counts every incoming item
            /// in any category of type 2.
            /// </summary>
            public int Pieces(int Position)
            {
                var grp = Group(Position);
                if (!Object.Equals(grp, null))
                {
                    return (from i in Helper.dbHelper.db.Table<Incoming>()
                            join c in Helper.dbHelper.db.Table<Categorie>() on i.Category equals c.OID
                            where i.Appointment == Owner.Parent.App.OID && c.Type == grp.ID
                            select i).Count();
                }
                return 0;
            }
        }
        #endregion

        public class SumsPerTypeAdapterClickEventArgs : EventArgs
        {
            public View View { get; set; }
            public int Position { get; set; }
        }

        /// <summary>
        /// Card view for one grid cell. It inflates the row layout into itself and keeps references
        /// to the text views it fills.
        /// </summary>
        private class CardViewLayout : FrameLayout
        {
            public TextView CODE;
            public TextView DESC;
            public AndroidX.CardView.Widget.CardView card;
            public ImageButton ButtonAdd, ScanButton;
            public LinearLayout Buttons;
            
            public CardViewLayout(Context context) : base(context)
            {
                LayoutInflater inflater = LayoutInflater.FromContext(context);
                inflater.Inflate(Resource.Layout.sumspertypegridlayout_row, this);
                CODE = FindViewById<TextView>(Resource.Id.StatusBarPinCode);
                DESC = FindViewById<TextView>(Resource.Id.textDesc);
                card = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.card_view);
                Buttons = FindViewById<LinearLayout>(Resource.Id.buttons);
                ButtonAdd = FindViewById<ImageButton>(Resource.Id.btnAdd);
                ScanButton = FindViewById<ImageButton>(Resource.Id.btnScanner);

                // Invisible still takes up space, but the whole buttons row is set to Gone, so the
                // card shows only its two texts.
                ButtonAdd.Visibility = Android.Views.ViewStates.Invisible;
                ScanButton.Visibility = Android.Views.ViewStates.Invisible;
                Buttons.Visibility = Android.Views.ViewStates.Gone;
            }

        }
        #endregion
    }
}
