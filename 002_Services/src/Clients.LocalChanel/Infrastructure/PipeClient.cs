using System;
using System.IO;
using System.IO.Pipes;
using Clients.LocalChanel.Interfaces;
using Newtonsoft.Json;

namespace Clients.LocalChanel.Infrastructure
{
    /// <summary>Named-pipe client on this machine: one JSON line a message.</summary>
    public class PipeClient : IPipeClient, IDisposable
    {
        private const int ConnectTimeoutMs = 500;

        private readonly string _pipeName;
        private NamedPipeClientStream _pipe;
        private StreamWriter _writer;

        public PipeClient(string pipeName)
        {
            _pipeName = pipeName;
        }

        /// <summary>Connects when the server is there; otherwise the next message tries again.</summary>
        public void StartClient()
        {
            lock (this)
            {
                try
                {
                    Dispose();
                    _pipe = new NamedPipeClientStream(".", _pipeName, PipeDirection.Out);
                    _pipe.Connect(ConnectTimeoutMs);
                    _writer = new StreamWriter(_pipe) { AutoFlush = true };
                }
                catch (Exception ex) when (ex is TimeoutException || ex is IOException)
                {
                    Dispose();
                }
            }
        }

        public void SendMessage(object message)
        {
            lock (this)
            {
                if (_writer == null)
                {
                    StartClient();
                }

                try
                {
                    (_writer ?? throw new IOException($"Pipe {_pipeName} is not connected"))
                        .WriteLine(JsonConvert.SerializeObject(message));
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
            _writer = null;
            _pipe?.Dispose();
            _pipe = null;
        }
    }
}
