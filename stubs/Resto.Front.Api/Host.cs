// Stand-in for iikoFront itself: the in-memory host behind the stand-in API. Orders are snapshots:
// every edit stores a new one and raises the order-changed notification.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
	public class Host : IOperationService, INotificationService, ILog, IViewManager
	{
		private readonly Subject<IOrder> _orderChanged = new Subject<IOrder>();

		public Terminal Terminal { get; set; } = new Terminal();
		public List<PaymentType> PaymentTypes { get; set; } = new List<PaymentType>();
		public List<Order> Orders { get; set; } = new List<Order>();
		[JsonIgnore] public List<string> Output { get; } = new List<string>();
		[JsonIgnore] public ICredentials Credentials { get; } = new Credentials();
		public IObservable<IOrder> OrderChanged => _orderChanged;
		/// <summary>Runs before each submit, as an edit from another terminal would.</summary>
		public Action Submitting { get; set; }

		/// <summary>Host state from JSON; a payment names its payment type by TypeName.</summary>
		public static Host Load(string json)
		{
			var host = JsonConvert.DeserializeObject<Host>(json);
			foreach (var payment in host.Orders.SelectMany(x => x.Payments))
			{
				payment.Type = host.PaymentTypes.First(x => x.Name == payment.TypeName);
			}

			return host;
		}

		public void Install()
		{
			PluginContext.Operations = this;
			PluginContext.Notifications = this;
			PluginContext.Log = this;
		}

		public void RaiseOrderChanged(Guid orderId) => _orderChanged.OnNext(TryGetOrderById(orderId));

		public ITerminal GetHostTerminal() => Terminal;

		public IEnumerable<IOrder> GetOrders()
		{
			lock (Orders) return Orders.ToList();
		}

		public IOrder TryGetOrderById(Guid id)
		{
			lock (Orders) return Orders.FirstOrDefault(x => x.Id == id);
		}

		public IReadOnlyList<IPaymentType> GetPaymentTypes() => PaymentTypes;

		public IPaymentType GetPaymentTypeById(Guid id) => PaymentTypes.First(x => x.Id == id);

		public IEditSession CreateEditSession() => new EditSession();

		public void SubmitChanges(IEditSession editSession, ICredentials credentials)
		{
			Submitting?.Invoke();
			foreach (var changes in ((EditSession)editSession).Changes.GroupBy(x => x.Item1.Id))
			{
				Edit(changes.First().Item1, order => changes.ToList().ForEach(x => x.Item2(order)), true);
			}
		}

		public void DeleteExternalPaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials)
			=> Edit(order, x => x.Payments.RemoveAll(p => p.Id == paymentItem.Id), true);

		public string TryGetOrderExternalDataByKey(IOrder order, string key)
		{
			((Order)TryGetOrderById(order.Id)).ExternalData.TryGetValue(key, out var value);
			return value;
		}

		public void AddOrderExternalData(string key, string value, IOrder order) => Edit(order, x => x.ExternalData[key] = value);

		public void InfoFormat(string format, params object[] args) => Print("[log] " + string.Format(format, args));

		public void ShowOkPopup(string title, string message) => Print($"[popup] {title}: {message}");

		private void Print(string line)
		{
			lock (Output) Output.Add(line);
			Console.WriteLine(line);
		}

		/// <summary>Payments are edited on the order as last read, and not once it is closed.</summary>
		private void Edit(IOrder order, Action<Order> edit, bool payments = false)
		{
			Order next;
			lock (Orders)
			{
				var current = (Order)TryGetOrderById(order.Id);
				if (payments && current.Status == OrderStatus.Closed)
					throw new ConstraintViolationException($"Order {order.Number} is closed");
				if (payments && current.Revision != ((Order)order).Revision)
					throw new EntityModifiedException($"Order {order.Number} has changed");
				next = current.Copy();
				edit(next);
				next.Revision++;
				Orders[Orders.IndexOf(current)] = next;
			}

			_orderChanged.OnNext(next);
		}

		private class EditSession : IEditSession
		{
			public readonly List<Tuple<IOrder, Action<Order>>> Changes = new List<Tuple<IOrder, Action<Order>>>();

			public bool HasChanges => Changes.Count > 0;

			public IPaymentItem AddExternalPaymentItem(decimal sum, bool isProcessed, ExternalPaymentItemAdditionalData additionalData,
				object chequeAdditionalInfo, IPaymentType paymentType, IOrder order)
			{
				var item = new PaymentItem { TypeName = paymentType.Name, Type = paymentType, Sum = sum };
				Changes.Add(Tuple.Create<IOrder, Action<Order>>(order, x => x.Payments.Add(item.Copy())));
				return item;
			}

			public void ChangePaymentItemSum(decimal sum, decimal tipsSum, decimal resultSum, IPaymentItem paymentItem, IOrder order)
				=> Changes.Add(Tuple.Create<IOrder, Action<Order>>(order, x => x.Payments.First(p => p.Id == paymentItem.Id).Sum = sum));
		}
	}

	public class Terminal : ITerminal
	{
		public Guid Id { get; set; }
	}

	public class Credentials : ICredentials
	{
	}

	public class PaymentType : IPaymentType
	{
		public Guid Id { get; set; } = Guid.NewGuid();
		public string Name { get; set; }
		public string SystemKey { get; set; }
	}

	public class PaymentItem : IPaymentItem
	{
		public Guid Id { get; set; } = Guid.NewGuid();
		public string TypeName { get; set; }
		[JsonIgnore] public IPaymentType Type { get; set; }
		public decimal Sum { get; set; }
		public PaymentItem Copy() => (PaymentItem)MemberwiseClone();
	}

	public class OrderItem : IOrderItem
	{
		public string Name { get; set; }
		public decimal Amount { get; set; }
		public decimal Sum { get; set; }
		public decimal ResultSum { get; set; }
		public decimal? VatPercent { get; set; }
	}

	public class Order : IOrder
	{
		public Guid Id { get; set; } = Guid.NewGuid();
		public int Number { get; set; }
		public OrderStatus Status { get; set; }
		public Guid LastChangedTerminalId { get; set; }
		public DateTime? CloseTime { get; set; }
		public int Revision { get; set; }
		public List<OrderItem> Items { get; set; } = new List<OrderItem>();
		public List<PaymentItem> Payments { get; set; } = new List<PaymentItem>();
		public Dictionary<string, string> ExternalData { get; set; } = new Dictionary<string, string>();
		public decimal ResultSum => Items.Sum(x => x.ResultSum);
		IReadOnlyList<IOrderItem> IOrder.Items => Items;
		IReadOnlyList<IPaymentItem> IOrder.Payments => Payments;

		public Order Copy()
		{
			var order = (Order)MemberwiseClone();
			order.Payments = Payments.Select(x => x.Copy()).ToList();
			order.ExternalData = new Dictionary<string, string>(ExternalData);
			return order;
		}
	}
}
