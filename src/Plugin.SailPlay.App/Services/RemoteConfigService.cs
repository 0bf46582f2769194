/*
 * Merges the JSON at RemoteConfigUrl into the local config and saves it. PopulateObject overwrites
 * only the fields the remote JSON names, so local values for the rest are kept. A failed request
 * throws before anything is saved.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Plugin.SailPlay.App.Helpers.Config;
using Serilog;

namespace Plugin.SailPlay.App.Services
{
    public class RemoteConfigService
    {
        public void GetAndSaveRemoteConfigs()
        {
            var loader = new PluginConfigLoader();
            var config = loader.Load();
            using (var client = new HttpClient())
            {
                JsonConvert.PopulateObject(client.GetStringAsync(config.RemoteConfigUrl).GetAwaiter().GetResult(), config);
            }

            loader.Save(config);
            Log.Information("Remote config saved: {@Config}", config);
        }
    }
}
