using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

/// <summary>A small HTTP server on 127.0.0.1 for the ad and statistics requests: serves files, records what was asked.</summary>
sealed class LocalServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
	public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
	public readonly string Address;

	public LocalServer()
	{
		// Port 0 lets the system pick a free port. It is released again so that HttpListener can
		// take it.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Address = "http://127.0.0.1:" + port + "/";
		listener.Prefixes.Add(Address);
		listener.Start();
		Task.Run(Serve);
	}

	async Task Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext c;
			// Stop in Dispose makes the pending wait throw, which ends the loop.
			try { c = await listener.GetContextAsync(); } catch { return; }
			// Recorded before the lookup, query included, so requests answered with 404 are
			// counted too.
			Requests.Enqueue(c.Request.Url.PathAndQuery);
			byte[] body;
			// Looked up by path without the query, so "/stats?..." is answered from a "/stats"
			// entry.
			lock (Files) Files.TryGetValue(c.Request.Url.AbsolutePath, out body);
			c.Response.StatusCode = body == null ? 404 : 200;
			if (body != null) await c.Response.OutputStream.WriteAsync(body, 0, body.Length);
			c.Response.Close();
		}
	}

	public void Dispose() { listener.Stop(); }
}
