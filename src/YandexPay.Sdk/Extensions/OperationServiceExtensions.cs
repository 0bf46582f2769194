/*
 * Finds the payment type with the YandexQuickPay system key; First throws
 * InvalidOperationException when no payment type has that key.
 */
using System.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Extensions;

namespace YandexPay.Sdk.Extensions
{
	public static class OperationServiceExtensions
	{
		public const string YandexQuickPaySystemKey = "YandexQuickPay";

		public static IPaymentType GetYandexQuickPayPaymentType(this IOperationService operationService)
		{
			return operationService.GetPaymentTypes()
				.First(x => operationService.GetPaymentSystemKey(x) == YandexQuickPaySystemKey);
		}
	}
}
