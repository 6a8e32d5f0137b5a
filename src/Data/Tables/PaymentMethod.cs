/*
 * Payment method lookup row that adds nothing to Auxiliary; each constructor only forwards to the
 * matching base constructor.
 */
using AlsaTix.Deliveries;
using AlsaTix.Data.Attributes;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    public class PaymentMethod : Auxiliary
    {

        public PaymentMethod()
        {
        }

        public PaymentMethod(InfraTable a)
            : base(a)
        {
        }

        public PaymentMethod(Deliveries.PaymentMethod r)
            : base(r)
        {
        }

    }

}
