// Stand-in for Internet Explorer, doing IE's part for the toolbar and no more: a window with tabs,
// one FxToolbar per tab, driven through the COM interfaces IE uses. Its browser object answers
// Navigate2 by printing "Navigate2 <url> <flags>" and raising DocumentComplete; switching tabs
// raises WindowStateChanged. Commands on standard input: go URL, newtab, tab N, hide, show, quit.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Windows.Forms;
using BandObjectsLib;
using Microsoft.Win32;
using IServiceProvider = BandObjectsLib.IServiceProvider;

namespace IeHost
{
	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			Application.EnableVisualStyles();
			using (BrowserWindow window = new BrowserWindow())
			{
				window.NewTab();
				new Thread(() => ReadCommands(window)) { IsBackground = true }.Start();
				Application.Run(window);
			}
		}

		private static void ReadCommands(BrowserWindow window)
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string command = line.Trim();
				window.BeginInvoke(new MethodInvoker(() => window.Execute(command)));
			}
		}
	}

	/// <summary>
	/// The browser window: a rebar that holds every tab's toolbar (the current one in front, the
	/// others behind it and still shown, as IE keeps a background tab's band) over a tab strip
	/// whose pages show each tab's address.
	/// </summary>
	public sealed class BrowserWindow : Form, IOleWindow
	{
		private const uint WindowStateVisible = 0x1;
		private const uint WindowStateEnabled = 0x2;

		private readonly Panel rebar = new Panel() { Dock = DockStyle.Top, Height = 25 };
		private readonly TabControl tabControl = new TabControl() { Dock = DockStyle.Fill };
		private readonly List<BrowserTab> tabs = new List<BrowserTab>();
		private BrowserTab currentTab;

		public BrowserWindow()
		{
			// What IE's setup records, and the toolbar reads to choose new-tab navigation.
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Internet Explorer"))
			{
				key.SetValue("version", "9.11.0.0");
			}
			this.Text = "IeHost";
			// Below the news dialog, which slides in at the top right of the screen.
			this.StartPosition = FormStartPosition.Manual;
			this.Bounds = new Rectangle(0, 320, 1280, 400);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.rebar);
			this.tabControl.SelectedIndexChanged += (s, e) => this.SwitchTo(this.tabs[this.tabControl.SelectedIndex]);
		}

		public IList<BrowserTab> Tabs
		{
			get { return this.tabs; }
		}

		/// <summary>
		/// Opens a tab and loads a new toolbar into it as IE does: SetSite, GetBandInfo, then the
		/// band's window goes into the rebar and ShowDW(true).
		/// </summary>
		public BrowserTab NewTab()
		{
			BrowserTab tab = new BrowserTab(this, new DaldeVia.FxToolbar());
			this.tabs.Add(tab);

			((IObjectWithSite)tab.Band).SetSite(tab);
			DESKBANDINFO info = new DESKBANDINFO() { dwMask = DBIM.MINSIZE | DBIM.MAXSIZE | DBIM.ACTUAL | DBIM.TITLE | DBIM.MODEFLAGS };
			((IDeskBand)tab.Band).GetBandInfo(0, 0, ref info);
			IntPtr bandWindow;
			((IOleWindow)tab.Band).GetWindow(out bandWindow);
			Control bandControl = Control.FromHandle(bandWindow);
			bandControl.Bounds = new Rectangle(0, 0, info.ptActual.X, info.ptMinSize.Y);
			this.rebar.Height = info.ptMinSize.Y;
			tab.Bar.Controls.Add(bandControl);
			this.rebar.Controls.Add(tab.Bar);
			((IDockingWindow)tab.Band).ShowDW(true);

			tab.Page.Text = "tab " + this.tabs.Count;
			this.tabControl.TabPages.Add(tab.Page);
			this.tabControl.SelectedTab = tab.Page;
			this.SwitchTo(tab);
			return tab;
		}

		/// <summary>
		/// Brings the tab's toolbar to the front and tells each tab's sinks whether it is visible.
		/// </summary>
		public void SwitchTo(BrowserTab tab)
		{
			if (tab == this.currentTab)
			{
				return;
			}
			if (this.currentTab != null)
			{
				this.currentTab.Browser.RaiseWindowStateChanged(WindowStateEnabled, WindowStateVisible | WindowStateEnabled);
			}
			this.currentTab = tab;
			this.tabControl.SelectedTab = tab.Page;
			tab.Bar.BringToFront();
			tab.Browser.RaiseWindowStateChanged(WindowStateVisible | WindowStateEnabled, WindowStateVisible | WindowStateEnabled);
		}

		public void Execute(string command)
		{
			string[] words = command.Split(new[] { ' ' }, 2);
			switch (words[0])
			{
				case "go":
					object url = (words.Length < 2) ? "" : words[1];
					object none = null;
					this.currentTab.Browser.Navigate2(ref url, ref none, ref none, ref none, ref none);
					break;
				case "newtab":
					this.NewTab();
					break;
				case "tab":
					int number;
					if (words.Length == 2 && int.TryParse(words[1], out number) && 0 < number && number <= this.tabs.Count)
					{
						this.SwitchTo(this.tabs[number - 1]);
					}
					break;
				case "hide":
					((IDockingWindow)this.currentTab.Band).ShowDW(false);
					break;
				case "show":
					((IDockingWindow)this.currentTab.Band).ShowDW(true);
					break;
				case "quit":
					this.Close();
					break;
				default:
					Console.WriteLine("commands: go URL, newtab, tab N, hide, show, quit");
					break;
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Each tab closes: IE calls CloseDW and drops the site.
			foreach (BrowserTab tab in this.tabs)
			{
				((IDockingWindow)tab.Band).CloseDW(0);
				((IObjectWithSite)tab.Band).SetSite(null);
			}
			base.OnFormClosed(e);
		}

		void IOleWindow.GetWindow(out IntPtr phwnd)
		{
			phwnd = this.Handle;
		}

		void IOleWindow.ContextSensitiveHelp(bool fEnterMode)
		{
		}
	}

	/// <summary>
	/// One tab: the band's site, which answers IOleWindow with the browser window and
	/// IServiceProvider with the shell browser (itself) and the tab's web browser.
	/// </summary>
	public sealed class BrowserTab : IOleWindow, IServiceProvider
	{
		private static readonly Guid SID_SShellBrowser = new Guid("000214E2-0000-0000-C000-000000000046");
		private static readonly Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");

		private readonly BrowserWindow window;

		public BrowserTab(BrowserWindow window, BandObject band)
		{
			this.window = window;
			this.Band = band;
			this.Bar = new Panel() { Dock = DockStyle.Fill };
			this.Page = new TabPage("tab");
			Label address = new Label() { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = "about:blank" };
			this.Page.Controls.Add(address);
			this.Browser = new BrowserObject(address);
		}

		public BandObject Band { get; private set; }

		public TabPage Page { get; private set; }

		public BrowserObject Browser { get; private set; }

		/// <summary>The tab's band in the rebar; the tabs' bars lie on each other, the current one in front.</summary>
		public Panel Bar { get; private set; }

		public void GetWindow(out IntPtr phwnd)
		{
			phwnd = this.window.Handle;
		}

		public void ContextSensitiveHelp(bool fEnterMode)
		{
		}

		public void QueryService(ref Guid guidService, ref Guid riid, out object ppvObject)
		{
			if (guidService == SID_SShellBrowser)
			{
				ppvObject = this;
			}
			else if (guidService == IID_IWebBrowserApp)
			{
				ppvObject = this.Browser;
			}
			else
			{
				throw new COMException("No such service.", unchecked((int)0x80004002));
			}
		}
	}

	/// <summary>
	/// The tab's web browser: Navigate2 prints the request, shows the address and raises
	/// DocumentComplete; it holds the DWebBrowserEvents2 sinks advised on it.
	/// </summary>
	public sealed class BrowserObject : IWebBrowser2, IConnectionPointContainer, IConnectionPoint
	{
		private readonly Label address;
		private readonly Dictionary<int, DWebBrowserEvents2> sinks = new Dictionary<int, DWebBrowserEvents2>();
		private int nextCookie = 1;

		public BrowserObject(Label address)
		{
			this.address = address;
		}

		public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			Console.WriteLine("Navigate2 {0} 0x{1:X}", URL, Convert.ToInt32(Flags ?? 0));
			this.address.Text = Convert.ToString(URL);
			object url = URL;
			foreach (DWebBrowserEvents2 sink in new List<DWebBrowserEvents2>(this.sinks.Values))
			{
				sink.DocumentComplete(this, ref url);
			}
		}

		public void RaiseWindowStateChanged(uint flags, uint validFlagsMask)
		{
			foreach (DWebBrowserEvents2 sink in new List<DWebBrowserEvents2>(this.sinks.Values))
			{
				sink.WindowStateChanged(flags, validFlagsMask);
			}
		}

		public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
		{
			throw new NotImplementedException();
		}

		public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
		{
			if (riid != typeof(DWebBrowserEvents2).GUID)
			{
				throw new COMException("No such connection point.", unchecked((int)0x80040200));
			}
			ppCP = this;
		}

		public void GetConnectionInterface(out Guid pIID)
		{
			pIID = typeof(DWebBrowserEvents2).GUID;
		}

		public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
		{
			ppCPC = this;
		}

		public void Advise(object pUnkSink, out int pdwCookie)
		{
			pdwCookie = this.nextCookie++;
			this.sinks.Add(pdwCookie, (DWebBrowserEvents2)pUnkSink);
		}

		public void Unadvise(int dwCookie)
		{
			this.sinks.Remove(dwCookie);
		}

		public void EnumConnections(out IEnumConnections ppEnum)
		{
			throw new NotImplementedException();
		}
	}
}
