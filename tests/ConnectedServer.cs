using System;
using System.Diagnostics;
using System.Threading;
using DaldeVia;
using Microsoft.Win32;
using SolraDex;
using Xunit;

namespace FxToolbar.Tests
{
	/// <summary>
	/// FxSvcCore connected the way the toolbar connects: it starts the real SolreVio.exe beside
	/// DaldeVia.dll, which reads the broker's data from a TestHttpServer.
	/// </summary>
	public sealed class ConnectedServer : IDisposable
	{
		public readonly TestHttpServer Http = Broker.Serve();

		public ConnectedServer()
		{
			StopServers();
			Registry.CurrentUser.DeleteSubKeyTree(Preferences.BaseKey, false);
			Broker.PointAt(this.Http);
			using (ManualResetEvent connected = new ManualResetEvent(false))
			{
				EventHandler handler = (s, e) => connected.Set();
				FxSvcCore.Instance.ServerConnected += handler;
				FxSvcCore.Instance.ConnectToServerAsync();
				Assert.True(connected.WaitOne(30000), "the server did not connect");
				FxSvcCore.Instance.ServerConnected -= handler;
			}
			this.WaitOnline();
		}

		/// <summary>Keeps the server from its idle end and waits until it has loaded the data.</summary>
		public void WaitOnline()
		{
			Stopwatch watch = Stopwatch.StartNew();
			FxSvcCore.Instance.HeartBeat();
			while (!FxSvcCore.Instance.IsOnline && watch.ElapsedMilliseconds < 20000)
			{
				Thread.Sleep(100);
			}
			Assert.True(FxSvcCore.Instance.IsOnline, "the server is not online");
		}

		public static void StopServers()
		{
			foreach (Process process in Process.GetProcessesByName(FxSvcCore.FxServerProcessName))
			{
				process.Kill();
				process.WaitForExit(5000);
			}
		}

		public void Dispose()
		{
			FxSvcCore.Instance.CloseConnection();
			StopServers();
			this.Http.Dispose();
			Registry.CurrentUser.DeleteSubKeyTree(Preferences.BaseKey, false);
		}
	}

	[CollectionDefinition("connected")]
	public class ConnectedCollection : ICollectionFixture<ConnectedServer>
	{
	}
}
