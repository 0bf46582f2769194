/*
 * Passes external-data reads and writes straight to the given operation service, putting key and
 * order in that service's argument order. It adds no caching, serialization or checks.
 */
using Plugin.Sdk.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.Sdk.Services
{
	public class ExternalDataService : IExternalDataService
	{
		private readonly IOperationService _operationService;

		public ExternalDataService(IOperationService operationService)
		{
			_operationService = operationService;
		}

		public string TryGetOrderExternalData(string key, IOrder order)
		{
			return _operationService.TryGetOrderExternalDataByKey(order, key);
		}

		public void SetOrderExternalData(string key, string value, IOrder order)
		{
			_operationService.AddOrderExternalData(key, value, order);
		}
	}
}
