/*
 * Creates the plugin's four background workers and pushes them onto the caller's subscription
 * stack as one composite, so a single dispose tears them all down.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Clients.AtolConnector.Clients;
using Ninject;
using Plugin.SailPlay.App.Models;

namespace Plugin.SailPlay.App.Workers
{
    public static class Workers
    {
        public static void Initialize(Stack<IDisposable> subscriptions)
        {
            // The workers are built in the listed order before the push. If any constructor
            // throws, nothing is pushed, even though the workers built before it have already
            // started.
            subscriptions.Push(new CompositeDisposable
            {
                new InternetConnectionCheckWorker(),
                new RemoteConfigWorker(),
                new CheckDepartmentAttributeWorker(),
                new FiscalizationWorker(PluginContext.Operations, PluginContext.Kernel.Get<IAtolConnectorClient>())
            });
        }
    }
}
