// Host device stand-in: the Viva payment app; it takes a sale link (vivapayclient://) and opens the app's callback link with the status the host chose.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using StandIn;

namespace Host.Devices
{
    /// <summary>
    /// Answers a vivapayclient link by posting the opening of its callback link, carrying a status
    /// from Outcome, the request's echoed action, id and amount, and random card fields only on
    /// success.
    /// </summary>
    public sealed class VivaApp
    {
        static readonly Random Random = new Random();

        /// <summary>How the next payment ends: success, fail or abort.</summary>
        public string Outcome { get; set; } = "success";

        internal void Answer(Intent request, Action<Result, Intent> reply)
        {
            var uri = request.Data;
            var callback = uri?.Scheme == "vivapayclient" ? uri.GetQueryParameter("callback") : null;
            if (callback == null)
            {
                throw new ActivityNotFoundException("No Activity found to handle " + request);
            }
            var ok = Outcome == "success";
            var fields = new[]
            {
                "status", ok ? "success" : Outcome == "abort" ? "ABORTED" : "fail",
                "message", ok ? "Transaction successful" : Outcome == "abort" ? "Transaction aborted" : "Transaction declined",
                "action", uri.GetQueryParameter("action"),
                "clientTransactionId", uri.GetQueryParameter("clientTransactionId"),
                "amount", uri.GetQueryParameter("amount"),
            }.ToList();
            if (ok)
            {
                string Digits(int n) => string.Concat(Enumerable.Range(0, n).Select(i => Random.Next(10)));
                fields.AddRange(new[]
                {
                    "transactionId", Guid.NewGuid().ToString(), "orderCode", Digits(16), "shortOrderCode", Digits(10), "tid", Digits(8),
                    "rrn", Digits(12), "referenceNumber", Digits(6), "authorisationCode", Digits(6), "verificationMethod", "CHIP-PIN",
                    "cardType", "VISA", "accountNumber", "4111********" + Digits(4), "paymentMethod", "CARD", "aadeTransactionId", Digits(20),
                });
            }
            var query = string.Join("&", Enumerable.Range(0, fields.Count / 2).Where(i => fields[2 * i + 1] != null)
                .Select(i => fields[2 * i] + "=" + Uri.EscapeDataString(fields[2 * i + 1])));
            Device.Post(() => Device.OpenUri(callback + (callback.Contains("?") ? "&" : "?") + query));
        }
    }
}
