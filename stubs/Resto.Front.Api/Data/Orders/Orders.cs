// Stand-in for iikoFront's plug-in API (Resto.Front.Api): orders.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Payments;

namespace Resto.Front.Api.Data.Orders
{
    public enum OrderStatus
    {
        New,
        Bill,
        Closed,
        Deleted
    }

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
