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
        private readonly Host _host = Given.Host();
        private int _viewsShown;

        public void ShowPaymentConfirmView() => _viewsShown++;

        private YPayService Service() => new YPayService(Log.Logger, new ExternalDataService(_host), _host, new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions()))), this, _host.Credentials);

        private decimal[] YandexPayments() => _host.Order(4).Payments.Where(x => x.Type.Name == "Yandex Pay").Select(x => x.Sum).ToArray();

        [Fact]
        public void TheUnpaidRestIsPaidByYandexPayOnce()
        {
            var service = Service();
            service.AddYToken(_host.Order(4), "token-1", _host);
            Assert.Equal("token-1", service.GetToken(_host.Order(4), _host));
            Assert.True(service.AddYPaymentItem(_host.Order(4), _host, _host));
            Assert.Equal(new[] { 350m }, YandexPayments());
            Assert.False(service.AddYPaymentItem(_host.Order(4), _host, _host));

            _host.Order(4).Items.Add(new OrderItem { Name = "Bread", Amount = 1, Sum = 50, ResultSum = 50 });
            Assert.True(service.AddYPaymentItem(_host.Order(4), _host, _host));
            Assert.Equal(new[] { 400m }, YandexPayments());

            service.RemoveYToken(_host.Order(4).Id, _host);
            Assert.Empty(YandexPayments());
            Assert.Null(service.GetToken(_host.Order(4), _host));
        }

        [Fact]
        public void WithoutTheYandexPaymentTypeTheCashierIsShownTheError()
        {
            _host.PaymentTypes.RemoveAll(x => x.Name == "Yandex Pay");
            var service = Service();
            service.AddYToken(_host.Order(4), "token-1", _host);
            Assert.False(service.AddYPaymentItem(_host.Order(4), _host, _host));
            Assert.Contains(_host.Output, x => x.Contains("Не настроен тип оплаты для быстрой оплаты Yandex.pay"));
        }

        [Fact]
        public void TheConfirmViewSetsTheAttributeOnlyWithAToken()
        {
            var service = Service();
            Assert.False(service.ShowPaymentConfirmView(_host.Order(4)));
            Assert.Equal("", _host.TryGetOrderExternalDataByKey(_host.Order(4), YPayService.UseYPayAttributeKey));

            service.AddYToken(_host.Order(4), "token-1", _host);
            Assert.True(service.ShowPaymentConfirmView(_host.Order(4)));
            Assert.Equal(1, _viewsShown);
            Assert.Equal("True", _host.TryGetOrderExternalDataByKey(_host.Order(4), YPayService.UseYPayAttributeKey));
        }
    }
}
