/*
 * Finds the payment type with the SailPlayDiscount system key. First throws
 * InvalidOperationException when none matches; with several matches, the first in GetPaymentTypes
 * order wins.
 */
using System.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Extensions;

namespace Plugin.SailPlay.App.Extensions
{
    public static class OperationServiceExtensions
    {
        public const string SailPlayDiscountSystemKey = "SailPlayDiscount";

        public static IPaymentType GetSailPlayDiscountPaymentType(this IOperationService operationService)
        {
            return operationService.GetPaymentTypes()
                .First(x => operationService.GetPaymentSystemKey(x) == SailPlayDiscountSystemKey);
        }
    }
}
