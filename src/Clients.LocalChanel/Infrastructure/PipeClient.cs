/*
 * Keeps at most one outbound pipe stream. StartClient replaces it, waits up to 500 ms to connect
 * and drops the stream on timeout. SendMessage connects lazily, writes, and on an IOException
 * drops the stream before rethrowing, so the next send reconnects.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using Clients.LocalChanel.Interfaces;
using Newtonsoft.Json;

namespace Clients.LocalChanel.Infrastructure
{
	/// <summary>Named-pipe client on this machine, one JSON line a message. Connects when the server is there,
	/// otherwise the next message tries again.</summary>
	public class PipeClient : IPipeClient, IDisposable
	{
		private readonly string _pipeName;
		private NamedPipeClientStream _pipe;

		public PipeClient(string pipeName)
		{
			_pipeName = pipeName;
		}

		public void StartClient()
		{
			// SendMessage calls this while holding the same lock, which works because Monitor is
			// re-entrant on one thread.
			lock (this)
			{
				Dispose();
				_pipe = new NamedPipeClientStream(".", _pipeName, PipeDirection.Out);
				try
				{
					_pipe.Connect(500);
				}
				catch (TimeoutException)
				{
					Dispose();
				}
			}
		}

		public void SendMessage(object message)
		{
			lock (this)
			{
				if (_pipe == null)
				{
					// If this connect times out, _pipe stays null and the write below throws
					// IOException, so a send with no server fails instead of being lost.
					StartClient();
				}

				var line = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message) + "\n");
				try
				{
					(_pipe ?? throw new IOException($"Pipe {_pipeName} is not connected")).Write(line, 0, line.Length);
				}
				catch (IOException)
				{
					Dispose();
					throw;
				}
			}
		}

		public void Dispose()
		{
			_pipe?.Dispose();
			_pipe = null;
		}
	}
}
