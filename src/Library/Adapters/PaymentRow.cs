/*
 * Holds one payment method's label, detail text, summed amount, servicer and enabled flag for
 * PaymentAdapter to display and sort.
 */
using Android.Graphics;
using AlsaTix.Data.Tables;
using AlsaTix.Deliveries;

namespace AlsaTix.Library.Adapters {
    public class PaymentRow {

        public readonly Bitmap image;

        public string Description;
        public string Details;
        public decimal Summary;
        public Servicers servicer;
        public bool Enabled;

        public PaymentRow(Servicers Servicer) {
            servicer = Servicer;
        }
    }
}
