using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using StandIns;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The user's application data (settings, token cache, user licence folder) lives in a
    /// folder of this test run, removed when the run ends.
    /// </summary>
    public abstract class TestEnvironment
    {
        protected static readonly string DataHome = Path.Combine(Path.GetTempPath(), "briveZa-tests-" + Guid.NewGuid().ToString("N"));

        static TestEnvironment()
        {
            Directory.CreateDirectory(DataHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (Directory.Exists(DataHome)) Directory.Delete(DataHome, true); };
        }

        protected static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// A static site on 127.0.0.1: each path answers its text, with 404 for any other.
    /// </summary>
    public class StaticSite : LoopbackServer
    {
        public Dictionary<string, string> Pages { get; } = new Dictionary<string, string>();
        public Dictionary<string, int> Statuses { get; } = new Dictionary<string, int>();

        public StaticSite(int port) : base(port) { }

        protected override void Handle(HttpListenerContext context, byte[] body)
        {
            string path = context.Request.Url.AbsolutePath;
            string page;
            int status;
            if (Statuses.TryGetValue(path, out status))
                Answer(context, status, "");
            else if (Pages.TryGetValue(path, out page))
                Answer(context, 200, page);
            else
                Answer(context, 404, "");
        }
    }
}
