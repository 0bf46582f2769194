/*
 * Checks a promocode with the SailPlay API and folds the outcome into three states: Applied when
 * the answer's applied field is true, NotApplied when it is false or absent, and Error for any
 * exception, which is logged.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Plugin.SailPlay.App.Helpers.Config;
using Serilog;

namespace Plugin.SailPlay.App.Helpers
{
    public static class PromocodeHelper
    {
        public enum PromocodeStatus
        {
            Applied,
            NotApplied,
            Error
        }

        /// <summary>Asks the SailPlay API whether the promocode applies for the guest's phone.</summary>
        public static PromocodeStatus CheckPromocode(string promocode, string phone)
        {
            try
            {
                // The config load is inside the try, so a missing file or URL also ends in Error.
                var url = $"{new PluginConfigLoader().Load().SailPlayApiUrl}/promocodes/check" +
                          $"?promocode={Uri.EscapeDataString(promocode)}&phone={Uri.EscapeDataString(phone ?? string.Empty)}";
                using (var client = new HttpClient())
                {
                    var answer = JObject.Parse(client.GetStringAsync(url).GetAwaiter().GetResult());
                    return answer.Value<bool>("applied") ? PromocodeStatus.Applied : PromocodeStatus.NotApplied;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Не удалось проверить промокод {Promocode}", promocode);
                return PromocodeStatus.Error;
            }
        }
    }
}
