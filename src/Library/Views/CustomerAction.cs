/*
 * Builds a composite view from the customer_action layout and exposes its phone text, caption and
 * call and SMS images to callers. The integer passed to the constructor is kept in Tag and read
 * back by both PhoneAction and phoneType, so one number selects both the action and the phone
 * type. Construction sets Tag, inflates the layout, looks up the children and then calls
 * ApplyFormat, which parses Tag.
 */
using Android.Content;
using Android.Util;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Print.Pdf;
using Android.Print;
using Java.IO;
using Android.OS;
using Android.Runtime;

namespace AlsaTix.Library.Views
{
    /// <summary>
    /// The registered Java name lets XML layouts refer to this view as AlsaTix.CustomerAction.
    /// </summary>
    [global::Android.Runtime.Register("AlsaTix.CustomerAction")]
    [global::System.ComponentModel.DesignTimeVisibleAttribute(true)]
    class CustomerAction : RelativeLayout
    {
        TextView _phone;
        TextView _caption;
        ImageView _call;
        ImageView _sms;
        public enum PhoneTypeEnum
        {
            HomePhone = 0,
            WorkPhone = 1,
            MobilePhone = 2
        }
        public enum PhoneActionEnum
        {
            PhoneCall = 0,
            Sms = 1
        }
        /// <summary>
        /// Tag must be set before Initialize, because ApplyFormat reads it through Tag.ToString()
        /// and would throw on a null Tag.
        /// </summary>
        public CustomerAction(Context context, int t) : base(context)
        {
            this.Tag = t;
            Initialize();
        }

        protected void Initialize()
        {
            // Inflating with this as the root attaches the layout's children here, so the
            // FindViewById calls below must come after it.
            Inflate(Context, Resource.Layout.customer_action, this);
            HapticFeedbackEnabled = true;

            _phone = FindViewById<TextView>(Resource.Id.Phone);
            _caption = FindViewById<TextView>(Resource.Id.Caption);
            _call = FindViewById<ImageView>(Resource.Id.ImageCall);
            _sms = FindViewById<ImageView>(Resource.Id.ImageSms);
            ApplyFormat();
        }


        public override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);
        }

        public TextView Phone 
        {
            get { return _phone; }
        }
        public TextView Caption
        {
            get { return _caption; }
        }
        public ImageView Call
        {
            get { return _call; }
        }
        public ImageView Sms
        {
            get { return _sms; }

        }
        public PhoneActionEnum PhoneAction
        {
            // Both enums are cast from the same Tag value: 0 gives PhoneCall and HomePhone, 1
            // gives Sms and WorkPhone, and 2 gives MobilePhone along with a PhoneAction value that
            // matches no named member.
            get { return (PhoneActionEnum)(System.Convert.ToInt32(Tag.ToString())); }
        }
        public PhoneTypeEnum phoneType
        {
            get { return (PhoneTypeEnum)(System.Convert.ToInt32(Tag.ToString())); }
        }
        public void ApplyFormat()
        {
            switch (PhoneAction)
            {
                case PhoneActionEnum.PhoneCall:
                {
                    break;
                }
                case PhoneActionEnum.Sms:

                break;
            }

            switch (phoneType)
            {
                case PhoneTypeEnum.HomePhone:
                    break;
                case PhoneTypeEnum.WorkPhone:
                    break;
                case PhoneTypeEnum.MobilePhone:
                    break;
                default:
                    break;
            }
        }
    }

}
