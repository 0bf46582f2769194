/*
 * Contract for Yandex Pay on an order: store, read and remove the sale token, given either with an
 * order or as YPayData; show the confirm view; add the payment item; create and read back a Yandex
 * order id. The operation service is passed explicitly, except that ShowPaymentConfirmView may
 * omit it.
 */
using System;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using YandexPay.Sdk.Models;

namespace YandexPay.Sdk.Interfaces
{
	public interface IYPayService
	{
		bool ShowPaymentConfirmView(IOrder order, IOperationService operationService = null);

		string GetToken(IOrder order, IOperationService operationService);

		void AddYToken(IOrder order, string token, IOperationService operationService);

		void AddYToken(YPayData data, IOperationService operationService);

		void RemoveYToken(IOrder order, IOperationService operationService);

		void RemoveYToken(Guid orderId, IOperationService operationService);

		bool AddYPaymentItem(IOrder order, IOperationService operationService, IViewManager viewManager);

		Guid? AddYOrderId(IOrder order, IOperationService operationService);

		Guid? GetOrderId(IOrder order, IOperationService operationService);
	}
}
