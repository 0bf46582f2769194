/*
 * Every 10 minutes, asks the remote config service to fetch and save the remote configs.
 */
using System;
using Awesome.Worker.Base;
using Serilog;

namespace Plugin.SailPlay.App.Workers
{
    public class RemoteConfigWorker :BaseWorker
    {
        public RemoteConfigWorker()
            : base(nameof(RemoteConfigWorker), TimeSpan.FromMinutes(10), Log.Logger)
        {
            Start();
        }

        public override void Elapsed()
        {
            try
            {
                PluginContext.RemoteConfigService.GetAndSaveRemoteConfigs();
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the next tick tries again.
                Log.Error(ex, ex.Message);
            }
        }
    }
}
