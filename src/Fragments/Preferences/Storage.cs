/*
 * Drives the storage settings screen: barcode type, barcode scenario, automatic code method,
 * default service, default month, days back and barcode prefix. OnStart fills every summary
 * through the Set helpers and Library.Settings. The shared-preference listener is registered in
 * OnResume and removed in OnPause, and it calls the matching helper when a key changes. The
 * default service is handled apart from the others: a click builds a single-choice dialog from the
 * services in Helper.dbHelper and writes the chosen id back to Library.Settings. Each helper turns
 * a stored number or id into display text, either a string resource or a looked-up name.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Preference;
using System;
using System.Linq;
using AlsaTix.Library;

namespace AlsaTix.Fragments.Preferences
{

    public class Storage : PreferenceFragmentCompat, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        private string NewVal;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                // With readAgain false, these defaults only fill keys when the default-values flag
                // has not been set before.
                PreferenceManager.SetDefaultValues(Activity, Resource.Xml.root_prefs_printer, false);
            }
            catch (System.Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message, false);
            }
        }

        public override void OnCreatePreferences(Bundle savedInstanceState, string rootKey)
        {
            try
            {
                AddPreferencesFromResource(Resource.Xml.root_prefs_storage);
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message, false);
            }
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
        {
            // AdvanceDiscount and BarCodePrefix changes do nothing here. The prefix summary is set
            // only in OnStart.
            switch (key)
            {
                case "BarCodeType":
                    SetBarcode();
                    break;
                case "BarCodeScenario":
                    SetScenario();
                    break;
                case "AutoCodesMethod":
                    SetMethod();
                    break;
                case "AdvanceDiscount":

                    break;
                case "BarCodePrefix":
                    break;
                case "DefaultService":
                    SetDefaultService();
                    break;
                case "DefaultMonth":
                    SetDefaultMonth();
                    break;
                case "DaysBack":
                    SetDaysBack();
                    break;
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            try
            {
                // SetBarcode, SetMethod and SetScenario have no try of their own and rely on this
                // catch. The first exception skips every helper after it, so the later summaries
                // stay unset.
                SetBarcode();
                SetMethod();
                SetScenario();
                SetDefaultService();
                SetDefaultMonth();
                SetDaysBack();
                FindPreference("BarCodePrefix").Summary = Library.Settings.BarCodePrefix;

            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message, false);
            }
        }

        public override void OnStop()
        {
            base.OnStop();

        }

        public override void OnPause()
        {
            base.OnPause();
            try
            {
                PreferenceManager.SharedPreferences.UnregisterOnSharedPreferenceChangeListener(this);
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message, false);
            }
        }
        public override void OnResume()
        {
            base.OnResume();
            try
            {
                PreferenceManager.SharedPreferences.RegisterOnSharedPreferenceChangeListener(this);
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message, false);
            }
        }

        public override bool OnPreferenceTreeClick(Preference preference)
        {
            if (preference.Key == "DefaultService")
            {
                // Names and ids come from the same Services sequence, so index i of names labels
                // index i of Values.
                string[] names = AlsaTix.Library.Helper.dbHelper.Services.Select(s => s.DESCRIPTION).ToArray();
                string[] Values = AlsaTix.Library.Helper.dbHelper.Services.Select(s => s.OID.ToString()).ToArray();

                // Finds the stored service in Values by its string form. For Values [a, b, c] and
                // a stored id equal to b, selected is 1. With no match, FirstOrDefault gives null,
                // IndexOf returns -1 and the dialog opens with nothing checked.
                int selected = Values.ToList().IndexOf(Values.Where(v => v == Library.Settings.DefaultService.ToString()).FirstOrDefault());

                // One handler serves both buttons and tells them apart by args.Which. The negative
                // button only lets the dialog close.
                EventHandler<DialogClickEventArgs> selectHandler = delegate (object s, DialogClickEventArgs args)
                {
                    switch (args.Which)
                    {
                        case (int)DialogButtonType.Positive:
                            {
                                // With nothing checked CheckedItemPosition is -1, and the stored
                                // service is kept.
                                int sel = ((((AlertDialog)s).ListView).CheckedItemPosition);
                                if (sel < 0)
                                {
                                    break;
                                }
                                // Values[sel] is the OID string of the checked row and is parsed
                                // back to a Guid. SetDefaultService is called straight after, so
                                // the summary shows the new name at once.
                                Library.Settings.DefaultService = Guid.Parse(Values[sel]);
                                SetDefaultService();
                                break;
                            }
                        case (int)DialogButtonType.Negative:
                            break;
                    }

                };
                // The empty item listener lets a tap move only the check mark. Nothing is saved
                // until the positive button reads CheckedItemPosition.
                new AlertDialog.Builder(Activity)
                   .SetTitle(Resource.String.pref_defaultserive_title)
                        .SetPositiveButton("Εντάξει", selectHandler)
                        .SetNegativeButton("Ακυρο", selectHandler)
                        .SetSingleChoiceItems(names, selected, delegate (object sender, DialogClickEventArgs args)
                        {

                        }).Show();


            }

            // The base handler still runs for DefaultService, after the dialog has been shown.
            return base.OnPreferenceTreeClick(preference);
        }

        /// <summary>
        /// Turns the stored service id into its DESCRIPTION by searching Services with Find. Any
        /// failure during the lookup is reported, and the previous summary is kept.
        /// </summary>
        private void SetDefaultService()
        {
            try
            {
                Preference Pref = FindPreference("DefaultService");
                var ss = Library.Settings.DefaultService;
                string LocalValue = AlsaTix.Library.Helper.dbHelper.Services.Find(x => x.OID == ss).DESCRIPTION;
                Pref.Summary = LocalValue;
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message, false);
            }
        }
        private void SetDefaultMonth()
        {
            try
            {
                ListPreference Pref = (ListPreference)FindPreference("DefaultMonth");
                // The stored DefaultMonth is used directly as the key into Months. A key that
                // Months lacks throws, which lands in the catch.
                var ss = Library.Settings.DefaultMonth;
                string LocalValue = Library.Data.Helper.Months[ss];
                Pref.Summary = LocalValue;
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message, false);
            }
        }
        private void SetDaysBack()
        {
            try
            {
                ListPreference Pref = (ListPreference)FindPreference("DaysBack");
                // Matches the stored number by its string form, so a DaysBack of 7 picks the entry
                // "7". With no match, FirstOrDefault yields null and the ToString call throws into
                // the catch, so the summary stays as it was.
                long ss = Library.Settings.DaysBack;
                string LocalValue = Library.Data.Helper.DaysBack.Where(o => o == ss.ToString()).FirstOrDefault().ToString();
                Pref.Summary = LocalValue;
            }
            catch (Exception ex)
            {
                Library.Helper.ErrorMessage("", ex.Message, false);
            }
        }
        /// <summary>
        /// The stored number is cast to BarcodeFormat. Only Unknown, Ean8, Ean13, Code39 and
        /// Code128 get a summary; any other format leaves it unchanged.
        /// </summary>
        private void SetBarcode()
        {
            var B = (ListPreference)FindPreference("BarCodeType");
            switch ((BarcodeFormat)Library.Settings.BarCodeType)
            {
                case BarcodeFormat.Unknown:
                    B.SetSummary(Resource.String.barcode_unknown);
                    break;
                case BarcodeFormat.Ean8:
                    B.SetSummary(Resource.String.barcode_ean8);
                    break;
                case BarcodeFormat.Ean13:
                    B.SetSummary(Resource.String.barcode_ean13);
                    break;
                case BarcodeFormat.Code39:
                    B.SetSummary(Resource.String.barcode_code39);
                    break;
                case BarcodeFormat.Code128:
                    B.SetSummary(Resource.String.barcode_code128);
                    break;
            }
        }
        /// <summary>
        /// Scenarios 0 to 4 map to code only, discount only, price only, code and discount, and
        /// code and price. Other numbers leave the summary as it was.
        /// </summary>
        private void SetScenario()
        {
            var S = (ListPreference)FindPreference("BarCodeScenario");
            switch (Library.Settings.BarCodeSchenario)
            {
                case 0:
                    S.SetSummary(Resource.String.barcodescenario_onlycode);
                    break;
                case 1:
                    S.SetSummary(Resource.String.barcodescenario_onlydiscount);
                    break;
                case 2:
                    S.SetSummary(Resource.String.barcodescenario_onlyprice);
                    break;
                case 3:
                    S.SetSummary(Resource.String.barcodescenario_codeanddiscount);
                    break;
                case 4:
                    S.SetSummary(Resource.String.barcodescenario_codeandprice);
                    break;
            }
        }
        /// <summary>
        /// Methods 0, 1 and 2 each get their own string, and any other number sets no summary.
        /// </summary>
        private void SetMethod()
        {
            var M = (ListPreference)FindPreference("AutoCodesMethod");
            switch (Library.Settings.AutoCodesMethod)
            {
                case 0:
                    M.SetSummary(Resource.String.autocodes_zero);
                    break;
                case 1:
                    M.SetSummary(Resource.String.autocodes_one);
                    break;
                case 2:
                    M.SetSummary(Resource.String.autocodes_two);
                    break;
            }
        }
    }
}
