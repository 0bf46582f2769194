/*
 * Reads the check-in and marketing calculation data stored on an order under their class names. It
 * also gets the checked-in guest's email from the SailPlay API by phone, caching the answer per
 * phone for a day.
 */
using System;
using System.Net.Http;
using LazyCache;
using Newtonsoft.Json.Linq;
using Plugin.SailPlay.App.Helpers.Config;
using Plugin.SailPlay.App.Models;
using Plugin.Sdk.Models.CacheOptions;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    public static class SailPlayOrderExtensions
    {
        public static CheckinData GetCheckinData(this IOrder order)
        {
            return order.GetExternalData<CheckinData>(nameof(CheckinData));
        }

        public static MarketingActionCalcData GetMarketingActionCalcData(this IOrder order)
        {
            return order.GetExternalData<MarketingActionCalcData>(nameof(MarketingActionCalcData));
        }

        /// <summary>The email of the SailPlay user checked in on the order; null without one.</summary>
        public static string GetGuestEmail(this IOrder order, IAppCache appCache)
        {
            var phone = order.GetCheckinData()?.Phone;
            if (string.IsNullOrEmpty(phone))
            {
                return null;
            }

            // The key holds the phone, so orders of one guest share one request; GetOrAdd calls
            // RequestEmail only on a cache miss.
            return appCache.GetOrAdd($"SailPlayEmail-{phone}", () => RequestEmail(phone), DateTimeOffset.Now.Add(1.Days()));
        }

        private static string RequestEmail(string phone)
        {
            // The config file is read again on each miss, so a changed SailPlayApiUrl takes effect
            // without a restart.
            var url = $"{new PluginConfigLoader().Load().SailPlayApiUrl}/users/info?phone={Uri.EscapeDataString(phone)}";
            using (var client = new HttpClient())
            {
                // Gives null when the answer has no email field; an error status or a non-JSON
                // answer throws.
                return JObject.Parse(client.GetStringAsync(url).GetAwaiter().GetResult()).Value<string>("email");
            }
        }
    }
}
