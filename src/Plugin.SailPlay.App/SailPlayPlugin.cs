/*
 * Sets up the plug-in when iikoFront creates it: a Serilog file log next to the assembly, the
 * config, the shared services in PluginContext with the Atol client bound in the kernel, then the
 * workers and the Reiss channel, which gets an event on each order change. Everything to release
 * goes on one stack, so Dispose releases it in reverse order: the order-change subscription, then
 * the Reiss service, then the pipe, then whatever was pushed before them. Last, it flushes the
 * log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Clients.AtolConnector.Clients;
using Clients.LocalChanel.Infrastructure;
using LazyCache;
using Ninject;
using Plugin.SailPlay.App.Helpers.Config;
using Plugin.SailPlay.App.Models.Reiss;
using Plugin.SailPlay.App.Services;
using Resto.Front.Api;
using Serilog;

namespace Plugin.SailPlay.App
{
    /// <summary>The plug-in class that iikoFront creates.</summary>
    public class SailPlayPlugin : IFrontPlugin
    {
        private readonly Stack<IDisposable> _subscriptions = new Stack<IDisposable>();

        public SailPlayPlugin()
        {
            var folder = Path.GetDirectoryName(typeof(SailPlayPlugin).Assembly.Location);
            // shared: true lets more than one process write the same log file.
            Log.Logger = new LoggerConfiguration()
                .WriteTo.File(Path.Combine(folder, "Plugin.SailPlay.App.log"), shared: true)
                .CreateLogger();

            // A missing or unreadable config throws here, before any PluginContext service is set.
            var config = new PluginConfigLoader().Load();
            PluginContext.Operations = Resto.Front.Api.PluginContext.Operations;
            PluginContext.IikoLogger = Resto.Front.Api.PluginContext.Log;
            PluginContext.AppCache = new CachingService();
            PluginContext.Kernel = new StandardKernel();
            PluginContext.Kernel.Bind<IAtolConnectorClient>().ToConstant(new AtolConnectorClient(config.AtolConnectorUrl));
            PluginContext.RemoteConfigService = new RemoteConfigService();

            Workers.Workers.Initialize(_subscriptions);

            var pipeClient = new PipeClient(config.ReissPipeName);
            _subscriptions.Push(pipeClient);
            var reissClientService = new ReissClientService(pipeClient, PluginContext.Operations);
            _subscriptions.Push(reissClientService);
            // Pushed last so it is disposed first, which stops new order events before the Reiss
            // service and the pipe are torn down.
            _subscriptions.Push(Resto.Front.Api.PluginContext.Notifications.OrderChanged
                .Subscribe(order => reissClientService.SendOrder.OnNext(new RxOrderEvent { OrderId = order.Id })));

            Log.Information("Plugin started");
        }

        public void Dispose()
        {
            while (_subscriptions.Count > 0)
            {
                _subscriptions.Pop().Dispose();
            }

            Log.Information("Plugin stopped");
            // Called after the last message so that the stop line reaches the file.
            Log.CloseAndFlush();
        }
    }
}
