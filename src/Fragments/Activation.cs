/*
 * Shows the activation page: OnCreateView inflates the RootActivation layout, keeps its
 * replaceSerial edit box in Serial and sets that box's input type before handing the view back;
 * OnCreate adds nothing to the base behaviour.
 */
using System.Net.Http;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

using AndroidX.Activity.Result;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;

using EDMTDev.ZXingXamarinAndroid;

using AlsaTix.Data.Tables;

using static Android.Icu.Text.CaseMap;
using static Android.Icu.Text.ListFormatter;

using Fragment = AndroidX.Fragment.App.Fragment;

namespace AlsaTix.Fragments
{
    public class Activation : Fragment
    {
        private AppCompatEditText Serial;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        // Use this to return your custom view for this Fragment
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
                // Passing false leaves attaching the view to the container to the fragment
                // manager.
                View view = inflater.Inflate(Resource.Layout.RootActivation, container, false);
                Serial = view.FindViewById<AppCompatEditText>(Resource.Id.replaceSerial);
                // Assigning InputType replaces whatever input type the layout gave this box rather
                // than adding to it.
                Serial.InputType = InputTypes.MaskVariation;
                return view;
        }
    }
}
