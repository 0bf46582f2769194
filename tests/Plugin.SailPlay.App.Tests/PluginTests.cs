using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Clients.LocalChanel.Infrastructure;
using Plugin.SailPlay.App.Extensions.Order;
using Plugin.SailPlay.App.Helpers.Config;
using Plugin.SailPlay.App.Models;
using Plugin.SailPlay.App.Models.Reiss;
using Plugin.SailPlay.App.Services;
using Resto.Front.Api;
using Servers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.SailPlay.App.Tests
{
	/// <summary>The plug-in on the in-memory host from host.json, its config pointing at the stand-in servers.</summary>
	public class PluginTests
	{
		/// <summary>
		/// A fresh GUID in the name gives each test run its own Reiss pipe.
		/// </summary>
		public static readonly string Pipe = "reiss-" + Guid.NewGuid().ToString("N");
		public static readonly string Url = "http://127.0.0.1:" + FreePort();
		/// <summary>
		/// Static initializers run in textual order, so Pipe and Url must stay above this line or
		/// the servers would start with null values.
		/// </summary>
		private static readonly StandInServers Servers = new StandInServers("data.json", new Uri(Url).Port, Pipe);
		private static readonly string LogPath = Path.Combine(Path.GetDirectoryName(PluginConfigLoader.ConfigPath), "Plugin.SailPlay.App.log");

		public static Host Given(Action<PluginConfig> configure = null)
		{
			var config = new PluginConfig
			{
				SailPlayApiUrl = Url + "/sailplay", AtolConnectorUrl = Url + "/atol", RemoteConfigUrl = Url + "/none",
				ReissPipeName = Pipe, StoreDepartmentId = 7, FiscalizeYandexPayment = true
			};
			configure?.Invoke(config);
			new PluginConfigLoader().Save(config);
			// Server threads add to this list while tests read it, so every access takes its lock.
			lock (Servers.Received) Servers.Received.Clear();
			var host = Host.Load(File.ReadAllText("host.json"));
			host.Install();
			return host;
		}

		[Fact]
		public void StartsTheWorkersChecksTheDepartmentAndStopsOnDispose()
		{
			// A null StoreDepartmentId is what produces the logged error awaited below.
			var host = Given(c => { c.StoreDepartmentId = null; c.FiscalizeYandexPayment = false; });
			// Deleting the log first means the polled text comes only from this run.
			File.Delete(LogPath);
			using (new SailPlayPlugin())
			{
				WaitFor(() => File.ReadAllText(LogPath).Contains("[ERR] Не задан атрибут подразделения магазина StoreDepartmentId"));
			}

			Assert.Contains("Plugin stopped", File.ReadAllText(LogPath));
			host.RaiseOrderChanged(Order(host, 1).Id);
			// Gives any Reiss message a late change would cause time to arrive before asserting
			// that none did.
			Thread.Sleep(500);
			Assert.Empty(Received("[reiss]"));
		}

		[Fact]
		public void RemoteConfigIsAppliedAndSaved()
		{
			// Given's defaults are department 7 and no Yandex fiscalization, so 42 and true can
			// only come from remoteConfig in data.json.
			Given(c => { c.RemoteConfigUrl = Url + "/config"; c.FiscalizeYandexPayment = false; });
			new RemoteConfigService().GetAndSaveRemoteConfigs();
			var config = new PluginConfigLoader().Load();
			Assert.Equal(42, config.StoreDepartmentId);
			Assert.True(config.FiscalizeYandexPayment);
			Assert.Equal(Pipe, config.ReissPipeName);
		}

		[Fact]
		public void ClosedYandexPayOrdersAreFiscalizedOnceAndMarked()
		{
			var host = Given();
			using (new SailPlayPlugin())
			{
				WaitFor(() => Fiscalized(host, 1) && Fiscalized(host, 2));
			}

			var sent = Received("[atol] 202");
			Assert.Equal(2, sent.Length);
			// VAT is taken out of gross sums: 360 × 20 / 120 = 60 and 150 × 10 / 110 = 13.636…,
			// rounded to 13.64; the groups add up to 510.
			Assert.Contains(sent, x => x.Contains($"\"ExternalId\":\"ORDER-{Order(host, 1).Id}\",\"Order\":{{\"Number\":\"1\"") && x.Contains(
				"{\"Email\":\"guest@example.com\"},\"Amount\":510.0,\"StoreDepartmentId\":\"7\",\"VatGroups\":[{\"VatPercent\":20,\"Amount\":360.0,\"VatSum\":60.0},{\"VatPercent\":10,\"Amount\":150.0,\"VatSum\":13.64}]"));
			// without the SailPlay discount payment the item's discount is not taken off
			Assert.Contains(sent, x => x.Contains("\"Amount\":200.0,\"StoreDepartmentId\":\"7\",\"VatGroups\":[{\"VatPercent\":20,\"Amount\":200.0,\"VatSum\":33.33}]"));
			Assert.False(Fiscalized(host, 3));
		}

		[Theory]
		[InlineData("/atol", "[atol] 409", true)]
		[InlineData("/none", "[404] /none/fiscalization/advance", false)]
		public void AConflictMarksTheOrderAndAnErrorLeavesItUnmarked(string connectorPath, string answer, bool marked)
		{
			var host = Given(c => c.AtolConnectorUrl = Url + connectorPath);
			// Removing order 1 leaves only order 2 to send, so exactly one answer line is
			// expected.
			host.Orders.RemoveAll(x => x.Number == 1);
			Servers.ExternalIds.Add($"ORDER-{Order(host, 2).Id}");
			using (new SailPlayPlugin())
			{
				WaitFor(() => Received(answer).Length == 1);
			}

			Assert.Equal(marked, Fiscalized(host, 2));
		}

		[Fact]
		public void AChangedOrderReachesReissOnce()
		{
			var host = Given(c => c.FiscalizeYandexPayment = false);
			using (new SailPlayPlugin())
			{
				// Three changes of order 1 and one of order 2 must give exactly two Reiss lines,
				// so repeated changes of the same order are sent once.
				for (var i = 0; i < 3; i++) host.RaiseOrderChanged(Order(host, 1).Id);
				host.RaiseOrderChanged(Order(host, 2).Id);
				WaitFor(() => Received("[reiss]").Length > 1);
				// Waits past the second line so a third, if sent, would be counted.
				Thread.Sleep(500);
			}

			Assert.Equal(2, Received("[reiss]").Length);
			Assert.Contains("[reiss] {\"OrderNumber\":1,\"Items\":[{\"Name\":\"Latte\",\"Amount\":2.0,\"Sum\":360.0},{\"Name\":\"Croissant\"," +
				"\"Amount\":1.0,\"Sum\":150.0}],\"Sum\":510.0,\"GuestPhone\":\"79001234567\",\"Points\":25.0}", Received("[reiss]"));
		}

		[Fact]
		public void AnOrderTheHostDoesNotKnowIsLoggedToTheHost()
		{
			var host = Given();
			// Routes the plug-in's error log into host.Output, which the wait below reads.
			PluginContext.IikoLogger = host;
			using (var service = new ReissClientService(new PipeClient(Pipe), host))
			{
				// A new GUID matches no order on the host, which makes the send fail.
				service.SendOrder.OnNext(new RxOrderEvent { OrderId = Guid.NewGuid() });
				WaitFor(() => host.Output.Contains("[log] [ERROR] Error sending order"));
			}
		}

		private static Order Order(Host host, int number) => host.Orders.Single(x => x.Number == number);

		/// <summary>
		/// The fiscalized mark is order external data under the key "Fiscalized?", read as a bool.
		/// </summary>
		private static bool Fiscalized(Host host, int number) => Order(host, number).GetExternalData<bool>("Fiscalized?");

		private static string[] Received(string prefix)
		{
			lock (Servers.Received) return Servers.Received.Where(x => x.StartsWith(prefix)).ToArray();
		}

		/// <summary>
		/// Polls up to 100 times, 100 ms apart, so about 10 seconds; the final assert makes a
		/// timeout fail the test.
		/// </summary>
		private static void WaitFor(Func<bool> condition)
		{
			for (var i = 0; i < 100 && !condition(); i++) Thread.Sleep(100);
			Assert.True(condition());
		}

		private static int FreePort()
		{
			// Binding port 0 lets the OS pick a free port, which is released again for the
			// HttpListener to take.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
