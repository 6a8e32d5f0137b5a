// Web-service replacement: the HttpListener host that runs the ASMX service on Mono's System.Web.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Server
{
    public static class Program
    {
        /// <summary>
        /// Server.exe PORT [DATADIR]: serves /AlsaTix/delivery.asmx on 127.0.0.1:PORT, keeping uploads
        /// in DATADIR (default data/server under the current folder).
        /// </summary>
        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string data = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine("data", "server"));
            var host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", AppDomain.CurrentDomain.BaseDirectory);
            host.Start(data, port);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("listening on http://127.0.0.1:" + port + "/AlsaTix/delivery.asmx");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Serve(host, context));
            }
        }

        static void Serve(Host host, HttpListenerContext context)
        {
            HttpListenerRequest q = context.Request;
            HttpListenerResponse r = context.Response;
            try
            {
                var body = new MemoryStream();
                q.InputStream.CopyTo(body);
                var headers = q.Headers.AllKeys.Select(k => new[] { k, q.Headers[k] }).ToArray();
                Reply reply = host.Process(q.HttpMethod, q.Url.AbsolutePath, q.Url.Query.TrimStart('?'), headers, body.ToArray());
                r.StatusCode = reply.Status;
                foreach (string[] h in reply.Headers)
                {
                    if (h[0].Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        r.ContentType = h[1];
                    }
                    else if (!new[] { "Content-Length", "Transfer-Encoding", "Connection", "Keep-Alive", "Server", "Date" }.Contains(h[0], StringComparer.OrdinalIgnoreCase))
                    {
                        r.AddHeader(h[0], h[1]);
                    }
                }
                r.ContentLength64 = reply.Body.Length;
                r.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                r.StatusCode = 500;
            }
            finally
            {
                r.Close();
            }
        }
    }

    [Serializable]
    public class Reply
    {
        public int Status;
        public List<string[]> Headers = new List<string[]>();
        public byte[] Body;
    }

    /// <summary>
    /// Lives in the ASP.NET application domain and runs one request at a time through HttpRuntime.
    /// </summary>
    public class Host : MarshalByRefObject
    {
        int port;

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Start(string dataDir, int port)
        {
            Store.DataDir = dataDir;
            this.port = port;
        }

        public Reply Process(string verb, string path, string query, string[][] headers, byte[] body)
        {
            var w = new Worker(path.TrimStart('/'), query, verb, headers, body, port);
            HttpRuntime.ProcessRequest(w);
            w.Done.WaitOne();
            w.Reply.Body = w.Output.ToArray();
            return w.Reply;
        }
    }

    /// <summary>
    /// A request with its body, recording the response's status, headers and bytes.
    /// </summary>
    class Worker : SimpleWorkerRequest
    {
        readonly string verb, path, query;
        readonly string[][] headers;
        readonly byte[] body;
        readonly int port;
        public readonly Reply Reply = new Reply { Status = 200 };
        public readonly MemoryStream Output = new MemoryStream();
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        public Worker(string page, string query, string verb, string[][] headers, byte[] body, int port)
            : base(page, query, TextWriter.Null)
        {
            this.verb = verb;
            this.path = "/" + page;
            this.query = query;
            this.headers = headers;
            this.body = body;
            this.port = port;
        }

        string Header(string name)
        {
            return headers.Where(h => h[0].Equals(name, StringComparison.OrdinalIgnoreCase)).Select(h => h[1]).FirstOrDefault();
        }

        public override string GetHttpVerbName() { return verb; }
        public override string GetUriPath() { return path; }
        public override string GetFilePath() { return path; }
        public override string GetPathInfo() { return ""; }
        public override string GetFilePathTranslated() { return MapPath(path); }
        public override string GetRawUrl() { return query == "" ? path : path + "?" + query; }
        public override int GetLocalPort() { return port; }
        public override string GetServerName() { return "127.0.0.1"; }
        public override string GetKnownRequestHeader(int index) { return Header(GetKnownRequestHeaderName(index)); }
        public override string GetUnknownRequestHeader(string name) { return Header(name); }

        public override string[][] GetUnknownRequestHeaders()
        {
            return headers.Where(h => GetKnownRequestHeaderIndex(h[0]) < 0).ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return body; }
        public override int GetPreloadedEntityBodyLength() { return body.Length; }
        public override int GetTotalEntityBodyLength() { return body.Length; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription) { Reply.Status = statusCode; }
        public override void SendKnownResponseHeader(int index, string value) { Reply.Headers.Add(new[] { GetKnownResponseHeaderName(index), value }); }
        public override void SendUnknownResponseHeader(string name, string value) { Reply.Headers.Add(new[] { name, value }); }
        public override void SendResponseFromMemory(byte[] data, int length) { Output.Write(data, 0, length); }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            byte[] all = File.ReadAllBytes(filename);
            Output.Write(all, (int)offset, length < 0 ? all.Length - (int)offset : (int)length);
        }

        public override void FlushResponse(bool finalFlush) { }
        public override void EndOfRequest() { Done.Set(); }
    }
}
