using System.IO;
using Plugin.SailPlay.App.Helpers.Config;
using Plugin.SailPlay.App.Services;
using Xunit;

namespace Plugin.SailPlay.App.Tests
{
    public class PluginTests
    {
        private static readonly string LogPath = Path.Combine(Path.GetDirectoryName(PluginConfigLoader.ConfigPath), "Plugin.SailPlay.App.log");

        [Fact]
        public void StartsTheWorkersChecksTheDepartmentAndStopsOnDispose()
        {
            var host = Given.Host(c => c.StoreDepartmentId = null);
            File.Delete(LogPath);
            using (new SailPlayPlugin())
            {
                Given.WaitFor(() => File.ReadAllText(LogPath).Contains("Не задан атрибут подразделения магазина StoreDepartmentId"));
            }

            Assert.Contains("Plugin stopped", File.ReadAllText(LogPath));
            host.RaiseOrderChanged(host.Order(1).Id);
            System.Threading.Thread.Sleep(500);
            Assert.Empty(Given.Received("[reiss]"));
        }

        [Fact]
        public void RemoteConfigIsAppliedAndSaved()
        {
            Given.Host(c => c.RemoteConfigUrl = Given.Url + "/config");
            new RemoteConfigService().GetAndSaveRemoteConfigs();
            var config = new PluginConfigLoader().Load();
            Assert.Equal(42, config.StoreDepartmentId);
            Assert.True(config.FiscalizeYandexPayment);
            Assert.Equal(Given.Pipe, config.ReissPipeName);
        }
    }
}
