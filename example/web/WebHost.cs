/*
 * Runs a small HTTP server on the loopback address that passes each request into an ASP.NET
 * application domain and writes back what ASP.NET produced. Start creates the ASP.NET host for the
 * folder and starts a background thread that takes requests one after another. Serve reads each
 * request's whole body and its headers, then hands them to AspNetHost.Process across the domain
 * boundary. Inside that domain, Request feeds the data to HttpRuntime and collects the status,
 * headers and output bytes, and Process blocks until EndOfRequest signals. Reply is serializable,
 * so it crosses back to the caller's domain as a copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Hosting;

namespace WebHostExample
{
    /// <summary>
    /// Serves the ASP.NET pages of a folder on http://127.0.0.1:port/, handing each request to
    /// ASP.NET in this process. Usage: WebHost [folder] [port]; the folder defaults to the site
    /// folder that holds this program's bin, the port to 8080.
    /// </summary>
    public static class WebHost
    {
        public static void Main(string[] args)
        {
            // The base directory is trimmed of its trailing separator so that GetDirectoryName
            // returns its parent: "/srv/site/bin/" becomes "/srv/site/bin" and then "/srv/site".
            string dir = (args.Length > 0) ? args[0] : Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
            int port = (args.Length > 1) ? int.Parse(args[1]) : 8080;
            Start(dir, port);
            Console.WriteLine("Serving " + dir + " on http://127.0.0.1:" + port + "/");
            // The serving thread is a background thread, so Main has to block forever to keep the
            // process alive.
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Starts serving the folder on the port, on a background thread.
        /// </summary>
        public static HttpListener Start(string dir, int port)
        {
            // The returned object is a proxy to an AspNetHost living in a new application domain
            // rooted at the folder's full path.
            AspNetHost host = (AspNetHost)ApplicationHost.CreateApplicationHost(typeof(AspNetHost), "/", Path.GetFullPath(dir));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            System.Threading.Thread t = new System.Threading.Thread(delegate()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext c;
                    // GetContext throws HttpListenerException once the listener is stopped or
                    // closed, and returning then ends the thread. Requests are served one at a
                    // time, because Serve runs on this same thread.
                    try { c = listener.GetContext(); } catch (HttpListenerException) { return; }
                    Serve(host, c);
                }
            });
            t.IsBackground = true;
            t.Start();
            // Stopping the returned listener is the way to end the serving loop.
            return listener;
        }

        private static void Serve(AspNetHost host, HttpListenerContext c)
        {
            // The whole body is read into memory first, because Request tells ASP.NET that the
            // entire entity body is already preloaded.
            MemoryStream body = new MemoryStream();
            c.Request.InputStream.CopyTo(body);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            // The dictionary uses the default case-sensitive comparer, so a header lookup in
            // Request only matches the exact case the client sent.
            foreach (string name in c.Request.Headers.AllKeys)
                headers[name] = c.Request.Headers[name];
            string path = c.Request.Url.AbsolutePath;
            // A request for the site root is served as /Default.aspx, and the query is passed on
            // without its leading '?'.
            Reply reply = host.Process(c.Request.HttpMethod, (path == "/") ? "/Default.aspx" : path,
                c.Request.Url.Query.TrimStart('?'), headers, body.ToArray());
            c.Response.StatusCode = reply.Status;
            foreach (KeyValuePair<string, string> h in reply.Headers)
            {
                // ASP.NET's Content-Length is not copied. Content-Type goes through the
                // ContentType property, and every other header is added as it came.
                if (h.Key == "Content-Length")
                    continue;
                if (h.Key == "Content-Type")
                    c.Response.ContentType = h.Value;
                else
                    c.Response.AddHeader(h.Key, h.Value);
            }
            c.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            c.Response.Close();
        }
    }

    [Serializable]
    public class Reply
    {
        /// <summary>
        /// Stays 200 when ASP.NET never calls SendStatus.
        /// </summary>
        public int Status = 200;
        /// <summary>
        /// A list rather than a dictionary, so repeated header names are all kept, in the order
        /// ASP.NET sent them.
        /// </summary>
        public List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();
        public byte[] Body;
    }

    /// <summary>
    /// Runs in the ASP.NET application domain and processes one request at a time.
    /// </summary>
    public class AspNetHost : MarshalByRefObject
    {
        /// <summary>
        /// HttpRuntime.ProcessRequest can finish the request later on another thread, so the method
        /// waits on Done until EndOfRequest before it copies the collected output bytes into the
        /// reply.
        /// </summary>
        public Reply Process(string verb, string path, string query, Dictionary<string, string> headers, byte[] body)
        {
            Request r = new Request(verb, path, query, headers, body);
            HttpRuntime.ProcessRequest(r);
            r.Done.WaitOne();
            r.Reply.Body = r.Output.ToArray();
            return r.Reply;
        }

        /// <summary>
        /// A null lease keeps this remoted object alive however long the server sits idle; without
        /// it the caller's proxy could stop working after the default remoting lifetime.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    // A request as ASP.NET sees it: the verb, headers and body of the browser's request, and the
    // status, headers and bytes of the reply.
    internal class Request : SimpleWorkerRequest
    {
        private string verb;
        private Dictionary<string, string> headers;
        private byte[] body;
        internal Reply Reply = new Reply();
        internal MemoryStream Output = new MemoryStream();
        internal System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);

        /// <summary>
        /// The path is given to the base class without its leading slash. Anything written to the
        /// base writer is discarded, while output bytes are caught by SendResponseFromMemory.
        /// </summary>
        internal Request(string verb, string path, string query, Dictionary<string, string> headers, byte[] body)
            : base(path.TrimStart('/'), query, TextWriter.Null)
        {
            this.verb = verb;
            this.headers = headers;
            this.body = body;
        }

        public override string GetHttpVerbName() { return verb; }
        /// <summary>
        /// Known headers are looked up by name in the same dictionary, and a missing header gives
        /// null.
        /// </summary>
        public override string GetKnownRequestHeader(int index) { return GetUnknownRequestHeader(GetKnownRequestHeaderName(index)); }
        public override string GetUnknownRequestHeader(string name)
        {
            string v;
            return headers.TryGetValue(name, out v) ? v : null;
        }
        public override byte[] GetPreloadedEntityBody() { return body; }
        /// <summary>
        /// True, so ASP.NET reads no further body beyond the preloaded bytes.
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override void SendStatus(int statusCode, string statusDescription) { Reply.Status = statusCode; }
        public override void SendKnownResponseHeader(int index, string value) { SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value); }
        public override void SendUnknownResponseHeader(string name, string value) { Reply.Headers.Add(new KeyValuePair<string, string>(name, value)); }
        /// <summary>
        /// Only the first length bytes are written, because the buffer can be longer than the data.
        /// </summary>
        public override void SendResponseFromMemory(byte[] data, int length) { Output.Write(data, 0, length); }
        /// <summary>
        /// Releases the Process call that is waiting on Done.
        /// </summary>
        public override void EndOfRequest() { Done.Set(); }
    }
}
