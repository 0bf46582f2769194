// Stand-in servers for what the plug-in talks to, on 127.0.0.1 only: the SailPlay API, the remote config server and the
// Atol connector over HTTP, and Reiss over a named pipe. Answers come from the data file and from what they were sent.
// Usage: Servers <data.json> <port> <Reiss pipe name>
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Servers
{
	public class StandInServers
	{
		private readonly JObject _data;

		public HashSet<string> ExternalIds { get; } = new HashSet<string>();
		public List<string> Received { get; } = new List<string>();

		public StandInServers(string dataFile, int port, string pipeName)
		{
			_data = JObject.Parse(File.ReadAllText(dataFile));
			var listener = new HttpListener();
			listener.Prefixes.Add($"http://127.0.0.1:{port}/");
			listener.Start();
			Task.Run(() =>
			{
				while (true) Answer(listener.GetContext());
			});
			Task.Run(() =>
			{
				while (true)
				{
					var pipe = new NamedPipeServerStream(pipeName, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances);
					pipe.WaitForConnection();
					Task.Run(() =>
					{
						var reader = new StreamReader(pipe);
						for (var line = reader.ReadLine(); line != null; line = reader.ReadLine()) Print("[reiss] " + line);
					});
				}
			});
		}

		public static void Main(string[] args)
		{
			new StandInServers(args[0], int.Parse(args[1]), args[2]);
			Console.WriteLine($"Listening on http://127.0.0.1:{args[1]}/ and on the pipe {args[2]}");
			Thread.Sleep(Timeout.Infinite);
		}

		private void Answer(HttpListenerContext context)
		{
			var query = context.Request.QueryString;
			var path = context.Request.Url.AbsolutePath;
			var status = 200;
			JToken answer = null;
			if (path == "/config")
			{
				answer = _data["remoteConfig"];
			}
			else if (path == "/sailplay/promocodes/check")
			{
				var phones = _data["promocodes"][query["promocode"] ?? ""]?.Values<string>();
				answer = new JObject { ["applied"] = phones?.Contains(query["phone"]) == true };
			}
			else if (path == "/sailplay/users/info")
			{
				answer = new JObject { ["email"] = _data["users"][query["phone"] ?? ""] };
			}
			else if (path == "/atol/fiscalization/advance")
			{
				var body = new StreamReader(context.Request.InputStream).ReadToEnd();
				string externalId = null;
				try
				{
					externalId = (string)JObject.Parse(body)["ExternalId"];
				}
				catch (Exception)
				{
				}

				lock (ExternalIds) status = externalId == null ? 400 : ExternalIds.Add(externalId) ? 202 : 409;
				Print($"[atol] {status} {body}");
			}
			else
			{
				status = 404;
				Print($"[404] {path}");
			}

			context.Response.StatusCode = status;
			using (var writer = new StreamWriter(context.Response.OutputStream)) writer.Write(answer?.ToString());
		}

		private void Print(string line)
		{
			lock (Received) Received.Add(line);
			Console.WriteLine(line);
		}
	}
}
