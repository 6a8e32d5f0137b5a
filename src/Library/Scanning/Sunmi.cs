/*
 * Starts and binds the scanner service through an explicit package and action, then forwards scan
 * requests and model queries to it. Binding completes asynchronously. Until ServiceConnection
 * reports the connection, scan does nothing and Model returns -1. Dispose unbinds but does not
 * stop the started service.
 */
using System;
using Android.Content;
using Com.Sunmi.Scanner;

namespace AlsaTix.Library.Scanning
{
    public class Sunmi : IDisposable
    {
        private Context context;
        private Intent intent = new Intent();
        private ServiceConnection connService = new ServiceConnection();

        public Sunmi(Context context) 
        {
            this.context = context;
            this.intent.SetPackage("com.sunmi.scanner");
            this.intent.SetAction("com.sunmi.scanner.IScanInterface");
            context.StartService(this.intent);
            // AutoCreate creates the service for this binding if it isn't already running.
            context.BindService(intent, connService, Bind.AutoCreate);
        }

        public void scan()
        {
            if (!Equals(connService.Service, null))
            {
                connService.Service.Scan();
            }
        }

        public int Model()
        {
            if (!Equals(connService.Service, null))
            {
                return connService.Service.GetScannerModel();
            }
            return -1;
        }

        public void Dispose()
        {
            context.UnbindService(connService);
        }
    }
}
