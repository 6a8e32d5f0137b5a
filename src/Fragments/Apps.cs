/*
 * Shows a three-tab pager of appointment lists, one tab per day offset 0, 1 and 2 from today, and
 * keeps the tabs in step with the local SQLite store. Bottom-sheet dialogs let the user change an
 * appointment's status or call one of the customer's phone numbers. The options menu toggles the
 * show-printed setting and, on devices whose manufacturer string matches the one checked, starts
 * background print jobs. Between OnStart and OnStop the fragment listens for the appointment
 * download event; CompareApps merges the server list into the address, customer and appointment
 * tables, and then the visible tab is refreshed. Every refresh goes through the adapter's held
 * page instances and uses pager.CurrentItem to pick the visible one.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Snackbar;
using System;
using System.Collections.Generic;
using AlsaTix.Activities;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using SQLite;
using AlsaTix.Library;
using AlsaTix.Library.Adapters;
using AlsaTix.Library.Printing;
using Xamarin.Essentials;
using Google.Android.Material.FloatingActionButton;
using AlsaTix.Fragments.Appointments;
using Google.Android.Material.BottomSheet;
using Android.Content;
using AndroidX.RecyclerView.Widget;
using System.Threading.Tasks;
using System.Linq;
using Google.Android.Material.TextView;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace AlsaTix.Fragments
{
    public partial class Apps : Fragment
    {
        /// <summary>
        /// Opens the customer list for the day shown by the current tab (see Fab_Click).
        /// </summary>
        protected FloatingActionButton fab;
        /// <summary>
        /// CurrentItem doubles as the day offset (0 to 2); Fab_Click and every refresh path read it
        /// to find the visible day and page.
        /// </summary>
        protected ViewPager pager;
        /// <summary>
        /// Same instance as pager.Adapter; the download handler reads pages through this field,
        /// while the dialog and menu paths cast pager.Adapter instead.
        /// </summary>
        AppsPageAdapter adapter;
        public BottomSheetDialogFragment? bsd;
        /// <summary>
        /// Drives the appsSheet layout, which starts hidden and peeks 160 pixels when it is shown.
        /// </summary>
        public BottomSheetBehavior? bottomSheetBehavior;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this flag Android never calls OnCreateOptionsMenu or OnOptionsItemSelected
            // for this fragment.
            HasOptionsMenu = true;
            ((Root)Activity).mToolbar.Visibility = ViewStates.Visible;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_apps, container, false);
            // If any wiring step throws, the error appears as a snackbar on the inflated view and
            // the view is still returned, so pager, adapter or fab can be left unset.
            try
            {
                // The child manager is used because the pages are fragments nested inside this
                // one.
                adapter = new AppsPageAdapter(ChildFragmentManager);

                pager = (ViewPager)view.FindViewById(Resource.Id.pager);
                pager.Adapter = adapter;

                var linearLayout =view.FindViewById<LinearLayout>(Resource.Id.appsSheet);
                bottomSheetBehavior = BottomSheetBehavior.From(linearLayout);

                // Peek height is in pixels. The sheet is made hideable first so that it can start
                // in the hidden state.
                bottomSheetBehavior.PeekHeight = 160;
                bottomSheetBehavior.Hideable = true;
                bottomSheetBehavior.State = BottomSheetBehavior.StateHidden;

                fab = (FloatingActionButton)view.FindViewById(Resource.Id.appsFab);
                fab.Click += Fab_Click;
            }
            catch (Exception ex)
            {
                Snackbar.Make(view, ex.Message, Snackbar.LengthLong)
                .Show();
            }

            return view;
        }
        /// <summary>
        /// Serves the three day pages to the pager and keeps a reference to each live page so that
        /// callers can refresh it.
        /// </summary>
        private class AppsPageAdapter : FragmentPagerAdapter
        {
            #region Methods
            /// <summary>
            /// The tab captions; Count is this array's length, so the pager has exactly three tabs
            /// and the AppsPage constructor arguments 0 to 2 follow the same order.
            /// </summary>
            private readonly string[] pages = new string[] { "Σήμερα", "Αύριο", "Μεθαύριο" };

            AppsPage[] frags;
            public AppsPageAdapter(AndroidX.Fragment.App.FragmentManager fm) : base(fm)
            {
                // The three pages are built once and held here, so GetItem always returns the same
                // instance; that lets callers cast it back and call Refresh on the visible tab.
                // InstantiateItem puts in their place the pages the fragment manager restored itself.
                frags = new AppsPage[] {new AppsPage(0),
                                new AppsPage(1),
                                new AppsPage(2)};
            }

            public override Fragment GetItem(int position)
            {
                return frags[position];
            }

            /// <summary>
            /// The cast assumes that whatever the manager returns for a position is an AppsPage.
            /// </summary>
            public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
            {
                frags[position] = (AppsPage)base.InstantiateItem(container, position);
                return frags[position];
            }
            #endregion
            #region Properties
            public override int Count
            {
                get
                {
                    return pages.Length;
                }
            }

            /// <summary>
            /// The whole caption array is converted on each call and then indexed, so a position
            /// outside 0 to 2 throws.
            /// </summary>
            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
            {
                return Android.Runtime.CharSequence.ArrayFromStringArray(pages)[position];
            }
            #endregion
        }
        public class MyBottomSheetCallBack : BottomSheetBehavior.BottomSheetCallback
        {
            public override void OnSlide(View bottomSheet, float slideOffset)
            {
               
            }
            public override void OnStateChanged(View bottomSheet, int newState)
            {
            }
        }
        #region BottomSheet    
        /// <summary>
        /// Lists one radio button per entry in Helper.Statuses and pre-checks the one equal to the
        /// appointment's stored status. Picking a different button writes that status to the
        /// database row with the same OID, refreshes the visible tab and closes the dialog.
        /// </summary>
        public void ShowStatusDialog(RouteAppsAdapter routeAppsAdapter, Library.Data.Appointment App)
        {
            BottomSheetDialog bsd = new BottomSheetDialog(Context);
            bsd.SetContentView(Resource.Layout.radiobuttons);
            bsd.SetTitle("Κατάσταση ραντεβού");

            RadioGroup radioGroup = bsd.FindViewById<RadioGroup>(Resource.Id.radio_group);
            // Removes any buttons defined in the layout, so the group holds only the generated
            // ones.
            radioGroup.RemoveAllViews();
            foreach (KeyValuePair<AppStatus, string> kvp in Library.Data.Helper.Statuses)
            {
                RadioButton rg = new RadioButton(Context);
                // The status is kept as a boxed int and read back in the handler by casting to int
                // and then to AppStatus.
                rg.Tag = ((int)kvp.Key);
                // The check is set before the CheckedChange handler is attached, so pre-selecting
                // the current status does not trigger a database write.
                rg.Checked = App.Status == (int)kvp.Key;

                LinearLayout.LayoutParams linearLayout = new LinearLayout.LayoutParams(
                LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                // The margin is in pixels and spaces the buttons apart vertically.
                linearLayout.TopMargin = 15;
                ViewGroup.LayoutParams layoutParams = linearLayout;

                rg.SetTextAppearance(Resource.Attribute.textAppearanceLargePopupMenu);
                rg.LayoutParameters = layoutParams;
                rg.Text = kvp.Value;
                rg.CheckedChange += (object sender, CompoundButton.CheckedChangeEventArgs e) =>
                {
                    // When a new button is chosen, the RadioGroup unchecks the old one and raises
                    // CheckedChange with IsChecked false; that event is skipped, so only the newly
                    // chosen status is saved.
                    if (e.IsChecked)
                    {
                        AppStatus app_status = (AppStatus)(int)rg.Tag;
                        // Reads the row fresh by OID so that Update writes the current stored
                        // values with only the status changed.
                        Data.Tables.Appointment app = Helper.dbHelper.db.Find<Data.Tables.Appointment>(App.OID);
                        app.Status = (int)app_status;
                        Helper.dbHelper.db.Update(app);

                        // The refresh targets whichever tab is visible, which is the tab the
                        // dialog was opened from.
                        int tab = pager.CurrentItem;
                        AppsPageAdapter ad = (AppsPageAdapter)pager.Adapter;
                        AppsPage appsPage =
                       (AppsPage)ad.GetItem(tab);

                        
                        appsPage.Refresh();
                        bsd.Dismiss();
                    }
                };
                radioGroup.AddView(rg);
            }

            bsd.Show();
        }

    
        /// <summary>
        /// Titles the sheet with the customer's last and first name and lists one call action for
        /// each phone that passes IsValidPhone, always in the order home, work, mobile, extra 1,
        /// extra 2, other. With no valid phone the list is empty.
        /// </summary>
        public void ShowBottomSheetDialog(Library.Data.Appointment App)
        {
            BottomSheetDialog bsd = new BottomSheetDialog(Context);
            bsd.SetContentView(Resource.Layout.actions);
            bsd.SetTitle(String.Format("{0} {1}", App.Customer.LastName, App.Customer.FirstName).ToString());

            var txt = bsd.FindViewById<MaterialTextView>(Resource.Id.txt_customer_name);
            txt.Text = String.Format("{0} {1}", App.Customer.LastName, App.Customer.FirstName).ToString();

            var list = bsd.FindViewById<ListView>(Resource.Id.lv_items);

            List<CustomerActions> data = new List<CustomerActions>();
            // Example: " +30 210-123 " becomes "30210123" inside IsValidPhone, so it is listed;
            // the dialer gets the original string.
            if (IsValidPhone(App.Customer.HomePhone))
            {
                data.Add(new CustomerActions() { Action = PhoneActionEnum.PhoneCall, Phone = App.Customer.HomePhone,
                    Caption = "Τηλέφωνο οικίας" });
            }
            
            
            if (IsValidPhone(App.Customer.WorkPhone))
            {
                data.Add(new CustomerActions()
                {
                    Action = PhoneActionEnum.PhoneCall,
                    Phone = App.Customer.WorkPhone,
                    Caption = "Τηλέφωνο εργασίας"
                });
 
            }
            
            if (IsValidPhone(App.Customer.MobilePhone))
            {
                data.Add(new CustomerActions()
                {
                    Action = PhoneActionEnum.PhoneCall,
                    Phone = App.Customer.MobilePhone,
                    Caption = "Κινητό τηλέφωνο"
                });
            }
            
            if (IsValidPhone(App.Customer.ExtraPhone1))
            {
                data.Add(new CustomerActions()
                {
                    Action = PhoneActionEnum.PhoneCall,
                    Phone = App.Customer.ExtraPhone1,
                    Caption = "Κινητό τηλέφωνο 2"
                });
            }
            
            if (IsValidPhone(App.Customer.ExtraPhone2))
            {
                data.Add(new CustomerActions()
                {
                    Action = PhoneActionEnum.PhoneCall,
                    Phone = App.Customer.ExtraPhone2,
                    Caption = "Κινητό τηλέφωνο 3"
                });
            }
            
            if (IsValidPhone(App.Customer.OtherPhone))
            {
                data.Add(new CustomerActions()
                {
                    Action = PhoneActionEnum.PhoneCall,
                    Phone = App.Customer.OtherPhone,
                    Caption = "Αλλο τηλέφωνο"
                });

            }

            // The adapter is built from this same list, so a row position indexes straight into
            // data.
            list.Adapter = new ActionAdapter( Context, data);
            list.ItemClick += (object? sender, AdapterView.ItemClickEventArgs e) =>
            {

                CustomerActions action = data[e.Position];

                // PhoneCall is the only case handled; an item with any other action does nothing.
                switch (action.Action)
                {
                    case PhoneActionEnum.PhoneCall: 
                        PhonecallInvoke(sender, e);
                        break;
                        
                }
                // This local function captures action and bsd from the click, so each click dials
                // the number of the row that was tapped.
                void PhonecallInvoke(object? sender, AdapterView.ItemClickEventArgs e)
                {
                    try
                    {
                        // The sheet is hidden before the dialer opens so it is not left over the
                        // app when the user returns.
                        bsd.Hide();
                        PhoneDialer.Open(action.Phone);
                        
                    }
                    catch (FeatureNotSupportedException ex)
                    {
                        bsd.Hide();
                        // Feature not supported on device
                        Activity.RunOnUiThread(() =>
                        {

                            // The snackbar is anchored to the activity's container because the
                            // sheet has already been hidden.
                            Snackbar.Make(((Root)Activity).fragmentContainer, ex.Message, Snackbar.LengthLong)
                            .Show();
                        });
                    }
                    catch (Exception ex)
                    {
                        bsd.Hide();
                        Activity.RunOnUiThread(() =>
                        {

                            Snackbar.Make(((Root)Activity).fragmentContainer, ex.Message, Snackbar.LengthLong)
                            .Show();
                        });
                    }
                }
            };

            bsd.Show();

        }
        #endregion
        /// <summary>
        /// A number the dialer can call: at least one digit, and nothing but digits, spaces, dashes
        /// and a leading +.
        /// </summary>
        bool IsValidPhone(string phone)
        {
            if (string.IsNullOrWhiteSpace(phone))
            {
                return false;
            }
            // Leading plus signs, spaces and dashes are removed before the digit test. Example:
            // "+30 210-555" gives "30210555", which is valid; "+", "--" or "210x" fail, the first
            // two because nothing is left.
            var digits = phone.Trim().TrimStart('+').Replace(" ", "").Replace("-", "");
            return digits.Length > 0 && digits.All(char.IsDigit);
        }

        /// <summary>
        /// Opens the system SMS composer with one recipient. Only the unsupported-feature case is
        /// reported, through a snackbar posted to the UI thread.
        /// </summary>
        public async Task SendSms(string messageText, string recipient)
        {
            try
            {

                var message = new SmsMessage(messageText, new[] { recipient });
                await Sms.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException ex)
            {
                // Feature not supported on device
                Activity.RunOnUiThread(() =>
                {

                    Snackbar.Make(((Root)Activity).fragmentContainer, ex.Message, Snackbar.LengthLong)
                    .Show();
                });
            }
            catch (Exception)
            {
            }
        }
        public override void OnStop()
        {
            // Paired with the subscription in OnStart, so the handler runs only while the fragment
            // is started and is never attached twice.
            Helper.Deliveries.GetAppsForTruckCompleted -= Deliveries_GetRouteAppsCompleted;
            base.OnStop();
        }
        public override void OnStart()
        {
            base.OnStart();
            Helper.Deliveries.GetAppsForTruckCompleted += Deliveries_GetRouteAppsCompleted;
        }
        public override void OnResume()
        {
            base.OnResume();
        }

        private void Pager_PageSelected(object? sender, ViewPager.PageSelectedEventArgs e)
        {

        }
        

        #region Options Menu
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Ids 9993 to 9998 must match the cases in OnOptionsItemSelected. This item's check
            // mark starts from Settings.ShowPrinted.
            var item = menu.Add(0, 9998,0, Resource.String.menu_show_printed);
            item.SetCheckable(true);
            item.SetChecked(Settings.ShowPrinted);
            item.SetShowAsAction(ShowAsAction.WithText);

            // The print items are added only when the manufacturer string matches exactly,
            // including case.
            if (DeviceInfo.Manufacturer == "SUNMI")
            {
                var printItem = menu.Add(0, 9997, 1, Resource.String.Print);
                printItem.SetIcon(Resource.Drawable.menu_print_small);
                printItem.SetShowAsAction(ShowAsAction.IfRoom);

                var printCarpets =  menu.Add(0, 9996, 2, Resource.String.print_carpets);
                printCarpets.SetShowAsAction(ShowAsAction.WithText);
                
                var printUrgent = menu.Add(0, 9995, 2, Resource.String.print_urgent);
                printUrgent.SetShowAsAction(ShowAsAction.WithText);

                var printRepairs = menu.Add(0, 9994, 2, Resource.String.Print_Repairs);
                printRepairs.SetShowAsAction(ShowAsAction.WithText);

                var printNotes = menu.Add(0, 9993, 2, Resource.String.print_notes_to_rent);
                printNotes.SetShowAsAction(ShowAsAction.WithText);

            }
        }
        /// <summary>
        /// The method is async void, so OnOptionsItemSelected cannot await it and continues as soon
        /// as the print task is queued.
        /// </summary>
        public async void PrintSummary()
        {
            // The continuation runs only after the print task ends, so waiting on it again can
            // neither block nor throw; success shows a message and a failure shows nothing.
            await Task.Run(() => { Sunmi.getInstance().PrintRouteDetails();}).ContinueWith((t) => 
            {
                Task[] wait = { t };
                Task.WaitAny(wait);
                if (t.IsCompletedSuccessfully)
                {
                    var title = Context.GetString(Resource.String.Print_carpets);
                    var message = Context.GetString(Resource.String.Sunmi_print_success);
                    Helper.ShowMessage(title, message, Snackbar.LengthShort);
                }
            });
        }
        public async void PrintCarpets()
        {
            // The awaited task is the continuation, which completes normally even when printing
            // faults. No exception reaches this method, and a failed print simply shows no
            // message.
            await Task.Run(() => { Sunmi.getInstance().PrintCarpets(); }).ContinueWith((t) =>
            {
                if (t.IsCompletedSuccessfully)
                {
                    var title = Context.GetString(Resource.String.Print_carpets);
                    var message = Context.GetString(Resource.String.Sunmi_print_success);
                    Helper.ShowMessage(title, message, Snackbar.LengthShort);
                }
            });

        }        
        /// <summary>
        /// Awaiting the print task directly rethrows its exception here, where it is shown with an
        /// empty title.
        /// </summary>
        public async void PrintUrgent()
        {
            try
            {
                await Task.Run(() => { Sunmi.getInstance().PrintUrgent(); });
            }
            catch (Exception ex)
            {
                Helper.ErrorMessage("", ex.Message);
            }
        }
        public async void PrintRepairs()
        {
            try
            {
                await Task.Run(() => { Sunmi.getInstance().PrintRepairs(); }); 
            }
            catch (Exception ex)
            {
                Helper.ErrorMessage("", ex.Message);
            }
        }
        public async void PrintDeliveryNotes()
        {
            // The truck id and today's date, at midnight local time, are worked out on the worker
            // thread just before the print call.
            await Task.Run(() => {
                // A stored truck setting that is not a valid Guid gives Guid.Empty, which matches
                // no truck, so the "nothing found" message appears.
                Guid.TryParse(Settings.Truck, out var truckId);
                var date = DateTime.Today.Date;
                Sunmi.getInstance().PrintDeliveryNotes(truckId,date); }); 
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Fetched once for all cases; the show-printed toggle and the unlisted ids do not use
            // them.
            var wait_message = Context.GetString(Resource.String.Wait);
            var success_message = Context.GetString(Resource.String.Sunmi_print_success);
            var error_message = Context.GetString(Resource.String.Error);
            switch (item.ItemId)
            {
                case 9993:
                    // Each print case posts the indefinite wait message and then starts an async
                    // void print method; that method returns at its first await, so this handler
                    // returns without waiting for the printer.
                    Activity.RunOnUiThread(() =>
                    {
                        Helper.ShowMessage(Context.GetString(Resource.String.Sunmi_Printing_notes_to_rent), wait_message, Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);
                        PrintDeliveryNotes();
                    });
                    
                    return true;

                case 9994:
                    Activity.RunOnUiThread(() =>
                    {
                        var title = Context.GetString(Resource.String.Sunmi_print_repairs);
                        Helper.ShowMessage(title, wait_message, Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);
                        PrintRepairs();
                        Helper.ShowMessage(title, success_message, Snackbar.LengthShort, MessageBoxButtons.OK, false);
                    });
                    return true;
                case 9995:
                    Activity.RunOnUiThread(() =>
                    {
                        var title = Context.GetString(Resource.String.Sunmi_print_urgent);
                        Helper.ShowMessage(title, wait_message, Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);
                        PrintUrgent();
                        Helper.ShowMessage(title, success_message, Snackbar.LengthShort, MessageBoxButtons.OK, false);

                    });
                    return true;
                case 9996:
                    Activity.RunOnUiThread(() =>
                    {
                        Helper.ShowMessage(Context.GetString(Resource.String.Print_carpets), wait_message, Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);
                        PrintCarpets();
                    });

                    return true;
                case 9997:
                    Activity.RunOnUiThread(() =>
                    {
                        Helper.ShowMessage(Context.GetString(Resource.String.Print_carpets), wait_message, Snackbar.LengthIndefinite, MessageBoxButtons.OK, false);
                        PrintSummary();
                    });

                    return true;
                case 9998:
                    // Android does not toggle a checkable options-menu item on its own, so the
                    // check is flipped here and the new state is saved to the setting.
                    item.SetChecked(!item.IsChecked);
                    Library.Settings.ShowPrinted = item.IsChecked;

                    // Only the visible tab is refreshed here to apply the new setting.
                    int tab = pager.CurrentItem;
                    AppsPageAdapter ad = (AppsPageAdapter)pager.Adapter;
                    AppsPage appsPage =
                   (AppsPage)ad.GetItem(tab);
                    appsPage.Refresh();

                    return true;

                // Every id returns true, including unknown ones, so a selection that reaches this
                // method is never passed on to other handlers.
                case 9900:
                    return true;

                case 9901:
                    return true;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Opens the customer list with APPDAY set to today plus the tab offset. On tab 2 that is
        /// two days ahead, written with DateTime's default culture format.
        /// </summary>
        private void Fab_Click(object? sender, EventArgs e)
        {
            try {
                Intent intent = new Intent(Activity, typeof(Activities.Customers));
                intent.PutExtra("APPDAY", DateTime.Today.AddDays(pager.CurrentItem).ToString());
                // Because the request is started on the activity, request code 2100 comes back to
                // the activity's result callback, not to this fragment.
                Activity.StartActivityForResult(intent, 2100);
            }
            catch (Exception Ex)
            {
                Helper.ErrorMessage("", Ex.Message);
            }      
        }

        #region Events
        /// <summary>
        /// Handles the end of the appointment download. On error it reports the problem and
        /// refreshes the visible tab; on success it merges the result with CompareApps, reports how
        /// many appointments were added and refreshes the visible tab.
        /// </summary>
        private async void Deliveries_GetRouteAppsCompleted(object sender, AlsaTix.Deliveries.GetAppsForTruckCompletedEventArgs e)
        {
            if (!Equals(e.Error, null)){
                View view = ((Root)Activity).fragmentContainer;
                AppsPage appsPage;
                appsPage = (AppsPage)adapter.GetItem(pager.CurrentItem);
                // The exact-type test means a subclass of WebException takes the generic snackbar
                // branch, not the communication message.
                if (e.Error.GetType() == typeof(System.Net.WebException))
                {
                    Activity.RunOnUiThread(() =>
                    {
                        var message = String.Format("Πρόβλημα επικοινωνίας με κεντρικό.\n{0}", e.Error.Message);
                        Helper.ErrorMessage("Φόρτωση ραντεβού", message);
                        appsPage.Refresh();
                    });
                    return;
                }

                Activity.RunOnUiThread(() => {

                    Snackbar.Make(view, e.Error.Message, Snackbar.LengthLong)
                    .Show();

                    appsPage.Refresh();
                });
                return;  
            }

            if (!Equals(e.Result, null))
            {
                try
                {
                   

                    // The page is taken before the merge, so the refresh goes to the tab that was
                    // visible when the event arrived.
                    AppsPage appsPage = (AppsPage)adapter.GetItem(pager.CurrentItem);
                    View view = ((Root)Activity).fragmentContainer;

                    int result = await CompareApps(e.Result.ToList());
                    String message = "";
                    // Example: if 3 appointments were new, the message reports 3; if 0, it says
                    // none were found.
                    if (result == 0)
                    {
                        message = "Δεν βρέθηκαν νέες εγγραφές";
                        
                    }
                    else
                    {
                        message = String.Format("Προστέθηκαν {0} εγγραφές", result);
                    }

                    Helper.ShowMessage("Φόρτωση ραντεβού", message, Snackbar.LengthIndefinite);

                    if (!Equals(appsPage, null))
                    {
                        appsPage.Refresh();
                    }
                }
                catch (Exception ex)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        Helper.ErrorMessage("Φόρτωση ραντεβού", ex.Message);

                    });

                    Android.Util.Log.WriteLine(Android.Util.LogPriority.Error, "AlsaTix", ex.Message);

                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Merges server appointments into the local tables and returns how many new appointment
        /// rows were inserted; updated rows are not counted. For 5 server entries where 1 is
        /// printed locally, 2 already exist and 2 are unknown, the result is 2. A failure on one
        /// entry is shown in a snackbar and the loop moves on. There is no real await, so the whole
        /// merge runs on the calling thread.
        /// </summary>
        private async Task<int> CompareApps(List<AlsaTix.Deliveries.Appointment> ServerApps)
        {
           
            // A snapshot taken once before the loop; rows inserted during the loop are not in it,
            // so a repeated OID later in ServerApps is again treated as new.
            List<Data.Tables.Appointment> LocalApps = Helper.dbHelper.db.Table<Data.Tables.Appointment>().Select(a => a).ToList();
            int i = 0;
            View view = ((Root)Activity).fragmentContainer;
            foreach (AlsaTix.Deliveries.Appointment ap in ServerApps)
            {
                try
                {

                    Data.Tables.Appointment lap = LocalApps.Where(lap => lap.OID == ap.OID).FirstOrDefault();
                    var q_PrintLogTable = Helper.dbHelper.db.Table<Data.Tables.PrintLog>();
                    // The print log entry is matched on both appointment OID and receipt, and it
                    // is used only when the appointment is inserted.
                    Data.Tables.PrintLog prnLog = q_PrintLogTable.Where(x => (x.AID == (ap.OID)) && (x.DID == ap.Receipt)).FirstOrDefault();
                    // An appointment already printed locally is skipped entirely, so its customer
                    // and address are not refreshed from the server either.
                    if ((lap!=null) && (lap.Printed)) continue;
                    


                    var q_CustomersTable = Helper.dbHelper.db.Table<Data.Tables.Customer>();
                    Data.Tables.Customer dc = q_CustomersTable.Where(
                        dc => dc.OID == ap.Customer.OID).FirstOrDefault();

                    var q_AddressesTable = Helper.dbHelper.db.Table<Data.Tables.Address>();
                    Data.Tables.Address dA = q_AddressesTable.Where(
                        ad => ad.OID == ap.DeliveryAddress.OID).FirstOrDefault();

                    // Upsert by OID: an unknown address is inserted, and a known one is
                    // overwritten with the server's values.
                    if (dA == null)
                    {
                        Data.Tables.Address address = new Data.Tables.Address(ap.DeliveryAddress);
                        Helper.dbHelper.db.Insert(address);
                    }
                    else
                    {
                        Data.Tables.Address address = new Data.Tables.Address(ap.DeliveryAddress);
                        Helper.dbHelper.db.Update(address);
                    }

                    // Customers follow the same rule: insert when the OID is unknown, otherwise
                    // overwrite with server data.
                    if (dc == null)
                    {
                        Data.Tables.Customer customer = new Data.Tables.Customer(ap.Customer);
                        Helper.dbHelper.db.Insert(customer);
                    }
                    else
                    {
                        Data.Tables.Customer customer = new Data.Tables.Customer(ap.Customer);
                        Helper.dbHelper.db.Update(customer);

                    }

                    if (lap == null)
                    {
                        // New appointments start as Active, or Canceled when the server's cancel
                        // flag says so.
                        Data.Tables.Appointment appointment = new Data.Tables.Appointment(ap, ap.Canceled ? AppStatus.Canceled : AppStatus.Active);

                        // A matching print log entry carries over the receipt number and print
                        // time and marks the new row locked.
                        if (prnLog != null)
                        {
                            appointment.Number = (int)prnLog.Num;
                            appointment.PrintDate = prnLog.Time;
                            appointment.Locked = true;
                        }

                        Helper.dbHelper.db.Insert(appointment);
                        // Only inserts are counted; this is the number the success message
                        // reports.
                        i++;
                    }
                    else
                    {
                        AppStatus app_status = AppStatus.Active;
                        // Re-reads the stored row by OID to get its current status, because the
                        // snapshot could be older.
                        Data.Tables.Appointment dbApp = Helper.dbHelper.db.Find<Data.Tables.Appointment>(lap.OID);
                        if (dbApp == null || ap.Canceled)
                        {
                            // A cancellation from the server wins over the local status; with no
                            // local row and no cancellation the appointment stays Active.
                            if (ap.Canceled)
                            {
                                app_status = AppStatus.Canceled;
                            }
                        }
                        else
                        {
                            // Otherwise the local status wins, so a driver's choice is kept across
                            // syncs.
                            app_status = (AppStatus)dbApp.Status;
                        }

                        Data.Tables.Appointment appointment = new Data.Tables.Appointment(ap,app_status);

                        // The whole row is replaced from the server data, and only the status
                        // comes from the branch above.
                        Helper.dbHelper.db.Update(appointment);

                    }
                }
                catch (Exception ex)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        Helper.ShowMessage("Φόρτωση ραντεβού", ex.Message, Snackbar.LengthLong);

                    });

                }
            }
            // Wraps the count in an already-completed task, so awaiting it continues at once.
            return await Task.FromResult(i);
        }

        /// <summary>
        /// Upserts each server roll by OID: it inserts rolls that are not found and overwrites
        /// those that are. A failure on one roll is ignored and the loop goes on to the next.
        /// </summary>
        private void Deliveries_GetRoolsAppsCompleted(object sender, AlsaTix.Deliveries.GetRollsCompletedEventArgs e)
        {
            if (!Equals(e.Result, null))
            {
                foreach (AlsaTix.Deliveries.Roll rll in e.Result)
                {
                    try
                    {

                        Data.Tables.Roll roll = Helper.dbHelper.db.Find<Data.Tables.Roll>(rll.OID);


                        if (roll == null)
                        {
                            Data.Tables.Roll dBAppsRoll = new Data.Tables.Roll(rll);
                            Helper.dbHelper.db.Insert(dBAppsRoll);
                        }
                        else
                        {
                            Data.Tables.Roll dBAppsRoll = new Data.Tables.Roll(rll);
                            Helper.dbHelper.db.Update(dBAppsRoll);

                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        #endregion


    }
}
