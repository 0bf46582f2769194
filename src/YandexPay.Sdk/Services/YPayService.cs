/*
 * Keeps Yandex Pay state for front-office orders in order external data and turns it into an
 * external payment item on the order. The data is a serialized YPayData under one key, a generated
 * transaction id under a second key, and a flag under a third. AddYToken stores the data, and
 * GetToken and GetYPayData read it back. ShowPaymentConfirmView may prompt and set the flag, and
 * AddYPaymentItem adds or resizes the payment for the unpaid remainder. The payment type is found
 * by its payment system key and its id is cached, while RemoveYToken and the failure paths clear
 * the data and delete that payment item. Most public methods re-read the order by id before use
 * and catch exceptions, logging them and returning null, false or nothing.
 */
using System;
using System.Linq;
using LazyCache;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Sdk.Extensions;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Models.CacheOptions;
using Polly;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.UI;
using Serilog;
using YandexPay.Sdk.Interfaces;
using YandexPay.Sdk.Models;

namespace YandexPay.Sdk.Services
{
    public class YPayService : IYPayService
	{
		public const string YPayDataKey = "YPayData";

		public const string YPayOrderIdKey = "YPayOrderId";

		/// <summary>
		/// The flag holds true.ToString() once the confirmation view has been shown, and an empty
		/// string after a failure.
		/// </summary>
		public const string UseYPayAttributeKey = "UseYPayAttribute";

		private readonly ILogger _logger;

		private readonly IExternalDataService _externalDataService;

		private readonly IOperationService _operationService;

		private readonly IAppCache _appCache;

		private readonly Resto.Front.Api.Data.Security.ICredentials _credentials;

		private readonly IYPayViewService _viewService;

		public YPayService(ILogger logger, IExternalDataService externalDataService, IOperationService operationService,
			IAppCache appCache, IYPayViewService yPayViewService, Resto.Front.Api.Data.Security.ICredentials credentials)
		{
			_logger = logger;
			_externalDataService = externalDataService;
			_operationService = operationService;
			_appCache = appCache;
			_viewService = yPayViewService;
			_credentials = credentials;
		}

		/// <summary>
		/// Falls back to the injected operation service when none is passed. Returns true even when
		/// nothing is shown, such as a blank token or a disabled notification. Missing data becomes
		/// an ArgumentNullException, so the catch deletes any quick-pay item, clears the flag and
		/// returns false.
		/// </summary>
		public bool ShowPaymentConfirmView(IOrder order, IOperationService operationService = null)
		{
			operationService = operationService ?? _operationService;
			// The order is reloaded so that its external data reflects the current version, not
			// the caller's snapshot.
			order = operationService.TryGetOrderById(order.Id);
			try
			{
				var data = GetYPayData(order, operationService)
					?? throw new ArgumentNullException();

				if (!string.IsNullOrWhiteSpace(data.SaleToken) &&
				    data.IsShowNotificationBeforeAddPayment)
				{
					_viewService.ShowPaymentConfirmView();
					_externalDataService.SetOrderExternalData(UseYPayAttributeKey, true.ToString(), order);
				}

				return true;
			}
			catch (Exception ex)
			{
				_logger.WithoutSentry().Error(ex, "Error while showing payment confirm view");
				var paymentId = GetPaymentId(operationService);
				if (paymentId.HasValue)
				{
					RemoveYandexQuickPayment(paymentId.Value, order, operationService);
				}

				_externalDataService.SetOrderExternalData(UseYPayAttributeKey, string.Empty, order);
				return false;
			}
		}

		/// <summary>
		/// Only a null stored value short-circuits; any value that cannot be read into a token ends
		/// in the catch and also yields null.
		/// </summary>
		public string GetToken(IOrder order, IOperationService operationService)
		{
			try
			{
				order = operationService.TryGetOrderById(order.Id);
				var externalData = _externalDataService.TryGetOrderExternalData(YPayDataKey, order);
                if (externalData == null)
                {
                    return null;
                }

                return JsonConvert.DeserializeObject<YPayData>(externalData).SaleToken;
            }
            catch (Exception ex)
            {
                _logger.WithoutSentry().Error(ex, "Error while getting YPayData");
                return null;
            }
        }

        /// <summary>
        /// Tokens stored through this overload turn on both automatic payment addition and the
        /// confirmation prompt.
        /// </summary>
        public void AddYToken(IOrder order, string token, IOperationService operationService)
        {
			AddYToken(new YPayData
			{
				OrderId = order.Id,
				IsAddPaymentAutomatically = true,
				IsShowNotificationBeforeAddPayment = true,
				SaleToken = token
			}, operationService);
        }

