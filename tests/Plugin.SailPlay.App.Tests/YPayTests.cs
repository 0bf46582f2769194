/*
 * Tests YPayService against a host that Given loads afresh for each test, because xUnit creates a
 * new class instance per test. The class is also the IYPayViewService, so confirm views the
 * service shows are counted in _viewsShown. Each service gets its own empty memory cache, and
 * tokens are stored on the order through the host.
 */
using System.Linq;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Serilog;
using Xunit;
using YandexPay.Sdk.Interfaces;
using YandexPay.Sdk.Services;

namespace Plugin.SailPlay.App.Tests
{
	public class YPayTests : IYPayViewService
	{
		private readonly Host _host = PluginTests.Given();
		private int _viewsShown;

		private Order Order => _host.Orders.Single(x => x.Number == 4);

		void IYPayViewService.ShowPaymentConfirmView() => _viewsShown++;

		/// <summary>
		/// Passing this as the view service sends ShowPaymentConfirmView calls to the counter
		/// above.
		/// </summary>
		private YPayService Service() => new YPayService(Log.Logger, new ExternalDataService(_host), _host, new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions()))), this, _host.Credentials);

		private decimal[] YandexPayments() => Order.Payments.Where(x => x.Type.Name == "Yandex Pay").Select(x => x.Sum).ToArray();

		[Fact]
		public void TheUnpaidRestIsPaidByYandexPayOnce()
		{
			var service = Service();
			service.AddYToken(Order, "token-1", _host);
			Assert.Equal("token-1", service.GetToken(Order, _host));
			Assert.True(service.AddYPaymentItem(Order, _host, _host));
			// The unpaid rest of order 4 is 350, paid as one Yandex Pay payment; a second call
			// returns false and adds nothing.
			Assert.Equal(new[] { 350m }, YandexPayments());
			Assert.False(service.AddYPaymentItem(Order, _host, _host));

			Order.Items.Add(new OrderItem { Name = "Bread", Amount = 1, Sum = 50, ResultSum = 50 });
			// The hook clears itself, so it writes the order's external data during the first
			// submit only.
			_host.Submitting = () => { _host.Submitting = null; _host.AddOrderExternalData("Guests", "2", Order); };
			Assert.True(service.AddYPaymentItem(Order, _host, _host));
			// After adding a 50 item there is still one Yandex payment, now 400, so the payment is
			// replaced rather than added.
			Assert.Equal(new[] { 400m }, YandexPayments());

			service.RemoveYToken(Order.Id, _host);
			// Removing the token also removes its Yandex payment.
			Assert.Empty(YandexPayments());
			Assert.Null(service.GetToken(Order, _host));
		}

		[Fact]
		public void WithoutTheYandexPaymentTypeTheCashierIsShownTheError()
		{
			_host.PaymentTypes.RemoveAll(x => x.Name == "Yandex Pay");
			var service = Service();
			service.AddYToken(Order, "token-1", _host);
			Assert.False(service.AddYPaymentItem(Order, _host, _host));
			Assert.Contains(_host.Output, x => x.Contains("Не настроен тип оплаты для быстрой оплаты Yandex.pay"));
		}

		[Fact]
		public void TheConfirmViewSetsTheAttributeOnlyWithAToken()
		{
			var service = Service();
			Assert.False(service.ShowPaymentConfirmView(Order));
			// Without a token the call returns false and the attribute reads as an empty string;
			// with one it becomes "True" and exactly one view is shown.
			Assert.Equal("", _host.TryGetOrderExternalDataByKey(Order, YPayService.UseYPayAttributeKey));

			service.AddYToken(Order, "token-1", _host);
			Assert.True(service.ShowPaymentConfirmView(Order));
			Assert.Equal(1, _viewsShown);
			Assert.Equal("True", _host.TryGetOrderExternalDataByKey(Order, YPayService.UseYPayAttributeKey));
		}
	}
}
