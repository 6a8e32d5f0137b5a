namespace AlsaTix.Library
{
    /// <summary>
    /// What a print sent to the web service is.
    /// </summary>
    public enum PrintType : short
    {
        RECEIPT_VIVA
    }
}
