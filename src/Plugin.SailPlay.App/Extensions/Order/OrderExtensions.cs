/*
 * Order helpers: typed reads and writes of order external data, stored as JSON under a string key
 * through an ExternalDataService built on PluginContext.Operations, plus the order's lines as
 * fiscalization items. PluginContext.Operations must be set first, as SailPlayPlugin's constructor
 * does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clients.AtolConnector.Models;
using Newtonsoft.Json;
using Plugin.Sdk.Services;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.SailPlay.App.Extensions.Order
{
    public static class OrderExtensions
    {
        public static T GetExternalData<T>(this IOrder order, string key)
        {
            var json = new ExternalDataService(PluginContext.Operations).TryGetOrderExternalData(key, order);
            // Missing or empty data gives default(T): null for classes, zero for numbers.
            return string.IsNullOrEmpty(json) ? default(T) : JsonConvert.DeserializeObject<T>(json);
        }

        public static bool TrySetExternalData<T>(this IOrder order, string key, T value)
        {
            // Any failure is logged and returned as false, so callers must check the result.
            try
            {
                new ExternalDataService(PluginContext.Operations)
                    .SetOrderExternalData(key, JsonConvert.SerializeObject(value), order);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Не удалось сохранить {Key} в заказ {Number}", key, order.Number);
                return false;
            }
        }

        /// <summary>One item a line of the order; null for an order without lines.</summary>
        public static List<FiscalizationItem> GetFiscalizationItems(this IOrder order)
        {
            if (order.Items.Count == 0)
            {
                return null;
            }

            // Discount is what the line lost from Sum to ResultSum, e.g. Sum 300 and ResultSum 270
            // give Discount 30, so the item's Amount is 270 again.
            return order.Items.Select(x => new FiscalizationItem
            {
                Sum = x.Sum,
                Discount = x.Sum - x.ResultSum,
                VatPercent = x.VatPercent
            }).ToList();
        }
    }
}
