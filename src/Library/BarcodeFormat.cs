namespace AlsaTix.Library
{
    /// <summary>
    /// Unknown comes first so that a default or unset value means no format.
    /// </summary>
    public enum BarcodeFormat
    {
        /// <summary>
        /// No format specified.
        /// </summary>
        Unknown,
        /// <summary>
        /// EAN-8
        /// </summary>
        Ean8,
        /// <summary>
        /// EAN-13
        /// </summary>
        Ean13,
        /// <summary>
        /// CODE-39
        /// </summary>
        Code39,
        /// <summary>
        /// CODE-128
        /// </summary>
        Code128
    }
}
