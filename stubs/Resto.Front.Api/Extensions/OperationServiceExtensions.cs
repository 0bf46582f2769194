// Stand-in for iikoFront's plug-in API (Resto.Front.Api): extensions.
using Resto.Front.Api.Data.Payments;

namespace Resto.Front.Api.Extensions
{
    public static class OperationServiceExtensions
    {
        public static string GetPaymentSystemKey(this IOperationService operationService, IPaymentType paymentType)
        {
            return (paymentType as PaymentType)?.SystemKey;
        }
    }
}
