/*
 * Holds a scanned text and the barcode format GetScanResult classified it as.
 */
namespace AlsaTix.Library
{
    public class ScanResult
    {
        public string Text;
        public BarcodeFormat BarcodeFormat;

        public ScanResult(string Value, BarcodeFormat Format)
        {
            Text = Value;
            BarcodeFormat = Format; 
        }

    }

}
