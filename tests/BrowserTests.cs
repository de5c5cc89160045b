using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using DaldeVia;
using DaldeVia.animate;
using DaldeVia.dialog;
using DaldeVia.Properties;
using IeHost;
using SolraDex;
using Xunit;
using Toolbar = DaldeVia.FxToolbar;

namespace FxToolbar.Tests
{
	/// <summary>
	/// What the toolbar does, from the browser stand-in's own start, against a real SolreVio process.
	/// </summary>
	[Collection("connected")]
	public class BrowserTests : IDisposable
	{
		private readonly ConnectedServer server;
		private readonly StringWriter output = new StringWriter();
		/// <summary>
		/// Restored by Dispose, so later tests don't write into this test's buffer.
		/// </summary>
		private readonly TextWriter console = Console.Out;
		/// <summary>
		/// Named by WININET_COOKIE_JAR; the news test writes login cookie lines into it before
		/// navigating.
		/// </summary>
		private readonly string cookieJar = Path.GetTempFileName();
		private BrowserWindow window;

		public BrowserTests(ConnectedServer server)
		{
			this.server = server;
			Console.SetOut(this.output);
			Environment.SetEnvironmentVariable("WININET_COOKIE_JAR", this.cookieJar);
		}

		public void Dispose()
		{
			if (this.window != null)
			{
				this.window.Close();
				this.window.Dispose();
			}
			Console.SetOut(this.console);
			File.Delete(this.cookieJar);
		}

		private static T Field<T>(object owner, string name)
		{
			// If the name is wrong, GetField returns null and this fails with
			// NullReferenceException instead of a clear message.
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		private Toolbar Tab(int index)
		{
			return (Toolbar)this.window.Tabs[index].Band;
		}

		private static ToolStripItem RateLabel(Toolbar toolbar, int slot)
		{
			return FxToolbarTests.RateItems(toolbar)[slot].Control.Items["rateLabel"];
		}

		private static string Foots(Toolbar toolbar, int slot)
		{
			// Looks the slot's selected rate up in the same CSV the server serves; the label
			// should show these two foots.
			RateData rate = new RateDataCollection(Broker.Rates)[FxToolbarTests.RateItems(toolbar)[slot].SelectedRate.ToString()];
			return rate.BidFoot + "/" + rate.AskFoot;
		}

		/// <summary>
		/// Connects first, since a previous test's closed window may have closed the connection.
		/// Then it waits until tab one is online and its first label matches the served rates.
		/// </summary>
		private Toolbar Open()
		{
			this.server.Connect();
			this.window = new BrowserWindow();
			this.window.NewTab();
			this.window.Show();
			Toolbar toolbar = this.Tab(0);
			Broker.Pump(() => toolbar.IsOnline && RateLabel(toolbar, 0).Text == Foots(toolbar, 0));
			return toolbar;
		}

		/// <summary>Acts on the modal form once it shows, from inside its own message loop.</summary>
		private static void WhenShown(Func<Form, bool> isIt, Action<Form> act)
		{
			// A WinForms timer ticks on the UI thread, so it also fires inside the message loop of
			// a modal dialog the test opens afterwards.
			Timer timer = new Timer() { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && isIt(f));
				if (form != null)
				{
					// Disposed before acting, so the action runs once even if the form stays open.
					timer.Dispose();
					act(form);
				}
			};
			timer.Start();
		}

		private static void ClickMessageBox(string button, Action<string> text)
		{
			// MessageBoxForm, msgbox_text and buttons are private names in Mono's message box;
			// null slots in the button array are skipped.
			WhenShown(f => f.GetType().Name == "MessageBoxForm", f =>
			{
				text(Field<string>(f, "msgbox_text"));
				Field<Button[]>(f, "buttons").First(b => b != null && b.Text.Contains(button)).PerformClick();
			});
		}

		private static void Click(string buttonName)
		{
			WhenShown(f => f.Controls.Find(buttonName, true).Length != 0, f => ((Button)f.Controls.Find(buttonName, true)[0]).PerformClick());
		}

		/// <summary>Makes the server read its calendar and news again at once.</summary>
		private static void ReloadData()
		{
			FxSvcCore.Instance.LoginCookies = new CookieContainer();
		}

