/*
 * Posts an advance as UTF-8 JSON to {baseUrl}/fiscalization/advance and blocks until the response
 * arrives. The response is returned unread and an error status does not throw, so callers check
 * it; a network failure does throw. Each call makes and disposes its own HttpClient.
 */
using System.Net.Http;
using System.Text;
using Atol.Connector.App.Endpoints.Fiscalization.Advance.Models;
using Newtonsoft.Json;

namespace Clients.AtolConnector.Clients
{
	public class AtolConnectorClient : IAtolConnectorClient
	{
		private readonly string _baseUrl;

		public AtolConnectorClient(string baseUrl)
		{
			_baseUrl = baseUrl;
		}

		public HttpResponseMessage CreateFiscalization(FiscaliztionAdvance advance)
		{
			using (var client = new HttpClient())
			{
				var content = new StringContent(JsonConvert.SerializeObject(advance), Encoding.UTF8, "application/json");
				return client.PostAsync($"{_baseUrl}/fiscalization/advance", content).GetAwaiter().GetResult();
			}
		}
	}
}
