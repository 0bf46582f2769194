// Yandex Pay on an order, as a plug-in calls YandexPay.Sdk, on the in-memory iikoFront host.
// Usage: YandexPay.Sdk.Example <sale token> <order sum> [--no-payment-type]
using System;
using System.Linq;
using LazyCache;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Serilog;
using YandexPay.Sdk.Interfaces;
using YandexPay.Sdk.Services;

namespace YandexPay.Sdk.Example
{
	/// <summary>
	/// The program is also the view service handed to YPayService, so a confirm view asked for
	/// through IYPayViewService becomes a console line.
	/// </summary>
	public class Program : IYPayViewService
	{
		public void ShowPaymentConfirmView() => Console.WriteLine("Confirm view: the guest pays with Yandex Pay");

		public static void Main(string[] args)
		{
			var host = new Host();
			// Without the flag the host gets a payment type with the YandexQuickPay system key,
			// the key GetYandexQuickPayPaymentType looks for; with it, no payment type has that
			// key.
			if (!args.Contains("--no-payment-type"))
			{
				host.PaymentTypes.Add(new PaymentType { Name = "Yandex Pay", SystemKey = "YandexQuickPay" });
			}

			// Parsed with the current culture; a missing argument throws before anything runs.
			var sum = decimal.Parse(args[1]);
			// Sum equals ResultSum, so the line has no discount and the order's ResultSum is the
			// given sum.
			var order = new Order { Number = 1, Items = { new OrderItem { Name = "Coffee", Amount = 1, Sum = sum, ResultSum = sum } } };
			host.Orders.Add(order);
			var service = new YPayService(new LoggerConfiguration().CreateLogger(), new ExternalDataService(host), host,
				new CachingService(), new Program(), host.Credentials);

			service.AddYToken(order, args[0], host);
			Console.WriteLine($"Sale token: {service.GetToken(order, host) ?? "none"}");
			Console.WriteLine($"Yandex order id: {service.AddYOrderId(order, host)}, read back: {service.GetOrderId(order, host)}");
			Console.WriteLine($"Confirm view shown: {service.ShowPaymentConfirmView(order)}");
			Console.WriteLine($"Payment item added: {service.AddYPaymentItem(order, host, host)}");
			// Orders[0] is read again because every host edit stores a new copy of the order; the
			// local order keeps its old payments.
			Console.WriteLine($"Payments: {string.Join(", ", host.Orders[0].Payments.Select(x => $"{x.Type.Name} {x.Sum}"))}");
			service.RemoveYToken(order.Id, host);
			Console.WriteLine($"Removed: sale token {service.GetToken(order, host) ?? "none"}, payments {host.Orders[0].Payments.Count}");
		}
	}
}
