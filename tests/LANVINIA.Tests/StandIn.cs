using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DotnetSpider.Core.HttpHelpers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LANVINIA.Tests
{
    /// <summary>
    /// Starts stubs/stub_server.py, points the .NET default proxy at it, works in a temp folder
    /// and logs the anchor in as the login form would.
    /// </summary>
    public class StandIn : IDisposable
    {
        private readonly Process server;

        public StandIn()
        {
            // Walks up the parent folders until stubs/stub_server.py is found. Once past the root,
            // Path.Combine gets null and throws.
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs", "stub_server.py"))) root = Path.GetDirectoryName(root);
            // Port 0 lets the system pick a free port. The listener is stopped so that the stub
            // can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(root, "stubs", "stub_server.py")}\" {port}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Waits for the stub's first output line so that no request goes out before it is
            // listening.
            server.StandardOutput.ReadLine();
            // Every HttpWebRequest, including those to the site names, now goes through the stub.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
            // Each run gets a fresh folder, so Loger.log and Data\config.ini start empty.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            Login("anchor");
        }

        public static void Login(string user)
        {
            HttpHelper.GetHtml(new HttpItem { URL = "https://login.taobao.com/member/login.jhtml?user=" + Uri.EscapeDataString(user) });
            // The uid comes from the unb cookie that the stub's login reply sets.
            CookieManager.Instance.CurrUser = new SoftUser { LiveUserUid = HttpHelper.GetCookieValueFromKey("unb") };
        }

        public void Dispose()
        {
            // Only the stub process is stopped. The temp folder stays behind.
            server.Kill();
        }
    }

    [CollectionDefinition("stand-in")]
    public class StandInCollection : ICollectionFixture<StandIn>
    {
    }
}
