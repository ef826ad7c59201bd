// The HTTP listener on 127.0.0.1 that the server stand-ins share; it answers one request at a
// time.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace StandIns
{
    public abstract class LoopbackServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public string Prefix { get; }

        protected LoopbackServer(int port)
        {
            Prefix = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Prefix);
            _listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    var body = new MemoryStream();
                    context.Request.InputStream.CopyTo(body);
                    Handle(context, body.ToArray());
                }
                catch (Exception ex)
                {
                    Answer(context, 500, "{\"error\":{\"code\":\"InternalServerError\",\"message\":" + Newtonsoft.Json.JsonConvert.ToString(ex.Message) + "}}");
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        protected abstract void Handle(HttpListenerContext context, byte[] body);

        protected static void Answer(HttpListenerContext context, int status, string body)
        {
            context.Response.StatusCode = status;
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
