// Stand-in for iikoFront's plug-in API (Resto.Front.Api), which NuGet does not serve: only what this project calls.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;

namespace Resto.Front.Api
{
	public interface IFrontPlugin : IDisposable
	{
	}

	public interface ILog
	{
		void InfoFormat(string format, params object[] args);
	}

	public interface INotificationService
	{
		IObservable<IOrder> OrderChanged { get; }
	}

	public interface IOperationService
	{
		ITerminal GetHostTerminal();
		IEnumerable<IOrder> GetOrders();
		IOrder TryGetOrderById(Guid id);
		IReadOnlyList<IPaymentType> GetPaymentTypes();
		IPaymentType GetPaymentTypeById(Guid id);
		IEditSession CreateEditSession();
		void SubmitChanges(IEditSession editSession, ICredentials credentials);
		void DeleteExternalPaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials);
		string TryGetOrderExternalDataByKey(IOrder order, string key);
		void AddOrderExternalData(string key, string value, IOrder order);
	}

	public interface IEditSession
	{
		bool HasChanges { get; }
		IPaymentItem AddExternalPaymentItem(decimal sum, bool isProcessed, ExternalPaymentItemAdditionalData additionalData,
			object chequeAdditionalInfo, IPaymentType paymentType, IOrder order);
		void ChangePaymentItemSum(decimal sum, decimal tipsSum, decimal resultSum, IPaymentItem paymentItem, IOrder order);
	}

	/// <summary>What iikoFront hands the plug-ins it creates.</summary>
	public static class PluginContext
	{
		public static IOperationService Operations { get; set; }
		public static INotificationService Notifications { get; set; }
		public static ILog Log { get; set; }
	}
}

namespace Resto.Front.Api.Data.Common
{
	public interface ITerminal
	{
		Guid Id { get; }
	}
}

namespace Resto.Front.Api.Data.Security
{
	public interface ICredentials
	{
	}
}

namespace Resto.Front.Api.Data.Orders
{
	public enum OrderStatus { New, Closed }

	public interface IOrder
	{
		Guid Id { get; }
		int Number { get; }
		OrderStatus Status { get; }
		Guid LastChangedTerminalId { get; }
		DateTime? CloseTime { get; }
		decimal ResultSum { get; }
		IReadOnlyList<IOrderItem> Items { get; }
		IReadOnlyList<IPaymentItem> Payments { get; }
	}

	public interface IOrderItem
	{
		string Name { get; }
		decimal Amount { get; }
		decimal Sum { get; }
		decimal ResultSum { get; }
		decimal? VatPercent { get; }
	}
}

namespace Resto.Front.Api.Data.Payments
{
	public interface IPaymentType
	{
		Guid Id { get; }
		string Name { get; }
	}

	public interface IPaymentItem
	{
		Guid Id { get; }
		IPaymentType Type { get; }
		decimal Sum { get; }
	}

	public class ExternalPaymentItemAdditionalData
	{
	}
}

namespace Resto.Front.Api.Exceptions
{
	public class EntityModifiedException : Exception
	{
		public EntityModifiedException(string message) : base(message) { }
	}

	public class ConstraintViolationException : Exception
	{
		public ConstraintViolationException(string message) : base(message) { }
	}
}

namespace Resto.Front.Api.Extensions
{
	public static class OperationServiceExtensions
	{
		public static string GetPaymentSystemKey(this IOperationService operationService, Data.Payments.IPaymentType paymentType)
			=> (paymentType as PaymentType)?.SystemKey;
	}
}

namespace Resto.Front.Api.UI
{
	public interface IViewManager
	{
		void ShowOkPopup(string title, string message);
	}
}
