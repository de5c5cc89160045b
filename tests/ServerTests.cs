/*
 * Tests the server side without the toolbar. Broker serves sample config, rates, calendar and news
 * from a TestHttpServer, and each ServerTests case loads them step by step into a fresh FxServer
 * and its own controller. Pump is also how the browser tests wait on the UI thread.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SolraDex;
using SolreVio;
using SolreVio.dialog;
using Xunit;

namespace FxToolbar.Tests
{
	/// <summary>
	/// The broker's sample documents, served by a TestHttpServer.
	/// </summary>
	internal static class Broker
	{
		/// <summary>
		/// The controller resolves relative URLs against the served base, so login.html becomes
		/// BaseUrl + login.html, and keeps the absolute DownloadURL as given. ConnectedServer
		/// rewrites Outdated to Activated.
		/// </summary>
		public const string Config = "<?xml version=\"1.0\"?><FXToolbar><Version>2.0.0.0</Version><ActivateState>Outdated</ActivateState>" +
			"<LoginPageURL>login.html</LoginPageURL><DownloadURL>http://download.example/get</DownloadURL>" +
			"<RateURL>rates.csv</RateURL><CalendarURL>data/calendar.txt</CalendarURL><NewsURL>news.xml</NewsURL>" +
			"<NewsSource name=\"Sample News\" icon=\"missing.png\" disclaimers=\"disclaimers.html\"/></FXToolbar>";
		/// <summary>
		/// Each line is code, bid, ask; the foots are the last two digits, so 150.126 gives 26.
		/// </summary>
		public const string Rates = "USDJPY,150.123,150.126\nEURJPY,162.458,162.464\nGBPJPY,190.335,190.344\nAUDJPY,98.772,98.778\n" +
			"NZDJPY,89.215,89.223\nCADJPY,108.904,108.915\nCHFJPY,170.118,170.131\nZARJPY,8.245,8.262\nEURUSD,1.08215,1.08218\n" +
			"GBPUSD,1.26784,1.26789\nAUDUSD,0.65791,0.65796\nNZDUSD,0.59432,0.59439\n" +
			"JP225,38512.5,38520.5\nUS30,39105.2,39109.8\nDE40,18233.6,18236.1\nGOLD,2345.12,2345.58\nCL,78.42,78.47\n";
		/// <summary>
		/// The later pubDate makes the second item the latest news; its description is HTML-escaped
		/// as RSS carries it.
		/// </summary>
		public const string News = "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel>" +
			"<item><title>older news</title><pubDate>Mon, 14 Dec 2026 09:15:00 +0900</pubDate></item>" +
			"<item><title>latest news</title><description>&lt;p&gt;body&lt;/p&gt;</description><pubDate>Mon, 14 Dec 2026 10:40:00 +0900</pubDate></item>" +
			"</channel></rss>";

		public static string Calendar(DateTime at)
		{
			// Invariant culture keeps the slashes and 24-hour time on any machine; a tab separates
			// the time from the event.
			return at.ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture) + "\t（米）雇用統計\n";
		}

		public static TestHttpServer Serve()
		{
			TestHttpServer server = new TestHttpServer();
			server.Set("/FX-toolbar.xml", Config);
			server.Set("/rates.csv", Rates);
			server.Set("/data/calendar.txt", Calendar(DateTime.Now.AddHours(1)));
			server.Set("/news.xml", News);
			return server;
		}

		/// <summary>Points the registry's InitialConfURL at the served config.</summary>
		public static void PointAt(TestHttpServer server)
		{
			Registry.SetValue(@"HKEY_CURRENT_USER\" + Preferences.BaseKey, "InitialConfURL", server.BaseUrl + "FX-toolbar.xml");
		}

		public static void Pump(Func<bool> done, int timeout = 30000)
		{
			Stopwatch watch = Stopwatch.StartNew();
			// DoEvents lets forms, timers and BeginInvoke calls run while waiting. Checking done
			// once more afterwards makes a timeout fail the test.
			while (!done() && watch.ElapsedMilliseconds < timeout)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Assert.True(done());
		}
	}

	public class ServerTests : IDisposable
	{
		private readonly TestHttpServer http = Broker.Serve();
		private readonly FxRemoteController controller;
		private readonly FxServer server;

		public ServerTests()
		{
			// Each test starts with no saved preferences and InitialConfURL pointing at its own
			// server.
			Registry.CurrentUser.DeleteSubKeyTree(Preferences.BaseKey, false);
			Broker.PointAt(this.http);
			this.controller = new FxRemoteController();
			this.server = new FxServer(this.controller);
		}

		public void Dispose()
		{
			this.server.Dispose();
			this.http.Dispose();
			Registry.CurrentUser.DeleteSubKeyTree(Preferences.BaseKey, false);
		}

		[Fact]
		public void ConfigAndDataFillTheController()
		{
			this.server.LoadInitialConfig();
			this.server.LoadRates();
			// Rates alone leave the controller offline; it comes online only after calendar and
			// news load too.
			Assert.False(this.controller.IsOnline);
			this.server.LoadCalendarAndNews();

			Assert.True(this.controller.InitialConfigLoaded);
			Assert.True(this.controller.IsOnline);
			Assert.Equal("2.0.0.0", this.controller.Version);
			Assert.Equal(ActivateState.Outdated, this.controller.ActivateState);
			Assert.Equal(this.http.BaseUrl + "login.html", this.controller.LoginPageURL);
			Assert.Equal("http://download.example/get", this.controller.DownloadURL);
			Assert.Equal("https://www.broker.example/", this.controller.CorporateSiteURL);
			Assert.Equal("26", this.controller.RateDatas["USDJPY"].AskFoot);
			Assert.Equal("(米)雇用統計", this.controller.EconomicCalendar.GetNearestContent().Message);
			Assert.Equal("latest news", this.controller.News.LatestNewsTitle);

			// With the rates document gone, LoadRates throws and the controller drops offline.
			this.http.Documents.Remove("/rates.csv");
			Assert.ThrowsAny<Exception>(() => this.server.LoadRates());
			Assert.False(this.controller.IsOnline);
		}

		[Fact]
		public void TheNewsDialogFollowsNewsExpanded()
		{
			this.server.LoadInitialConfig();
			this.server.LoadCalendarAndNews();
			FxNewsItemDlg dialog = this.server.NewsDialog;

			this.controller.NewsExpanded = true;
			// Waits for the slide-in to finish: visible, region cleared and expanded.
			Broker.Pump(() => dialog.Visible && dialog.Region == null && dialog.IsExpanded);
			Assert.Equal("latest news", dialog.Controls.Find("titleLabel", true)[0].Text);
			Assert.Equal("Sample News", dialog.Controls.Find("newsSourceLabel", true)[0].Text);
			Assert.Equal(new DateTimeOffset(2026, 12, 14, 10, 40, 0, TimeSpan.FromHours(9)).LocalDateTime.ToString("yy/MM/dd HH:mm"),
				dialog.Controls.Find("dateLabel", true)[0].Text);
			Assert.Equal(Screen.PrimaryScreen.WorkingArea.Right, dialog.Right);

			this.controller.NewsExpanded = false;
			Broker.Pump(() => !dialog.Visible);

			this.controller.NewsExpanded = true;
			Broker.Pump(() => dialog.Visible && dialog.IsExpanded);
			// Closing the dialog sets NewsExpanded on the controller back to false.
			dialog.Close();
			Assert.False(this.controller.NewsExpanded);
			Broker.Pump(() => !dialog.Visible);
			dialog.Owner.Close();
			Application.DoEvents();
			Assert.False(dialog.IsExpanded);

			MethodInfo strip = typeof(FxNewsItemDlg).GetMethod("StripScripts", BindingFlags.Instance | BindingFlags.NonPublic);
			// Script elements and on-event attributes are removed; other markup stays.
			Assert.Equal("<p>a</p><img src=\"x.png\">b", strip.Invoke(dialog, new object[] { "<p>a</p><script>\nx();\n</script><img src=\"x.png\" onerror=\"x()\">b" }));
		}
	}

	public class FormDraggableTests
	{
		[Fact]
		public void APressAnywhereOnTheTargetHitsTheCaption()
		{
			using (Form form = new Form())
			using (FormDraggable draggable = new FormDraggable())
			{
				draggable.Target = form;
				object window = typeof(FormDraggable).GetField("draggableWindow", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(draggable);
				MethodInfo wndProc = window.GetType().GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
				// 0x84 is WM_NCHITTEST; result 2 is HTCAPTION. The Message sits in an array
				// because WndProc takes it by ref, and reflection writes the result back there.
				object[] args = { Message.Create(form.Handle, 0x84, IntPtr.Zero, IntPtr.Zero) };
				wndProc.Invoke(window, args);
				Assert.Equal((IntPtr)2, ((Message)args[0]).Result);
			}
		}
	}
}
