/*
 * Pairs a phone action kind with a phone number and caption.
 */
using AlsaTix.Library;

namespace AlsaTix.Fragments
{
    class CustomerActions
    {
        public PhoneActionEnum Action;
        public string Phone;
        public string Caption;
    }

}
