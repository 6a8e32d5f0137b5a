using System;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    /// <summary>
    /// A floor of a building, for the address of a customer.
    /// </summary>
    public class Floor : Auxiliary
    {

        public Floor()
        {
        }

        public Floor(Deliveries.Floor r)
            : base(r)
        {
        }

    }

}
