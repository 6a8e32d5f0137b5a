/*
 * Defines two printing contracts: a printer bound to an Android Context that prints a label or a
 * document by its Guid, in plain or detailed form, and a document split into ten read-only text
 * sections, from Firm to Terms.
 */
using Android.Content;

namespace AlsaTix.Library.Printing
{
    internal interface iPrinter
    {
        Context context { get; }
        void PrintLabel();
        void PrintDocument(System.Guid OID,bool Detailed);
    }

    internal interface iDocument
    {
        string Firm { get; }
        string Header { get; }
        string Customer { get; }
        string Body { get; }
        string Summaries { get; }
        string SpecialItems { get; }
        string Footer { get; }
        string PrintedBy { get; }
        string Remarks { get; }
        string Terms { get; }
    }
}
