/*
 * Holds the company's own details for the receipt header: title, address, phones, VAT number, the
 * keys of its tax office and profession, two page texts and two logos. The copying constructor
 * lets the Auxiliary base copy the shared fields, then copies each of these unchanged.
 */
using System;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    /// <summary>
    /// The company whose details and logos head the receipts.
    /// </summary>
    public class Company : Auxiliary
    {

        public string title { get; set; }
        public string address { get; set; }
        public string phone1 { get; set; }
        public string phone2 { get; set; }
        public string vat { get; set; }
        /// <summary>
        /// taxoffice and proffession hold keys of other rows, not names; the spellings match the
        /// source's.
        /// </summary>
        public Guid taxoffice { get; set; }
        public Guid proffession { get; set; }
        /// <summary>
        /// page_prices and page_terms are copied as plain text; nothing here checks or reads them.
        /// </summary>
        public string page_prices { get; set; }
        public string page_terms { get; set; }
        public byte[] Icon { get; set; }
        public byte[] Icon_wcd { get; set; }

        public Company()
        {
        }

        public Company(Deliveries.Company r)
            : base(r)
        {
            title = r.title;
            address = r.address;
            phone1 = r.phone1;
            phone2 = r.phone2;
            vat = r.vat;
            taxoffice = r.taxoffice;
            proffession = r.proffession;
            page_prices = r.page_prices;
            page_terms = r.page_terms;
            // The source names this logo ICON.
            Icon = r.ICON;
            Icon_wcd = r.Icon_wcd;
        }

    }

}
