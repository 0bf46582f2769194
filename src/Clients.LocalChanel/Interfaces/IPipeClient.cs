/*
 * Connect and send contract that PipeClient implements for messages to a local pipe.
 */
namespace Clients.LocalChanel.Interfaces
{
	public interface IPipeClient
	{
		void StartClient();

		void SendMessage(object message);
	}
}