		[Fact]
		public void ATabStartsOfflineStartsTheServerAndASecondTabSharesIt()
		{
			// With the connection closed and every SolreVio process killed, the new tab starts
			// offline and must start the server itself.
			FxSvcCore.Instance.CloseConnection();
			ConnectedServer.StopServers();
			this.window = new BrowserWindow();
			this.window.NewTab();
			this.window.Show();
			Toolbar first = this.Tab(0);
			Assert.False(first.IsOnline);
			Assert.Equal(Resources.M_NEWS_OFFLINE, Field<ToolStripScrollLabel>(first, "newsMessageLabel").Text);
			Assert.Equal("---/---", RateLabel(first, 0).Text);

			Broker.Pump(() => first.IsOnline && RateLabel(first, 0).Text == Foots(first, 0));
			Broker.Pump(() => ConnectedServer.Running("SolreVio.exe").Length == 1);

			// The second tab must join the one running server rather than start another.
			this.window.Execute("newtab");
			Toolbar second = this.Tab(1);
			Broker.Pump(() => second.IsOnline && RateLabel(second, 0).Text == Foots(second, 0));
			Assert.Single(ConnectedServer.Running("SolreVio.exe"));
		}

		[Fact]
		public void RatesRefreshAndAPickIsSaved()
		{
			Toolbar toolbar = this.Open();
			ToolStripRateItem item = FxToolbarTests.RateItems(toolbar)[0];
			// Restored in finally because the pick below is saved and would carry into later
			// tests.
			Preferences before = FxSvcCore.Instance.Preferences;
			try
			{
				ToolStripDropDownButton select = (ToolStripDropDownButton)item.Control.Items["selectButton"];
				select.ShowDropDown();
				ToolStripItem[] entries = select.DropDownItems.Cast<ToolStripItem>().ToArray();
				Assert.Contains(entries, e => e.Text == "AUD/JPY - 98.772/98.778");
				Assert.Contains(entries, e => e.Text == "日本225種株価指数(日経225) - 38512.5/38520.5");
				entries.First(e => e.Text.StartsWith("AUD/JPY")).PerformClick();
				select.HideDropDown();

				// Picking AUD/JPY at 98.772/98.778 shows the foots 72/78 and saves the code AUDJPY
				// as the first item.
				Assert.Equal("72/78", RateLabel(toolbar, 0).Text);
				Assert.Equal("AUDJPY", FxSvcCore.Instance.Preferences.RateItems[0]);

				// A new quote of 98.801/98.809 splits into pre-text 98.8 and foots 01/09 once the
				// toolbar polls again.
				this.server.Http.Set("/rates.csv", Broker.Rates.Replace("AUDJPY,98.772,98.778", "AUDJPY,98.801,98.809"));
				Broker.Pump(() => RateLabel(toolbar, 0).Text == "01/09");
				Assert.Equal("98.8", ((ToolStripMultiFontLabel)RateLabel(toolbar, 0)).PreText);
			}
			finally
			{
				this.server.Http.Set("/rates.csv", Broker.Rates);
				FxSvcCore.Instance.Preferences = before;
			}
		}

		[Fact]
		public void TheCalendarShowsTheNearestEventAndOpensItsPages()
		{
			DateTime at = DateTime.Now.AddHours(1);
			// Serves two events at one time, a rewritten first line and then the original. The
			// button shows the first, with ASCII parentheses, the JP flag and the multiple-events
			// suffix.
			this.server.Http.Set("/data/calendar.txt", Broker.Calendar(at).Replace("（米）雇用統計", "（日）日銀会合") + Broker.Calendar(at));
			try
			{
				Toolbar toolbar = this.Open();
				ReloadData();
				GradientBorderDropDownButton calendar = Field<GradientBorderDropDownButton>(toolbar, "calendarDropDownButton");
				Broker.Pump(() => calendar.Text.Contains("(日)日銀会合"));
				Assert.Equal(at.ToString("H:mm") + "(日)日銀会合", calendar.Text);
				Assert.Equal(" " + Resources.M_CALENDAR_MULTIPLE, calendar.PostText);
				Assert.Equal(Resources.flag_JP.Size, calendar.Image.Size);

				calendar.ShowDropDown();
				ToolStripItem[] entries = calendar.DropDownItems.Cast<ToolStripItem>().ToArray();
				calendar.HideDropDown();
				ToolStripItem us = entries.First(e => e.Text.EndsWith("(米)雇用統計"));
				Assert.Equal(new EconomicData(at, "(米)雇用統計", 0, false).ToLongString(), us.Text);
				// Clicking the entry navigates to the search URL with the event name quoted and
				// percent-encoded. The menu item opens this month's page anchored at today, both
				// with flags 0x800.
				us.PerformClick();
				Field<ToolStripMenuItem>(toolbar, "goWebCalendarToolStripMenuItem").PerformClick();

				Assert.Contains("Navigate2 " + Resources.CALENDAR_SEARCH_URL + "%22%E9%9B%87%E7%94%A8%E7%B5%B1%E8%A8%88%22 0x800", this.output.ToString());
				Assert.Contains("Navigate2 " + Resources.CALENDAR_URL + DateTime.Now.ToString("yyyyMM") + ".html#D" + DateTime.Now.ToString("yyyyMMdd") + " 0x800", this.output.ToString());
			}
			finally
			{
				this.server.Http.Set("/data/calendar.txt", Broker.Calendar(DateTime.Now.AddHours(1)));
			}
		}

