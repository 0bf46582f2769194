/*
 * Every ten minutes from construction, rereads the config and logs an error while
 * StoreDepartmentId is null. The constructor starts the timer, so creating the worker is enough.
 */
using System;
using Awesome.Worker.Base;
using Plugin.SailPlay.App.Helpers.Config;
using Serilog;

namespace Plugin.SailPlay.App.Workers
{
    public class CheckDepartmentAttributeWorker : BaseWorker
    {
        public CheckDepartmentAttributeWorker()
            : base(nameof(CheckDepartmentAttributeWorker), TimeSpan.FromMinutes(10), Log.Logger)
        {
            Start();
        }

        public override void Elapsed()
        {
            if (new PluginConfigLoader().Load().StoreDepartmentId == null)
            {
                Logger.Error("Не задан атрибут подразделения магазина StoreDepartmentId");
            }
        }
    }
}
