/*
 * Every 20 seconds, sends closed orders for fiscalization through the Atol connector client. It
 * picks orders that this terminal changed last, that have a Yandex payment when the config enables
 * this, and that are not yet flagged as fiscalized. For each order it builds the items, clears
 * discounts when there is no SailPlay discount payment, groups amounts by VAT rate and posts the
 * request. A 202 or 409 response sets an external-data flag on the order, so the order is not
 * selected again. Any other result leaves the order to be retried on the next tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Atol.Connector.App.Endpoints.Fiscalization.Advance.Models;
using Awesome.Worker.Base;
using Clients.AtolConnector.Clients;
using Clients.AtolConnector.Models;
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Extensions.Order;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers.Config;
using Plugin.SailPlay.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Serilog;
using YandexPay.Sdk.Extensions;

namespace Plugin.SailPlay.App.Workers
{
    public class FiscalizationWorker :BaseWorker
    {
        /// <summary>
        /// Key of the order external-data flag that marks an order as already sent.
        /// </summary>
        private const string FiscalizedKey = "Fiscalized?";

        private readonly Guid _yandexPaymentTypeId;
        private readonly Guid _spDiscountTypeId;
        private readonly IOperationService _operationService;
        private readonly IAtolConnectorClient _atolConnectorClient;
        private readonly Guid _currentTerminalId;

        public FiscalizationWorker(IOperationService operationService, IAtolConnectorClient atolConnectorClient)
            : base(nameof(FiscalizationWorker), TimeSpan.FromSeconds(20), Log.Logger)
        {
            _operationService = operationService;
            _atolConnectorClient = atolConnectorClient;
            // These ids are resolved once, at construction, and reused on every tick.
            _currentTerminalId = _operationService.GetHostTerminal().Id;
            _yandexPaymentTypeId = _operationService.GetYandexQuickPayPaymentType().Id;
            _spDiscountTypeId = PluginContext.Operations.GetSailPlayDiscountPaymentType().Id;

            Start();
        }

        public override void Elapsed()
        {
            // The config is loaded again on each tick, so department changes apply without a
            // restart.
            var departmentId = new PluginConfigLoader().Load().StoreDepartmentId;

            var orders = new List<IOrder>();
            // The filtered orders are copied into a list before any sending starts.
            orders.AddRange(_operationService.GetOrders()
                .Where(x => x.Status == OrderStatus.Closed)
                .Where(x => x.LastChangedTerminalId.Equals(_currentTerminalId))
                .Where(NotFiscalized)
                .Where(HaveFiscalizePayments));

            foreach (var order in orders)
            {
                try
                {
                    var fiscalizationItems = order.GetFiscalizationItems();
                    // A null result is logged and skipped without setting the flag, so the order
                    // is tried again on the next tick.
                    if (fiscalizationItems == null)
                    {
                        Logger.Error("Не удалось собрать данные для фискализации по заказу {Id}", order.Id);
                        continue;
                    }

                    var spDiscount = order.Payments.FirstOrDefault(x => x.Type.Id == _spDiscountTypeId);
                    if (spDiscount == null)
                    {
                        // Without a SailPlay discount payment, item discounts are zeroed so none
                        // are reported.
                        fiscalizationItems.ForEach(x => x.Discount = 0);
                    }

                    var fiscalization = new FiscaliztionAdvance
                    {
                        Source = "iiko_plugin",
                        ExternalId = $"ORDER-{order.Id}",
                        Order = new FiscalizationOrder
                        {
                            Number = order.Number.ToString(),
                            Date = DateTime.SpecifyKind(order.CloseTime.Value, DateTimeKind.Local),
                        },
                        Customer = new FiscalizationCustomer(),
                    };

                    fiscalization.Amount = fiscalizationItems.Sum(x => x.Amount);
                    fiscalization.Customer.Email = order.GetGuestEmail(PluginContext.AppCache);
                    fiscalization.StoreDepartmentId = departmentId.ToString();
                    fiscalization.VatGroups = CalculateVatGroups(fiscalizationItems);

                    var response = _atolConnectorClient.CreateFiscalization(fiscalization);
                    // 409 is handled like acceptance. The ExternalId is fixed per order, so an
                    // order already submitted under that id stops being resent.
                    if (response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.Conflict)
                    {
                        SetFiscalized(order);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Не удалось отправить заказ на фискализацию");
                }
            }
        }

        /// <summary>
        /// Sums item amounts per VAT percent, then works out the VAT included in each sum. Items
        /// with no percent fall into one group that gets no VatSum.
        /// </summary>
        private List<VatGroup> CalculateVatGroups(List<FiscalizationItem> fiscalizationItems)
        {
            var vatGroups = new List<VatGroup>();
            foreach (var fiscalizationItem in fiscalizationItems)
            {
                var vatGroup = vatGroups.FirstOrDefault(x => x.VatPercent == fiscalizationItem.VatPercent);
                if (vatGroup != null)
                {
                    vatGroup.Amount += fiscalizationItem.Amount;
                }
                else
                {
                    vatGroups.Add(new VatGroup
                    {
                        VatPercent = (int?)fiscalizationItem.VatPercent,
                        Amount = fiscalizationItem.Amount
                    });
                }
            }

            vatGroups.ForEach(x =>
            {
                if (x.VatPercent != null)
                {
                    // Included VAT is amount × p / (p + 100). For example, 120 at 20% gives 20.00,
                    // and 10 at 20% gives 1.666…, which rounds to 1.67.
                    x.VatSum = Math.Round(x.Amount * x.VatPercent.Value / (x.VatPercent.Value + 100), 2,
                        MidpointRounding.AwayFromZero);
                }
            });
            return vatGroups;
        }

        private bool NotFiscalized(IOrder order)
        {
            return !order.GetExternalData<bool>(FiscalizedKey);
        }

        /// <summary>
        /// The TrySet result isn't checked. If the flag isn't stored, NotFiscalized keeps selecting
        /// the order, and later sends are settled by the 409 path.
        /// </summary>
        private void SetFiscalized(IOrder order)
        {
            order.TrySetExternalData(FiscalizedKey, true);
        }

        /// <summary>
        /// While FiscalizeYandexPayment is off, this returns false for every order, so nothing is
        /// sent. The config is loaded again for each order checked.
        /// </summary>
        private bool HaveFiscalizePayments(IOrder order)
        {
            var config = new PluginConfigLoader().Load();
            bool paymentRequired = false;
            if (config.FiscalizeYandexPayment)
            {
                paymentRequired = order.Payments.Any(x => x.Type.Id == _yandexPaymentTypeId);
            }

            return paymentRequired;
        }
    }
}
