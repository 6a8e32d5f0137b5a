/*
 * Names the two phone actions, a voice call or an SMS.
 */
namespace AlsaTix.Fragments
{
    public enum PhoneActionEnum
    {
        PhoneCall,
        Sms
    }
}