        /// <summary>
        /// Clears the data by writing an empty string, which GetYPayData treats as missing. It then
        /// deletes every item of the quick-pay type, using the order as passed rather than a
        /// reloaded one.
        /// </summary>
        public void RemoveYToken(IOrder order, IOperationService operationService)
        {
	        try
	        {
		        _externalDataService.SetOrderExternalData(YPayDataKey, "", order);
		        var paymentId = GetPaymentId(operationService);
		        if (paymentId.HasValue)
		        {
			        RemoveYandexQuickPayment(paymentId.Value, order, operationService);
		        }

		        _logger.Information($"Remove YPayData for order {order.Number}.");
	        }
	        catch (Exception e)
	        {
		        _logger.WithoutSentry().Error(e, "Error while removing YPayData for order {orderNum}", order.Number);
	        }
        }

        public void RemoveYToken(Guid orderId, IOperationService operationService)
        {
			// The lookup uses the injected service, while the passed service is the one handed on
			// for payment removal.
			var order = _operationService.TryGetOrderById(orderId);
			RemoveYToken(order, operationService);
        }

        public void AddYToken(YPayData data, IOperationService operationService)
        {
			try
			{
				// A blank token is ignored and leaves any previously stored data in place.
				if (string.IsNullOrWhiteSpace(data.SaleToken))
				{
					return;
				}
				
				var order = _operationService.TryGetOrderById(data.OrderId);
				// The value is stored as data.ToString(), which GetYPayData and GetToken later
				// parse with JsonConvert.
				_externalDataService.SetOrderExternalData(YPayDataKey, data.ToString(), order);
				// Only the last ten characters are logged. Math.Max keeps the start index at zero,
				// so a 6-character token is logged whole.
				_logger.Information($"Adding YPayData for order {order.Number}. set payment token - [****{data.SaleToken.Substring(Math.Max(0, data.SaleToken.Length - 10))}]");
			}
			catch (Exception ex)
			{
				_logger.WithoutSentry().Error(ex, "Error while adding YPayData");
			}
		}

		/// <summary>
		/// The id is cached under one shared key, so the first caller's operation service decides
		/// the lookup. When there is no cache, the method returns null.
		/// </summary>
		private Guid? GetPaymentId(IOperationService operationService)
		{
			operationService = operationService ?? _operationService;

			return _appCache?.GetOrAdd("YPayPaymentId", ReadPaymentInfo);

			Guid? ReadPaymentInfo(ICacheEntry entry)
			{
				try
				{
					IPaymentType payment = null;

					var paymentTypes = operationService.GetPaymentTypes();
					if (paymentTypes.Any())
					{
						payment = paymentTypes.FirstOrDefault(q => operationService.GetPaymentSystemKey(q) == "YandexQuickPay");
					}

					// A found id is kept for a day, but a missing type is kept for only a second,
					// so a newly configured type is picked up almost at once.
					entry.AbsoluteExpirationRelativeToNow = payment == null ? 1.Seconds() : 1.Days();

					return payment?.Id;
				}
				catch (Exception ex)
				{
					_logger?.WithoutSentry().Error(ex, "Error while getting payment id");
					// Lookup errors are also cached as null for one second, so the lookup is not
					// retried in a tight loop.
					entry.AbsoluteExpirationRelativeToNow = 1.Seconds();
					return default;
				}
			}
		}

		private YPayData GetYPayData(IOrder order, IOperationService operationService)
		{
			try
			{
				var paymentData = _externalDataService.TryGetOrderExternalData(YPayDataKey, order);
				// Blank data returns null, and callers convert that into an ArgumentNullException.
				if (string.IsNullOrWhiteSpace(paymentData))
				{
					_logger.Information("Adding YPayData is skipped. not fount payment data");
					return null;
				}
				
				return JsonConvert.DeserializeObject<YPayData>(paymentData);
			}
			catch (Exception ex)
			{
				_logger.WithoutSentry().Error(ex, "Error while getting YPayData");
				return null;
			}
		}

