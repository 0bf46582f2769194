/*
 * String get and set of order external data by key; ExternalDataService implements it.
 */
using Resto.Front.Api.Data.Orders;

namespace Plugin.Sdk.Interfaces
{
	public interface IExternalDataService
	{
		string TryGetOrderExternalData(string key, IOrder order);

		void SetOrderExternalData(string key, string value, IOrder order);
	}
}
