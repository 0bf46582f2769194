/*
 * Builds the ReissOrderHandler for an order: each line's name, amount and discounted sum, the
 * order's ResultSum, and the phone and points, left null when the check-in or calculation data is
 * null.
 */
using System.Linq;
using Plugin.SailPlay.App.Models;
using Plugin.SailPlay.App.Models.Reiss;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.Reiss
{
    public static class ReissOrderExtensions
    {
        public static ReissOrderHandler GetOrderForReiss(this IOrder order, CheckinData checkinData,
            MarketingActionCalcData calcData)
        {
            return new ReissOrderHandler
            {
                OrderNumber = order.Number,
                Items = order.Items.Select(x => new ReissOrderItem { Name = x.Name, Amount = x.Amount, Sum = x.ResultSum }).ToList(),
                Sum = order.ResultSum,
                GuestPhone = checkinData?.Phone,
                Points = calcData?.Points
            };
        }
    }
}
