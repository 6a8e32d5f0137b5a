using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using AlsaTix.Library;
using Host;
using StandIn;
using Xunit;

namespace AlsaTix.Tests
{
    /// <summary>
    /// One device and one server replacement for the whole run: the server on a free port of
    /// 127.0.0.1 with a data folder of its own, the device in the documents folder (HOME) that
    /// test.sh gives the run, and the app's settings pointing at the server.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        readonly Process server;

        public int Port { get; }

        public AppFixture()
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string root = Path.GetDirectoryName(typeof(AppFixture).Assembly.Location);
            while (!File.Exists(Path.Combine(root, "AlsaTix.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            Port = FreePort();
            server = Process.Start(new ProcessStartInfo("mono")
            {
                Arguments = $"\"{Path.Combine(root, "stubs/Server/bin/Debug/net48/Server.exe")}\" {Port} \"{Path.Combine(home, "server")}\"",
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            while (!(server.StandardOutput.ReadLine() ?? throw new InvalidOperationException("The server did not start.")).StartsWith("listening"))
            {
            }
            Session = new Host.Session(Path.Combine(home, "device"), Port);
        }

        /// <summary>The device with the app, as the host runs it.</summary>
        public Host.Session Session { get; }

        /// <summary>
        /// Points the app at the server replacement on this port, as the communication settings do.
        /// </summary>
        public static void UseServer(int port)
        {
            Settings.UseLocalConnection = true;
            Settings.LocalServer = "127.0.0.1";
            Settings.ServerPort = port.ToString();
            Helper.ResetApi();
        }

        /// <summary>
        /// Starts the app from its icon as on a device where nobody has logged in yet (the login
        /// kept by an earlier test cleared), past the splash to the login screen.
        /// </summary>
        public static void ToLogin(Session session)
        {
            Settings.IsLoged = false;
            session.Launch();
            Assert.True(Device.WaitFor(() => ((Activities.Root)Device.CurrentActivity).SupportFragmentManager.Fragments.Any(f => f is Fragments.login && f.View != null), 10000));
            Assert.True(Device.WaitIdle());
        }

        /// <summary>Starts the app and logs in, which opens the calendar.</summary>
        public static void LogIn(Session session)
        {
            ToLogin(session);
            session.Tap("LoginButton");
        }

        /// <summary>
        /// Runs a step on the UI thread, as the screens start their web-service calls, and waits until
        /// the app is idle again (the call answered and its handlers run).
        /// </summary>
        public static void Call(Action start)
        {
            Device.Run(start);
            Assert.True(Device.WaitIdle());
        }

        /// <summary>The number of rows of a table of the device's database.</summary>
        public static int Count(string table) => Helper.dbHelper.db.ExecuteScalar<int>($"select count(*) from {table}");

        /// <summary>
        /// Downloads reference tables as the app's download does: each handler of
        /// Helper.OnComplete is attached to the web service's event it answers (FloorCompleted for
        /// its FloorCompletedEventArgs), the call is started on the UI thread for this device (and for
        /// the chosen truck, the rolls), and when the answer is stored the handler is detached again.
        /// </summary>
        public static void Download(params Delegate[] handlers)
        {
            var ws = Helper.Deliveries;
            foreach (var handler in handlers)
            {
                string call = Regex.Replace(handler.Method.GetParameters()[1].ParameterType.Name, "CompletedEventArgs$", "");
                var completed = ws.GetType().GetEvent(call + "Completed");
                var stored = Delegate.CreateDelegate(completed.EventHandlerType, handler.Method);
                var start = ws.GetType().GetMethods().Single(m => m.Name == call + "Async" && m.GetParameters().All(p => p.ParameterType == typeof(string)));
                Call(() =>
                {
                    completed.AddEventHandler(ws, stored);
                    start.Invoke(ws, start.GetParameters().Select(p => (object)(p.Name == "Truck" ? Settings.Truck : Helper.DID)).ToArray());
                });
                Device.Run(() => completed.RemoveEventHandler(ws, stored));
            }
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            server.Kill();
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
