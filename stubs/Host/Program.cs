// Host: the program a user starts; it runs the app on the Android stand-in and reads the user's commands.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Host PORT: the app's data in the documents folder (HOME), its server on 127.0.0.1:PORT. Shows the screen
        /// after every step and whenever it changes by itself, and reads one command a line until quit or the end.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 1 || !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out var port))
            {
                Console.Error.WriteLine("usage: Host.exe PORT   (the server replacement's port on 127.0.0.1)");
                return 2;
            }
            Console.OutputEncoding = new System.Text.UTF8Encoding(false);
            var session = new Session(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), port);
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            Console.Write(session.Launch());
            while (!lines.IsCompleted)
            {
                if (lines.TryTake(out var line, 300))
                {
                    if (line.Trim() == "quit")
                    {
                        break;
                    }
                    Console.WriteLine("> " + line.Trim());
                    Console.Write(session.Execute(line));
                }
                else
                {
                    Console.Write(session.Poll());
                }
            }
            return 0;
        }
    }
}
