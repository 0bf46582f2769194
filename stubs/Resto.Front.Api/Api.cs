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

    /// <summary>What iikoFront hands a plug-in it creates.</summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; set; }
        public static INotificationService Notifications { get; set; }
        public static ILog Log { get; set; }
    }
}
