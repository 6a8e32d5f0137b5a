using Android.OS;
using Android.Views;

namespace Com.Sunmi.Scanner
{
    /// <summary>
    /// Hard key presses go through SendKeyEvent so the scanner service handles them, separate from
    /// Scan and Stop.
    /// </summary>
    public interface IScanInterface : IInterface
    {
        /// Scanning hard key mode
        void SendKeyEvent(KeyEvent key);

        /// Start scanning
        void Scan();

        /// Stop scanning
        void Stop();

        /// Get scanner model description  <br/>
        /// SE1     return SE1  <br/>
        /// SE4100  return SE4100
        int GetScannerModel();
    }
}
