/*
 * Yandex Pay flags and sale token for one order; ToString gives its JSON with the property names
 * as written.
 */
using System;
using Newtonsoft.Json;

namespace YandexPay.Sdk.Models
{
	public class YPayData
	{
		public Guid OrderId { get; set; }

		public bool IsAddPaymentAutomatically { get; set; }

		public bool IsShowNotificationBeforeAddPayment { get; set; }

		public string SaleToken { get; set; }

		public override string ToString()
		{
			return JsonConvert.SerializeObject(this);
		}
	}
}
