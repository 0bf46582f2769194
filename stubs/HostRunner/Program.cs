// Stand-in for iikoFront's part in running the plug-in: loads the host state from a JSON file, creates the plug-in
// class, raises each order's change three times, runs, prints each order's external data and stops the plug-in.
// Usage: HostRunner <host.json> [seconds]
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Resto.Front.Api;

namespace HostRunner
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var host = Host.Load(File.ReadAllText(args[0]));
			host.Install();
			var pluginType = typeof(Plugin.SailPlay.App.PluginContext).Assembly.GetTypes()
				.Single(x => typeof(IFrontPlugin).IsAssignableFrom(x));
			var plugin = (IFrontPlugin)Activator.CreateInstance(pluginType);
			foreach (var order in host.Orders.ToList())
			{
				Enumerable.Range(0, 3).ToList().ForEach(_ => host.RaiseOrderChanged(order.Id));
				Thread.Sleep(500);
			}

			Thread.Sleep(TimeSpan.FromSeconds(args.Length > 1 ? int.Parse(args[1]) : 30));
			host.Orders.ForEach(x => Console.WriteLine($"Order {x.Number}: {JsonConvert.SerializeObject(x.ExternalData)}"));
			plugin.Dispose();
		}
	}
}