		[Fact]
		public void AnAlarmFlashesAndRingsMinutesBeforeAnEvent()
		{
			DateTime now = DateTime.Now.AddSeconds(15);
			// Example: at 10:20:50 now is 10:21:05 and alarmAt is 10:22:00. The alarm is always a
			// whole minute 15 to 75 seconds away, which the 90-second pump covers.
			DateTime alarmAt = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).AddMinutes(1);
			// The event is five minutes after alarmAt, so the 5 of the alarm list 30, 5, 1 falls
			// on alarmAt.
			this.server.Http.Set("/data/calendar.txt", Broker.Calendar(alarmAt.AddMinutes(5)));
			Toolbar toolbar = this.Open();
			Preferences before = FxSvcCore.Instance.Preferences;
			try
			{
				Preferences prefs = FxSvcCore.Instance.Preferences;
				prefs.AlarmEnabled = true;
				prefs.Alarms = new[] { 30, 5, 1 };
				FxSvcCore.Instance.Preferences = prefs;
				ReloadData();
				object flash = Field<object>(toolbar, "flashAnimator");
				Broker.Pump(() => DateTime.Now >= alarmAt.AddSeconds(-2), 90000);
				// The server answers true before the alarm and false once the flash has started.
				Assert.True(this.server.Proxy.CanRingAlarm(false));
				Broker.Pump(() => (bool)flash.GetType().GetProperty("IsRunning").GetValue(flash));
				Assert.False(this.server.Proxy.CanRingAlarm(false));
				// A tick that comes a second late, past the exact second, still finds the alarm.
				Broker.Pump(() => DateTime.Now >= alarmAt.AddSeconds(1));
				Assert.True((bool)typeof(Toolbar).GetMethod("CheckAlarm", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(toolbar, new object[] { new[] { 5 } }));
			}
			finally
			{
				FxSvcCore.Instance.Preferences = before;
				this.server.Http.Set("/data/calendar.txt", Broker.Calendar(DateTime.Now.AddHours(1)));
			}
		}

		[Fact]
		public void NewsOpensTheLoginPageOrTogglesTheDialogAndTabsHandTheTickerOver()
		{
			Toolbar first = this.Open();
			ToolStripScrollLabel label = Field<ToolStripScrollLabel>(first, "newsMessageLabel");
			// Without a login cookie the label keeps the offline text, and clicking it opens the
			// login page with flags 0.
			this.window.Execute("go http://127.0.0.1/page");
			Assert.Equal(Resources.M_NEWS_OFFLINE, label.Text);
			label.PerformClick();
			Assert.Contains("Navigate2 " + this.server.Http.BaseUrl + "login.html 0x0", this.output.ToString());

			// With the cookie in the jar, the next navigation's DocumentComplete brings in the
			// news.
			File.WriteAllText(this.cookieJar, "sid=1\nlogin_status=LOGIN\n");
			this.window.Execute("go http://127.0.0.1/page");
			Broker.Pump(() => label.Text == "latest news" && !label.IsRunning);
			label.PerformClick();
			Assert.True(this.server.Proxy.NewsExpanded);
			label.PerformClick();
			Assert.False(this.server.Proxy.NewsExpanded);

			this.window.Execute("newtab");
			Toolbar second = this.Tab(1);
			Broker.Pump(() => second.IsOnline);
			ToolStripScrollLabel secondLabel = Field<ToolStripScrollLabel>(second, "newsMessageLabel");
			// After this scroll state is set on the second tab, switching to tab 1 raises
			// WindowStateChanged. The first tab's label must then take over the text, next text
			// and position.
			secondLabel.Text = "scrolling out";
			secondLabel.NextText = "scrolling in";
			secondLabel.Position = 37;
			this.window.Execute("tab 1");
			Assert.Equal("scrolling out", label.Text);
			Assert.Equal("scrolling in", label.NextText);
			Assert.Equal(37, label.Position);
		}

