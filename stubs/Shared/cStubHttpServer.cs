/*
 * Shared by the stand-in servers in stubs/ (cockpit server, agent API, M42 server): a plain
 * HttpListener on http://127.0.0.1:<port>/ that hands every request to the server's handler on a
 * worker thread, plus small helpers to read the request and write JSON answers.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace F4SD.Stubs
{
    internal class cStubHttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Func<HttpListenerContext, Task> handler;
        public int Port { get; }
        public string BaseUrl => $"http://127.0.0.1:{Port}/";

        public cStubHttpServer(int port, Func<HttpListenerContext, Task> handler)
        {
            Port = port;
            this.handler = handler;
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch { return; }
                Task.Run(async () =>
                {
                    try { await handler(context); }
                    catch (Exception ex) { try { Reply(context, 500, ex.Message, "text/plain"); } catch { } }
                });
            }
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch { }
        }

        /// <summary>Path segments below the root, lower case, empty ones dropped ("//api/x/" gives api, x).</summary>
        public static string[] Segments(HttpListenerContext context)
            => context.Request.Url.AbsolutePath.ToLowerInvariant().Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

        public static string Body(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        public static T Body<T>(HttpListenerContext context) => JsonConvert.DeserializeObject<T>(Body(context));

        public static string Query(HttpListenerContext context, string name) => context.Request.QueryString[name];

        public static int? QueryInt(HttpListenerContext context, string name) => int.TryParse(Query(context, name), out int value) ? value : (int?)null;

        /// <summary>User name and password of a Basic authorization header, or null.</summary>
        public static Tuple<string, string> BasicAuth(HttpListenerContext context)
        {
            string header = context.Request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return null;
            string[] parts = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())).Split(new[] { ':' }, 2);
            return Tuple.Create(parts[0], parts.ElementAtOrDefault(1) ?? "");
        }

        public static string BearerToken(HttpListenerContext context)
        {
            string header = context.Request.Headers["Authorization"];
            return header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
        }

        public static void Json(HttpListenerContext context, object value) => Reply(context, 200, JsonConvert.SerializeObject(value));

        public static void Reply(HttpListenerContext context, int status, string body = "", string contentType = "application/json")
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        /// <summary>The value after "--name" in the command line, or the default.</summary>
        public static string Arg(string[] args, string name, string defaultValue = null)
        {
            int index = Array.FindIndex(args, arg => arg.Equals("--" + name, StringComparison.OrdinalIgnoreCase));
            return index >= 0 && index + 1 < args.Length ? args[index + 1] : defaultValue;
        }

        /// <summary>Runs a stand-in from its Main until the process is ended.</summary>
        public static void RunUntilEnded(string name, cStubHttpServer server)
        {
            Console.WriteLine($"{name} stand-in listening on {server.BaseUrl} (end with Ctrl+C)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
