namespace AlsaTix.Fragments.Appointments
{
    /// <summary>
    /// The first screen after log-in or the truck choice: <see cref="NewDash"/>, which brings back
    /// the toolbar and the drawer that login hides and draws the week-day header.
    /// </summary>
    public class Calendar : NewDash
    {
    }
}
