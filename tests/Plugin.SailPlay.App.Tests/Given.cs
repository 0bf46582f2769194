using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Plugin.SailPlay.App.Helpers.Config;
using Plugin.SailPlay.App.Models;
using Resto.Front.Api;
using Servers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.SailPlay.App.Tests
{
    /// <summary>The in-memory host from host.json, the stand-in servers and the plug-in's config pointing at them.</summary>
    public static class Given
    {
        public static readonly string Pipe = "reiss-" + Guid.NewGuid().ToString("N");
        public static readonly string Url = $"http://127.0.0.1:{FreePort()}";
        public static readonly StandInServers Servers = new StandInServers("data.json", new Uri(Url).Port, Pipe);

        public static Host Host(Action<PluginConfig> configure = null)
        {
            var config = new PluginConfig
            {
                SailPlayApiUrl = Url + "/sailplay", AtolConnectorUrl = Url + "/atol", RemoteConfigUrl = Url + "/none",
                ReissPipeName = Pipe, StoreDepartmentId = 7
            };
            configure?.Invoke(config);
            new PluginConfigLoader().Save(config);
            lock (Servers.Received) Servers.Received.Clear();
            var host = Resto.Front.Api.Host.Load(File.ReadAllText("host.json"));
            host.Install();
            return host;
        }

        public static Order Order(this Host host, int number) => host.Orders.Single(x => x.Number == number);

        public static string[] Received(string prefix)
        {
            lock (Servers.Received) return Servers.Received.Where(x => x.StartsWith(prefix)).ToArray();
        }

        public static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++) Thread.Sleep(100);
            Assert.True(condition());
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
