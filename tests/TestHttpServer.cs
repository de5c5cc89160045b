/*
 * Starts an HttpListener on a free loopback port and answers each request on a background thread.
 * The reply body comes from the path-keyed dictionary that Set fills from the test thread. Dispose
 * closes the listener, which ends the serving loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FxToolbar.Tests
{
	/// <summary>
	/// Serves fixed documents by path from an HttpListener on 127.0.0.1; a path it does not hold
	/// answers 404.
	/// </summary>
	public sealed class TestHttpServer : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		public readonly Dictionary<string, string> Documents = new Dictionary<string, string>();
		public readonly string BaseUrl;

		public TestHttpServer()
		{
			// Port 0 lets the OS choose a free port; the probe is stopped so the HttpListener can
			// bind it.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			this.BaseUrl = "http://127.0.0.1:" + port + "/";
			this.listener.Prefixes.Add(this.BaseUrl);
			this.listener.Start();
			// A background thread does not keep the test process alive.
			new Thread(this.Serve) { IsBackground = true }.Start();
		}

		private void Serve()
		{
			while (this.listener.IsListening)
			{
				HttpListenerContext context;
				// GetContext throws once Dispose closes the listener, and returning here ends the
				// thread.
				try { context = this.listener.GetContext(); }
				catch { return; }
				string body;
				// The lock guards against Set writing from the test thread during this read.
				lock (this.Documents)
				{
					this.Documents.TryGetValue(context.Request.Url.AbsolutePath, out body);
				}
				// An unknown path gets status 404 with an empty body.
				context.Response.StatusCode = (body == null) ? 404 : 200;
				byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}

		public void Set(string path, string body)
		{
			lock (this.Documents) { this.Documents[path] = body; }
		}

		public void Dispose()
		{
			this.listener.Close();
		}
	}
}
