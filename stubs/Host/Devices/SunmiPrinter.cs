// Host: the Sunmi built-in printer stand-in, a printer service whose paper is a list of printed lines.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Graphics;
using Woyou.Aidlservice.Jiuiv5;

namespace Host.Devices
{
    /// <summary>
    /// The printer service the app binds by its action. Text waits on the current line until a line
    /// break or until the paper's width (384 dots, a character half as wide as the font size) is
    /// full; pictures, barcodes and QR codes take lines of their own, written as [what: data].
    /// </summary>
    public class SunmiPrinter : IWoyouServiceStub
    {
        public const string Action = "woyou.aidlservice.jiuiv5.IWoyouService";

        readonly List<string> paper = new List<string>();
        const float PaperWidth = 384;
        readonly StringBuilder line = new StringBuilder();
        float used;

        /// <summary>The device's printer, offered to the app once and the same one afterwards.</summary>
        public static SunmiPrinter Install()
        {
            lock (StandIn.Device.Services)
            {
                if (!(StandIn.Device.Services.TryGetValue(Action, out var service) && service is SunmiPrinter printer))
                {
                    printer = new SunmiPrinter();
                    StandIn.Device.Services[Action] = printer;
                }
                return printer;
            }
        }

        /// <summary>Every line printed so far, oldest first.</summary>
        public IReadOnlyList<string> Paper
        {
            get
            {
                lock (paper)
                {
                    return paper.ToList();
                }
            }
        }

        public bool Bold { get; private set; }

        public int Alignment { get; private set; }

        public float FontSize { get; private set; } = 24;

        void Text(string text, float size, ICallback callback)
        {
            lock (paper)
            {
                foreach (var c in text ?? "")
                {
                    if (c == '\n')
                    {
                        Feed();
                    }
                    else if (c != '\r')
                    {
                        if (used + size / 2 > PaperWidth)
                        {
                            Feed();
                        }
                        line.Append(c);
                        used += size / 2;
                    }
                }
            }
            Done(callback);
        }

        // Prints the current line, even an empty one.
        void Feed()
        {
            paper.Add(line.ToString());
            line.Clear();
            used = 0;
        }

        // A line of its own: what is pending is printed first.
        void Block(string text, ICallback callback)
        {
            lock (paper)
            {
                if (line.Length > 0)
                {
                    Feed();
                }
                paper.Add(text);
            }
            Done(callback);
        }

        static void Done(ICallback callback) => callback?.OnRunResult(true);

        public override void UpdateFirmware(byte[] buffer, long size, string filename, IYmodemSPI iapInterface) =>
            iapInterface?.OnFinishYmodemDownload(false, "This printer takes no firmware.");

        public override int GetFirmwareStatus() => 0;

        public override string GetServiceVersion() => "1.0";

        public override void PrinterInit(ICallback callback)
        {
            lock (paper)
            {
                line.Clear();
                used = 0;
                Bold = false;
                Alignment = 0;
                FontSize = 24;
            }
            Done(callback);
        }

        public override void PrinterSelfChecking(ICallback callback) => Block("[self-check: " + GetPrinterModal() + " " + GetPrinterSerialNo() + "]", callback);

        public override string GetPrinterSerialNo() => "STANDIN-0001";

        public override string GetPrinterVersion() => "1.0";

        public override string GetPrinterModal() => "Sunmi stand-in";

        public override void GetPrintedLength(ICallback callback) => callback?.OnReturnString(Paper.Count.ToString());

        public override void LineWrap(int n, ICallback callback)
        {
            lock (paper)
            {
                if (line.Length > 0)
                {
                    Feed();
                }
                paper.AddRange(Enumerable.Repeat("", n));
            }
            Done(callback);
        }

        // ESC E n turns bold on or off; any other command is printed as its bytes.
        public override void SendRAWData(byte[] data, ICallback callback)
        {
            if (data != null && data.Length == 3 && data[0] == 0x1B && data[1] == 0x45)
            {
                Bold = data[2] != 0;
                Done(callback);
            }
            else
            {
                Block("[raw: " + BitConverter.ToString(data ?? new byte[0]) + "]", callback);
            }
        }

        public override void SetAlignment(int alignment, ICallback callback)
        {
            Alignment = alignment;
            Done(callback);
        }

        public override void SetFontName(string typeface, ICallback callback) => Done(callback);

        public override void SetFontSize(float fontsize, ICallback callback)
        {
            FontSize = fontsize;
            Done(callback);
        }

        public override void PrintText(string text, ICallback callback) => Text(text, FontSize, callback);

        // The size is for this text only.
        public override void PrintTextWithFont(string text, string typeface, float fontsize, ICallback callback) => Text(text, fontsize, callback);

        // Each column's text fitted to its width (in characters) and aligned in it (0 left, 1 centre, 2 right).
        public override void PrintColumnsText(string[] colsTextArr, int[] colsWidthArr, int[] colsAlign, ICallback callback)
        {
            var row = new StringBuilder();
            for (var i = 0; i < colsTextArr.Length; i++)
            {
                var text = colsTextArr[i] ?? "";
                var width = colsWidthArr[i];
                text = text.Length > width ? text.Substring(0, width) : text;
                var space = width - text.Length;
                var left = colsAlign[i] == 2 ? space : colsAlign[i] == 1 ? space / 2 : 0;
                row.Append(' ', left).Append(text).Append(' ', space - left);
            }
            Block(row.ToString().TrimEnd(), callback);
        }

        public override void PrintBitmap(Bitmap bitmap, ICallback callback) => Block("[" + bitmap + "]", callback);

        public override void PrintBarCode(string data, int symbology, int height, int width, int textposition, ICallback callback) =>
            Block("[barcode " + symbology + ": " + data + "]", callback);

        public override void PrintQRCode(string data, int modulesize, int errorlevel, ICallback callback) => Block("[QR: " + data + "]", callback);

        public override void PrintOriginalText(string text, ICallback callback) => Text(text, FontSize, callback);
    }
}
