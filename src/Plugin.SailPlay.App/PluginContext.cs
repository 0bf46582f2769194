/*
 * Process-wide services of the SailPlay plug-in, each null until SailPlayPlugin's constructor sets
 * it; helpers such as the external-data extensions read them from here.
 */
using LazyCache;
using Ninject;
using Plugin.SailPlay.App.Services;
using Resto.Front.Api;

namespace Plugin.SailPlay.App
{
    public static class PluginContext
    {
        public static IOperationService Operations { get; set; }

        public static ILog IikoLogger { get; set; }

        public static IAppCache AppCache { get; set; }

        public static StandardKernel Kernel { get; set; }

        public static RemoteConfigService RemoteConfigService { get; set; }
    }
}
