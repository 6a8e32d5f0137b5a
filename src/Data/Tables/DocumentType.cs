/*
 * Document type row with two footer texts and a terms text, filled from a delivered document type.
 */
using AlsaTix.Deliveries;
using AlsaTix.Data.Attributes;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    internal class DocumentType : Auxiliary
    {

        /// <summary>
        /// If Auxiliary has a member with the same name, new hides it, so code that goes through an
        /// Auxiliary reference reads the base member and not these.
        /// </summary>
        public new string FirstFooter { get; set; }
        public new string SecondFooter { get; set; }
        public new string Terms { get; set; }

        public DocumentType()
        {
        }

        public DocumentType(InfraTable a)
            : base(a)
        {
        }

        public DocumentType(Deliveries.DocumentType r)
            : base(r)
        {
            FirstFooter = r.FirstFooter;
            SecondFooter = r.SecondFooter;
            Terms = r.Terms;
        }
        
    }

}
