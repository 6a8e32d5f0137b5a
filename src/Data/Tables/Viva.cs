/*
 * Row that stores the outcome of one card payment, linked to a delivery by the Delivery Guid. It
 * keeps the transaction's codes and identifiers as strings, an int amount, a transaction date and
 * a Result text.
 */
using System;
using AlsaTix.Data.Attributes;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    public class Viva : GuidBase
    {

        public Guid Delivery { get; set; }
        public string aid { get; set; }
        public string status { get; set; }
        public string message { get; set; }
        public string action { get; set; }
        public string clientTransactionId { get; set; }
        public int amount { get; set; }
        public string rrn { get; set; }
        public string verificationMethod { get; set; }
        public string cardType { get; set; }
        public string accountNumber { get; set; }
        public string referenceNumber { get; set; }
        public string authorisationCode { get; set; }
        public string tid { get; set; }
        public string orderCode { get; set; }
        public DateTime transactionDate { get; set; }
        public string transactionId { get; set; }
        public string paymentMethod { get; set; }
        public string shortOrderCode { get; set; }
        public string aadeTransactionId { get; set; }
        public string Result { get; set; }

        public Viva()
        {
            // Every new instance gets a fresh random OID; any OID assigned after construction
            // replaces it.
            OID = Guid.NewGuid();
        }

    }

}