		[Fact]
		public void OptionsApplyToEveryTabAndAreSaved()
		{
			this.Open();
			this.window.Execute("newtab");
			Broker.Pump(() => this.Tab(1).IsOnline);
			Preferences before = FxSvcCore.Instance.Preferences;
			try
			{
				// Registered before the click because the dialog is modal; it is answered from
				// inside its own loop.
				WhenShown(f => f is PreferenceDlg, f =>
				{
					PreferenceDlg dlg = (PreferenceDlg)f;
					Assert.Equal(before.RateItemCount, dlg.FxRateVisibleCount);
					dlg.FxRateVisibleCount = 3;
					dlg.ShowEconomicCalendar = false;
					((Button)dlg.AcceptButton).PerformClick();
				});
				// Opened from the second tab, yet both tabs must show three rate items and hide
				// the calendar.
				Field<ToolStripMenuItem>(this.Tab(1), "optionsMenuItem").PerformClick();

				Assert.Equal(3, FxSvcCore.Instance.Preferences.RateItemCount);
				foreach (Toolbar toolbar in new[] { this.Tab(0), this.Tab(1) })
				{
					Assert.Equal(3, FxToolbarTests.RateItems(toolbar).Count(i => i.Available));
					Assert.False(Field<GradientBorderDropDownButton>(toolbar, "calendarDropDownButton").Available);
				}
			}
			finally
			{
				FxSvcCore.Instance.Preferences = before;
			}
		}

		[Fact]
		public void MenuJobsOpenTheirPagesAndStartTheUninstaller()
		{
			Toolbar toolbar = this.Open();

			// The about dialog is modal, so the click on its web site button is queued first.
			Click("webSiteButton");
			Field<ToolStripMenuItem>(toolbar, "aboutMenuItem").PerformClick();
			Assert.Contains("Navigate2 " + Resources.CORPORATE_URL + " 0x800", this.output.ToString());

			string information = null;
			ClickMessageBox("OK", text => information = text);
			Field<ToolStripMenuItem>(toolbar, "informationMenuItem").PerformClick();
			Assert.Equal(Resources.I_UPDATED_VERSION_AVAILABLE + "\n" + Resources.I_VERSIONUP_REQUIRED, information);

			string question = null;
			ClickMessageBox("Yes", text => question = text);
			Field<ToolStripMenuItem>(toolbar, "uninstallMenuItem").PerformClick();
			Assert.Equal(Resources.I_UNINSTALL, question);
			Broker.Pump(() => ConnectedServer.Running("Uninstall.exe").Length != 0);
			foreach (Process uninstaller in ConnectedServer.Running("Uninstall.exe"))
			{
				uninstaller.Kill();
			}
		}

		[Fact]
		public void AnOutdatedVersionLeadsToTheDownloadPage()
		{
			this.Open();
			this.server.Http.Set("/FX-toolbar.xml", Broker.Config);
			try
			{
				Broker.Pump(() =>
				{
					this.server.Proxy.LoadInitialConfig(true);
					return this.server.Proxy.ActivateState == ActivateState.Outdated;
				});
				// The outdated state brings up a dialog whose OK button leads to the download URL
				// with flags 0.
				Click("okButton");
				Broker.Pump(() => this.output.ToString().Contains("Navigate2 http://download.example/get 0x0"));
				Assert.True(FxSvcCore.Instance.IsActivateStateChecked);
			}
			finally
			{
				this.server.Http.Set("/FX-toolbar.xml", Broker.Config.Replace("Outdated", "Activated"));
			}
		}

		[Fact]
		public void AHiddenToolbarIsSavedAsHiddenAndStopsPolling()
		{
			this.Open();
			// Hiding saves IsHidden and stops the heartbeat for the next 2.5 seconds; showing
			// clears the flag and the heartbeat resumes.
			this.window.Execute("hide");
			Assert.True(FxSvcCore.Instance.Preferences.IsHidden);
			DateTime lastBeat = this.server.Proxy.LastHeartBeat;
			Stopwatch watch = Stopwatch.StartNew();
			Broker.Pump(() => watch.ElapsedMilliseconds > 2500);
			Assert.Equal(lastBeat, this.server.Proxy.LastHeartBeat);

			this.window.Execute("show");
			Assert.False(FxSvcCore.Instance.Preferences.IsHidden);
			Broker.Pump(() => this.server.Proxy.LastHeartBeat > lastBeat);
		}
	}
}
