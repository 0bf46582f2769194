/*
 * Settings from Plugin.SailPlay.App.config.json; RemoteConfigService overwrites the fields the
 * remote JSON names.
 */
namespace Plugin.SailPlay.App.Models
{
    public class PluginConfig
    {
        public int? StoreDepartmentId { get; set; }

        public bool FiscalizeYandexPayment { get; set; }

        public string SailPlayApiUrl { get; set; }

        public string AtolConnectorUrl { get; set; }

        public string RemoteConfigUrl { get; set; }

        public string ReissPipeName { get; set; }
    }
}
