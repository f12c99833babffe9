// Stand-in for the remote hosts the game talks to: one HTTP/1.1 proxy endpoint on 127.0.0.1, serving each host by name (https via CONNECT).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ServerStandIn {

	/// <summary>
	/// The client's proxy points here, so the host names in code and data stay as they are:
	/// the game hosts of version.json (plus app.game-host.example), graph.facebook.com and
	/// www.google-analytics.com. Requests to other hosts answer 404.
	/// </summary>
	public class GameServer : IDisposable {

		readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		readonly List<TcpClient> clients = new List<TcpClient>();
		readonly HashSet<string> gameHosts = new HashSet<string> { "app.game-host.example" };
		volatile bool disposed;

		public int Port { get; private set; }
		public IWebProxy Proxy { get; private set; }
		public ServerState State { get; private set; }
		/// <summary>"METHOD scheme://host/path?query" per request, "CONNECT host:port" per tunnel.</summary>
		public List<string> RequestLog { get; } = new List<string>();

		/// <summary>Loads the data files (default &lt;app dir&gt;/Server/data), trusts the stand-in CA, listens.</summary>
		public static GameServer Start(string dataDir = null) {
			StandInCa.EnsureTrusted();
			var server = new GameServer();
			server.State = new ServerState(dataDir ?? Path.Combine(AppContext.BaseDirectory, "Server", "data"));
			foreach (var key in new[] { "host_api", "host_cdn" }) {
				server.gameHosts.Add(new Uri((string)server.State.Version[key]).Host);
			}
			server.listener.Start();
			server.Port = ((IPEndPoint)server.listener.LocalEndpoint).Port;
			server.Proxy = new WebProxy("http://127.0.0.1:" + server.Port);
			new Thread(server.AcceptLoop) { IsBackground = true, Name = "GameServer" }.Start();
			return server;
		}

		void AcceptLoop() {
			while (!disposed) {
				TcpClient client;
				try {
					client = listener.AcceptTcpClient();
				} catch (Exception) {
					return;
				}
				client.NoDelay = true;
				client.ReceiveTimeout = 120000;
				lock (clients) clients.Add(client);
				new Thread(() => {
					try {
						Serve(client.GetStream(), null);
					} catch (Exception) {
						// A dropped or malformed connection only ends that connection.
					} finally {
						lock (clients) clients.Remove(client);
						client.Close();
					}
				}) { IsBackground = true }.Start();
			}
		}

		/// <summary>Requests on one connection until it closes; tunnelHost is set inside a CONNECT tunnel.</summary>
		void Serve(Stream stream, string tunnelHost) {
			var reader = new LineReader(stream);
			while (true) {
				var line = reader.Line();
				if (line == null) return;
				if (line.Length == 0) continue;
				var parts = line.Split(' ');
				var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				for (var h = reader.Line(); !string.IsNullOrEmpty(h); h = reader.Line()) {
					int colon = h.IndexOf(':');
					if (colon > 0) headers[h.Substring(0, colon).Trim()] = h.Substring(colon + 1).Trim();
				}
				string method = parts[0], target = parts[1];
				if (method == "CONNECT") {
					Log("CONNECT " + target);
					Write(stream, "HTTP/1.1 200 Connection Established\r\n\r\n");
					var host = target.Split(':')[0];
					var ssl = new SslStream(stream, false);
					ssl.AuthenticateAsServer(StandInCa.For(host), false, false);
					Serve(ssl, host);
					return;
				}
				headers.TryGetValue("Expect", out var expect);
				if (string.Equals(expect, "100-continue", StringComparison.OrdinalIgnoreCase)) Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
				headers.TryGetValue("Content-Length", out var length);
				headers.TryGetValue("Transfer-Encoding", out var encoding);
				var body = encoding != null && encoding.Contains("chunked") ? reader.Chunked() : reader.Bytes(length == null ? 0 : int.Parse(length));
				headers.TryGetValue("Host", out var hostHeader);
				var uri = target.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? new Uri(target)
					: new Uri((tunnelHost != null ? "https://" + tunnelHost : "http://" + hostHeader) + target);
				Log(method + " " + uri.Scheme + "://" + uri.Host + uri.PathAndQuery);
				headers.TryGetValue("Content-Type", out var contentType);
				int status;
				string type = "application/octet-stream";
				byte[] reply;
				try {
					(status, reply) = Dispatch(method, uri, contentType, body, ref type);
				} catch (Exception e) {
					(status, reply, type) = (500, Encoding.UTF8.GetBytes(e.Message), "text/plain");
				}
				headers.TryGetValue("Connection", out var connection);
				bool close = parts[2] == "HTTP/1.0" || string.Equals(connection, "close", StringComparison.OrdinalIgnoreCase);
				Write(stream, "HTTP/1.1 " + status + " " + (status == 200 ? "OK" : status == 404 ? "Not Found" : "Error")
					+ "\r\nContent-Type: " + type + "\r\nContent-Length: " + reply.Length
					+ "\r\nConnection: " + (close ? "close" : "keep-alive") + "\r\n\r\n");
				stream.Write(reply, 0, reply.Length);
				stream.Flush();
				if (close) return;
			}
		}

		(int, byte[]) Dispatch(string method, Uri uri, string contentType, byte[] body, ref string type) {
			var host = uri.Host.ToLowerInvariant();
			if (host == "graph.facebook.com") {
				type = "application/json";
				return SocialHosts.Graph(State, method, uri, contentType, body);
			}
			if (host == "www.google-analytics.com") {
				type = "text/plain";
				return (200, SocialHosts.Analytics(State, uri));
			}
			if (gameHosts.Contains(host)) {
				if (method == "POST" && uri.AbsolutePath == "/api") return (200, GameApi.Handle(State, body));
				var bytes = method == "GET" ? Cdn.Get(State, uri.AbsolutePath) : null;
				if (bytes != null) {
					if (uri.AbsolutePath.EndsWith("filelist.dat")) type = "application/json";
					return (200, bytes);
				}
			}
			type = "text/plain";
			return (404, Encoding.UTF8.GetBytes("no such file on the stand-in host " + host));
		}

		void Log(string line) {
			lock (RequestLog) RequestLog.Add(line);
		}

		static void Write(Stream stream, string text) {
			var bytes = Encoding.ASCII.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
			stream.Flush();
		}

		public void Dispose() {
			disposed = true;
			listener.Stop();
			lock (clients) {
				foreach (var c in clients) c.Close();
				clients.Clear();
			}
		}

		/// <summary>Buffered reads of header lines and exact-length bodies.</summary>
		sealed class LineReader {
			readonly Stream stream;
			readonly byte[] buffer = new byte[16384];
			int pos, len;

			public LineReader(Stream stream) { this.stream = stream; }

			bool Fill() {
				if (pos < len) return true;
				len = stream.Read(buffer, 0, buffer.Length);
				pos = 0;
				return len > 0;
			}

			public string Line() {
				var sb = new StringBuilder();
				while (Fill()) {
					char c = (char)buffer[pos++];
					if (c == '\n') return sb.ToString().TrimEnd('\r');
					sb.Append(c);
				}
				return sb.Length > 0 ? sb.ToString() : null;
			}

			public byte[] Chunked() {
				var body = new MemoryStream();
				for (int size; (size = Convert.ToInt32(Line().Split(';')[0].Trim(), 16)) > 0; Line()) body.Write(Bytes(size));
				while (!string.IsNullOrEmpty(Line())) { }
				return body.ToArray();
			}

			public byte[] Bytes(int count) {
				var data = new byte[count];
				for (int done = 0; done < count;) {
					if (!Fill()) throw new EndOfStreamException();
					int n = Math.Min(count - done, len - pos);
					Array.Copy(buffer, pos, data, done, n);
					pos += n;
					done += n;
				}
				return data;
			}
		}
	}
}
