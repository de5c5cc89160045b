/*
 * Publishes the controller, starts loading, then runs a message loop with no main form until
 * ExitThread; the server is disposed when the loop ends.
 */
using System;
using System.Windows.Forms;
using SolraDex;

namespace SolreVio
{
	internal static class Program
	{
		/// <summary>
		/// FX サーバーを起動します。ポートを開けない場合は他のインスタンスが動いているので、何もせず終了します。
		/// </summary>
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			using (FxServer server = new FxServer(new FxRemoteController()))
			{
				try
				{
					server.Publish();
				}
				catch (Exception)
				{
					return;
				}
				server.Start();
				Application.Run();
			}
		}
	}
}