		/// <summary>
		/// Returns true only after the retried edit completes. It returns false for a blank token,
		/// disabled auto-add, zero remainder or any caught error.
		/// </summary>
		public bool AddYPaymentItem(IOrder order, IOperationService operationService, IViewManager viewManager)
		{
			IPaymentType payment = null;
			try
			{
				var paymentId = GetPaymentId(operationService);
				if (!paymentId.HasValue)
				{
					throw new Exception("Не настроен тип оплаты для быстрой оплаты Yandex.pay");
				}

				payment = operationService.GetPaymentTypeById(paymentId.Value);
				order = operationService.TryGetOrderById(order.Id);
				var data = GetYPayData(order, operationService)
					?? throw new ArgumentNullException();
				if (string.IsNullOrWhiteSpace(data.SaleToken))
				{
					return false;
				}

				if (!data.IsAddPaymentAutomatically)
				{
					_logger.Information("Adding automatically yandex payment item is ignore");
					return false;
				}

				// The remainder subtracts all payments, including an existing quick-pay item. For
				// example, ResultSum 1000 with 300 cash and 200 quick-pay gives 500, and the
				// quick-pay item later becomes 200+500=700.
				var resultSum = order.ResultSum - order.Payments.Sum(s => s.Sum);
				if (resultSum == decimal.Zero)
				{
					_logger.Information("Adding automatically yandex payment item is ignore, result sum = {value}", 0);
					return false;
				}

				var unpaidSum = resultSum;
				// Only EntityModifiedException is retried, up to 10 more times at 500 ms
				// intervals. Other exceptions fall through to the catches below.
				Policy
					.Handle<EntityModifiedException>()
					.WaitAndRetry(10, _ => TimeSpan.FromMilliseconds(500), (ex, _) =>
					{
						_logger.WithoutSentry().Error(ex, "[{method}] Error while adding YPayData, waiting for retry", 
							"AddYPaymentItem");
					})
					.Execute(() =>
				  {
					  // resultSum is reset because a previous attempt may have changed it. The
					  // order is reloaded so that the retry sees the newer version, while the
					  // remainder computed before the retries is reused.
					  resultSum = unpaidSum;
					  order = operationService.TryGetOrderById(order.Id);
					  var editSession = operationService.CreateEditSession();
					  var found = order.Payments.FirstOrDefault(s => s.Type.Id == paymentId.Value);
					  if (found == null)
					  {
						  var item = editSession.AddExternalPaymentItem(resultSum, false,
							  new ExternalPaymentItemAdditionalData(), null, payment, order);
						  editSession.ChangePaymentItemSum(resultSum, 0, resultSum, item, order);
					  }
					  else
					  {
						  // An overpaid order gives a negative remainder. For example, 1000 due
						  // with 1200 paid, 300 of it quick-pay, shrinks the item to 100; if the
						  // result is zero or below, the item is deleted.
						  resultSum = found.Sum + resultSum;
						  if (resultSum > decimal.Zero)
						  {
							  editSession.ChangePaymentItemSum(resultSum, 0, resultSum, found, order);
						  }
						  else
						  {
							  // The deletion goes straight through the operation service, outside
							  // the edit session, so HasChanges may be false on this path.
							  RemoveYandexQuickPayment(found.Type.Id, order, operationService);
						  }

					  }

					  if (editSession.HasChanges)
					  {
						  operationService.SubmitChanges(editSession, _credentials);
					  }

					  // For an existing item, the logged sum is the new total, not the amount
					  // added.
					  _logger.Information("[{method}] Payment {PaymentName} with sum {ResultSum} is added", nameof(AddYPaymentItem),
						  payment.Name, resultSum);
				  });

				return true;
			}
			catch (ConstraintViolationException ex)
			{
				_logger.WithoutSentry().Error(ex, "Error while adding {payment}", "YandexQuickPay");
				return false;
			}
			catch (ArgumentNullException ex)
			{
				_logger.WithoutSentry().Error(ex, "Error getting YPayData, data for order [{number}] not found", order.Number);
				return false;
			}
			catch (Exception e)
			{
				viewManager.ShowOkPopup("Добавление оплаты Yandex.Pay",
					$"При добавлении {payment?.Name ?? "YandexQuickPay"} произошла ошибка:\r\n" + e.Message);
				_logger.WithoutSentry().Error(e, "Error while adding {payment}", "YandexQuickPay");
				return false;
			}
		}

		private void RemoveYandexQuickPayment(Guid paymentId, IOrder order, IOperationService operationService)
		{
			// The loop walks the payments of the order it was given. Each delete call receives a
			// freshly reloaded order, and a failing item is logged without stopping the rest.
			foreach (var paymentItem in order.Payments.Where(q => q.Type.Id.Equals(paymentId)))
			{
				try
				{
					order = operationService.TryGetOrderById(order.Id);
					operationService.DeleteExternalPaymentItem(paymentItem, order, _credentials);
					_logger.Information("Remove old payment {name} item", paymentItem.Type.Name);
				}
				catch (Exception ex)
				{
					_logger.WithoutSentry().Error(ex, "Error while removing old payment item");
				}
			}
		}

		public Guid? AddYOrderId(IOrder order, IOperationService operationService)
		{
			try
			{
				// Each call creates a new id and overwrites any earlier one. Null is returned on
				// failure.
				var orderId = Guid.NewGuid();
				order = _operationService.TryGetOrderById(order.Id);
				_logger.Information($"Adding YPayOrderIdKey for order {order.Number}. set yandex transaction order id - [{orderId}]");
				_externalDataService.SetOrderExternalData(YPayOrderIdKey, orderId.ToString(), order);
				return orderId;
			}
			catch (Exception ex)
			{
				_logger.WithoutSentry().Error(ex, "Error while adding YPayOrderIdKey");
				return default;
			}
		}

		public Guid? GetOrderId(IOrder order, IOperationService operationService)
		{
			try
			{
				order = operationService.TryGetOrderById(order.Id);
				// Null is returned when the value is missing or is not a valid Guid.
				return Guid.TryParse(_externalDataService.TryGetOrderExternalData(YPayOrderIdKey, order), out var orderId)
					? orderId
					: (Guid?)null;
			}
			catch (Exception ex)
			{
				_logger.WithoutSentry().Error(ex, "Error while getting YPayOrderIdKey");
				return default;
			}
		}
	}
}
