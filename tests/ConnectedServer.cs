using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
			this.Http.Set("/FX-toolbar.xml", Broker.Config.Replace("Outdated", "Activated"));
			Broker.PointAt(this.Http);
			this.Connect();
		}

		/// <summary>
		/// Connects FxSvcCore unless it is (a closed toolbar window closes the connection), keeps
		/// the server from its idle end and waits until it has loaded the data.
		/// </summary>
		public void Connect()
		{
			if (!FxSvcCore.Instance.IsOnline)
			{
				using (ManualResetEvent connected = new ManualResetEvent(false))
				{
					EventHandler handler = (s, e) => connected.Set();
					FxSvcCore.Instance.ServerConnected += handler;
					FxSvcCore.Instance.ConnectToServerAsync();
					Assert.True(connected.WaitOne(30000), "the server did not connect");
					FxSvcCore.Instance.ServerConnected -= handler;
				}
			}
			Stopwatch watch = Stopwatch.StartNew();
			FxSvcCore.Instance.HeartBeat();
			while (!FxSvcCore.Instance.IsOnline && watch.ElapsedMilliseconds < 20000)
			{
				Thread.Sleep(100);
			}
			Assert.True(FxSvcCore.Instance.IsOnline, "the server is not online");
		}

		/// <summary>The server's controller, as a client of its own.</summary>
		public FxRemoteController Proxy
		{
			get { return (FxRemoteController)Activator.GetObject(typeof(FxRemoteController), FxRemoteController.RemoteUri); }
		}

		/// <summary>
		/// The processes running the program. Mono names every process it runs "mono-sgen", so
		/// GetProcessesByName does not find them; their command line does.
		/// </summary>
		public static Process[] Running(string program)
		{
			return Process.GetProcesses().Where(process =>
			{
				try { return File.ReadAllText("/proc/" + process.Id + "/cmdline").Contains(program); }
				catch (IOException) { return false; }
			}).ToArray();
		}

		public static void StopServers()
		{
			foreach (Process process in Running("SolreVio.exe"))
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
