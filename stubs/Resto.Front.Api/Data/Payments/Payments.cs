// Stand-in for iikoFront's plug-in API (Resto.Front.Api): payments.
using System;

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
