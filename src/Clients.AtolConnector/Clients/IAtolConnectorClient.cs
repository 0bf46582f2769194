/*
 * Contract for sending an advance fiscalization and getting the raw HTTP response back.
 */
using System.Net.Http;
using Atol.Connector.App.Endpoints.Fiscalization.Advance.Models;

namespace Clients.AtolConnector.Clients
{
	public interface IAtolConnectorClient
	{
		HttpResponseMessage CreateFiscalization(FiscaliztionAdvance advance);
	}
}
