/*
 * Java-bound printer service interface that covers firmware updates and status, service and
 * printer identity strings, and the printing of text, columns, bitmaps, barcodes and QR codes.
 * Setup and print calls take an ICallback for their results. The version, serial number and model
 * getters return their strings directly instead.
 */
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Java.Interop;
using System;

namespace Woyou.Aidlservice.Jiuiv5
{
    public interface IWoyouService : global::Android.OS.IInterface, global::Android.Runtime.IJavaObject, global::System.IDisposable, IJavaPeerable
    {
        /// <summary>
        /// Progress and completion of the firmware transfer come back through the IYmodemSPI
        /// argument.
        /// </summary>
        void UpdateFirmware(byte[] buffer, long size, string filename, IYmodemSPI iapInterface);
        int GetFirmwareStatus();
        string GetServiceVersion();
        void PrinterInit(ICallback callback);
        void PrinterSelfChecking(ICallback callback);
        string GetPrinterSerialNo();
        string GetPrinterVersion();
        string GetPrinterModal();
        void GetPrintedLength(ICallback callback);
        void LineWrap(int n, ICallback callback);
        void SendRAWData(byte[] data, ICallback callback);
        void SetAlignment(int alignment, ICallback callback);
        void SetFontName(string typeface, ICallback callback);
        void SetFontSize(float fontsize, ICallback callback);
        void PrintText(string text, ICallback callback);
        void PrintTextWithFont(string text, string typeface, float fontsize, ICallback callback);
        /// <summary>
        /// Takes the text, width and alignment of each column as parallel arrays, one entry per
        /// column.
        /// </summary>
        void PrintColumnsText(string[] colsTextArr, int[] colsWidthArr, int[] colsAlign, ICallback callback);
        void PrintBitmap(Bitmap bitmap, ICallback callback);
        void PrintBarCode(string data, int symbology, int height, int width, int textposition, ICallback callback);
        void PrintQRCode(string data, int modulesize, int errorlevel, ICallback callback);
        void PrintOriginalText(string text, ICallback callback);
    }
}
