/*
 * Publishes a remoting controller on a local TCP channel and keeps it filled with data read from
 * the web. After Publish and Start, a thread-pool timer reloads the configuration when requested,
 * loads rates on every tick, and loads the calendar and news at most once per DataInterval.
 * loadLocker stops ticks from overlapping, and the rate and data success flags together decide
 * IsOnline. Controller events that may arrive on other threads either restart the timer or are
 * sent to the UI thread through the hidden owner form, which also owns the news dialog. A Windows
 * Forms timer ends the process when heartbeats stop.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using SolraDex;
using SolreVio.dialog;

namespace SolreVio
{
	/// <summary>
	/// FX サーバー。FxRemoteController を公開し、FX-toolbar.xml の設定に従ってレート、経済カレンダー、
	/// ニュースを読み込み、ニュースダイアログを表示します。
	/// </summary>
	internal sealed class FxServer : IDisposable
	{
		/// <summary>読み込みタイマーの間隔、レートもこの間隔で読み込む</summary>
		private const int RateInterval = 3000;
		/// <summary>経済カレンダーとニュースの読み込み間隔</summary>
		private static readonly TimeSpan DataInterval = TimeSpan.FromMinutes(1);
		/// <summary>ハートビートがこの時間来なければ終了する</summary>
		private static readonly TimeSpan IdleTimeout = TimeSpan.FromMinutes(1);
		/// <summary>
		/// Milliseconds between idle checks, so a stopped heartbeat is noticed up to five seconds
		/// after IdleTimeout has passed.
		/// </summary>
		private const int IdleCheckInterval = 5000;

		private readonly FxRemoteController controller;
		private TcpServerChannel channel;
		private readonly System.Threading.Timer loadTimer;
		private readonly System.Windows.Forms.Timer idleTimer;
		/// <summary>
		/// Held by loadTimer_Tick for a whole load pass; a tick that cannot take it is dropped, not
		/// queued.
		/// </summary>
		private readonly object loadLocker = new object();
		private readonly Form owner;
		private readonly FxNewsItemDlg newsDialog;

		private string rateURL;
		private string calendarURL;
		private FxNewsSource newsSource = FxNewsSource.Empty;
		/// <summary>
		/// MinValue makes the elapsed time exceed DataInterval, which forces the next pass to load
		/// the calendar and news.
		/// </summary>
		private DateTime lastDataLoad = DateTime.MinValue;
		private bool ratesLoaded;
		private bool dataLoaded;
		/// <summary>
		/// Starts true so the first tick reads the configuration before any rate or calendar URL is
		/// used.
		/// </summary>
		private bool configRequested = true;

		public FxServer(FxRemoteController controller)
		{
			this.controller = controller;

			// ダイアログの親は表示しないフォーム。作業領域の右端に置くので、左へのスライドで右端から出てくる。
			Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
			this.owner = new Form()
			{
				StartPosition = FormStartPosition.Manual,
				ShowInTaskbar = false,
				Location = new Point(workingArea.Right, workingArea.Top),
			};
			// 他のスレッドのイベントから BeginInvoke できるようにハンドルだけ作る
			IntPtr ownerHandle = this.owner.Handle;
			// The dialog is owned by the hidden form, so both run on the thread that created them.
			this.newsDialog = new FxNewsItemDlg(this.owner);
			this.newsDialog.ExpandChanged += this.newsDialog_ExpandChanged;

			// Created with no due time, so it does not fire until Start or an event handler calls
			// Change.
			this.loadTimer = new System.Threading.Timer(this.loadTimer_Tick);
			this.idleTimer = new System.Windows.Forms.Timer() { Interval = IdleCheckInterval };
			this.idleTimer.Tick += this.idleTimer_Tick;

			// Handlers are attached last because they use the timers, the dialog and the owner set
			// up above.
			controller.LoadInitialConfigEvent += this.controller_LoadInitialConfigEvent;
			controller.LoginCookiesChanged += this.controller_LoginCookiesChanged;
			controller.PreferencesChanged += this.controller_PreferencesChanged;
			controller.NewsExpandedChanged += this.controller_NewsExpandedChanged;
			controller.TerminateEvent += this.controller_TerminateEvent;
		}

		internal FxNewsItemDlg NewsDialog
		{
			get { return this.newsDialog; }
		}

		/// <summary>
		/// 127.0.0.1 の PortNumber でコントローラーを公開します。ポートが使用中なら例外になります。
		/// </summary>
		public void Publish()
		{
			IDictionary properties = new Hashtable();
			properties["name"] = "";
			properties["port"] = FxRemoteController.PortNumber;
			// Binding to the loopback address accepts connections only from this machine.
			properties["bindTo"] = "127.0.0.1";
			TcpServerChannel channel = new TcpServerChannel(properties, null);
			// Mono の TCP チャネルはセキュリティ保護に対応していないため、対応している場合だけ保護する
			ChannelServices.RegisterChannel(channel, typeof(ISecurableChannel).IsInstanceOfType(channel));
			// Stored only after registration succeeds, so Dispose unregisters only a channel that
			// was actually registered.
			this.channel = channel;
			RemotingServices.Marshal(this.controller, FxRemoteController.ObjectPath);
		}

		/// <summary>
		/// 読み込みと無通信の監視を始めます。
		/// </summary>
		public void Start()
		{
			// A due time of 0 runs the first load at once, then every RateInterval milliseconds.
			this.loadTimer.Change(0, RateInterval);
			this.idleTimer.Start();
		}

		/// <summary>
		/// Preferences.InitialConfURL の FX-toolbar.xml を読み込みます。相対 URL は設定ファイルの URL から解決します。
		/// </summary>
		public void LoadInitialConfig()
		{
			string configURL = this.controller.Preferences.InitialConfURL;
			XmlDocument document = new XmlDocument();
			document.LoadXml(ReadText(configURL));
			XmlElement root = document.DocumentElement;
			// The configuration URL is also the base for relative URLs, so it must be absolute or
			// the Uri constructor throws.
			Uri baseUri = new Uri(configURL);
			// Returns the trimmed text of a direct child element, or null when the element is
			// missing, so callers can apply defaults with ??.
			Func<string, string> value = (name) =>
			{
				XmlNode node = root.SelectSingleNode(name);
				return (node == null) ? null : node.InnerText.Trim();
			};

			this.controller.Version = value("Version") ?? "";
			string activateState = value("ActivateState");
			this.controller.ActivateState = string.IsNullOrEmpty(activateState)
				? ActivateState.None
				: (ActivateState)Enum.Parse(typeof(ActivateState), activateState);
			// When their elements are missing, these two URLs keep their previous values;
			// DownloadURL, the rate and calendar URLs, and the news URL become null.
			this.controller.CorporateSiteURL = Resolve(baseUri, value("CorporateSiteURL")) ?? this.controller.CorporateSiteURL;
			this.controller.LoginPageURL = Resolve(baseUri, value("LoginPageURL")) ?? this.controller.LoginPageURL;
			this.controller.DownloadURL = Resolve(baseUri, value("DownloadURL"));
			this.rateURL = Resolve(baseUri, value("RateURL"));
			this.calendarURL = Resolve(baseUri, value("CalendarURL"));
			this.controller.News = new RssNews(Resolve(baseUri, value("NewsURL")));

			// Without a NewsSource element the source reverts to Empty; an icon that cannot be
			// read gives a null icon and does not fail the load.
			XmlElement source = root.SelectSingleNode("NewsSource") as XmlElement;
			this.newsSource = (source == null)
				? FxNewsSource.Empty
				: new FxNewsSource(source.GetAttribute("name"),
					LoadImage(Resolve(baseUri, source.GetAttribute("icon"))),
					Resolve(baseUri, source.GetAttribute("disclaimers")));

			// Set last, so it becomes true only when every step above has succeeded.
			this.controller.InitialConfigLoaded = true;
		}

		/// <summary>
		/// レートを読み込みます。
		/// </summary>
		public void LoadRates()
		{
			// Cleared first so that an exception leaves it false; the finally block updates
			// IsOnline before the exception propagates.
			this.ratesLoaded = false;
			try
			{
				this.controller.RateDatas = new RateDataCollection(ReadText(this.rateURL));
				this.ratesLoaded = true;
			}
			finally
			{
				this.controller.IsOnline = this.ratesLoaded && this.dataLoaded;
			}
		}

		/// <summary>
		/// 経済カレンダーと、コントローラーのログインクッキーでニュースを読み込みます。
		/// </summary>
		public void LoadCalendarAndNews()
		{
			this.dataLoaded = false;
			// Stamped before the attempt, so after a failure the next try waits another
			// DataInterval instead of running on every tick.
			this.lastDataLoad = DateTime.Now;
			try
			{
				this.controller.EconomicCalendar = new EconomicCalendar(ReadText(this.calendarURL));
				RssNews news = this.controller.News;
				// The news is read with whatever login cookies the controller holds at this
				// moment.
				news.LoginCookies = this.controller.LoginCookies;
				news.Read();
				this.dataLoaded = true;
			}
			finally
			{
				// Uses the same combined rule as LoadRates: the controller stays offline until
				// both the rates and the data have loaded.
				this.controller.IsOnline = this.ratesLoaded && this.dataLoaded;
			}
		}

		private void loadTimer_Tick(object state)
		{
			// 前回の読み込みが終わっていなければ、この回は飛ばす
			if (!Monitor.TryEnter(this.loadLocker))
			{
				return;
			}
			try
			{
				if (this.configRequested)
				{
					this.configRequested = false;
					this.LoadInitialConfig();
					// Makes the calendar and news load in this same pass, using the URLs just
					// read.
					this.lastDataLoad = DateTime.MinValue;
				}
				this.LoadRates();
				// If the last data load was 70 seconds ago the calendar and news reload; at 40
				// seconds only the rates load.
				if (DataInterval <= DateTime.Now - this.lastDataLoad)
				{
					this.LoadCalendarAndNews();
				}
			}
			catch (Exception)
			{
				// 読み込めない間はオフライン。設定も読めていなければ次回読み直す
				this.configRequested |= !this.controller.InitialConfigLoaded;
				// Any failure, whether in the configuration, rates or data, marks the controller
				// offline; a configuration read is requested again only if none has ever
				// succeeded.
				this.controller.IsOnline = false;
			}
			finally
			{
				Monitor.Exit(this.loadLocker);
			}
		}

		private void controller_LoadInitialConfigEvent(object sender, EventArgs e)
		{
			// 呼び出し元のツールバーを待たせないよう、読み込みはタイマーのスレッドで行う
			this.configRequested = true;
			// Change(0, …) fires a tick at once; if a load is running, that tick is skipped, but
			// configRequested stays set for the next one.
			this.loadTimer.Change(0, RateInterval);
		}

		private void controller_LoginCookiesChanged(object sender, EventArgs e)
		{
			// Forces the calendar and news to reload with the new cookies on the next tick.
			this.lastDataLoad = DateTime.MinValue;
			this.loadTimer.Change(0, RateInterval);
		}

		private void controller_PreferencesChanged(object sender, EventArgs e)
		{
			this.controller.Preferences.Save();
		}

		private void controller_NewsExpandedChanged(object sender, EventArgs e)
		{
			// The event can arrive on a remoting thread, so BeginInvoke runs UpdateNewsDialog on
			// the owner's thread, where the dialog lives.
			this.owner.BeginInvoke(new MethodInvoker(this.UpdateNewsDialog));
		}

		private void controller_TerminateEvent(object sender, EventArgs e)
		{
			// Calling ExitThread on the UI thread ends Application.Run in Main, which then
			// disposes this server.
			this.owner.BeginInvoke(new MethodInvoker(Application.ExitThread));
		}

		/// <summary>
		/// NewsExpanded に合わせて、最新のニュースを載せたダイアログを出し入れします。
		/// </summary>
		private void UpdateNewsDialog()
		{
			// The text fields are refreshed only when a news item exists; otherwise the dialog
			// keeps its earlier contents.
			if (this.controller.NewsExpanded)
			{
				Rss.RssItem item = (this.controller.News == null) ? null : this.controller.News.LatestNewsItem;
				if (item != null)
				{
					this.newsDialog.Title = item.Title;
					this.newsDialog.PubDate = item.PubDate;
					this.newsDialog.NewsSource = this.newsSource;
					this.newsDialog.Description = item.Description;
				}
				if (!this.newsDialog.IsExpanded)
				{
					// Slide toggles the dialog's state, so it is called only when IsExpanded
					// differs from NewsExpanded.
					this.newsDialog.Slide();
				}
			}
			else if (this.newsDialog.IsExpanded)
			{
				this.newsDialog.Slide();
			}
		}

		private void newsDialog_ExpandChanged(object sender, EventArgs e)
		{
			// ダイアログ自身が閉じられた場合
			if (!this.newsDialog.IsExpanded)
			{
				// Keeps the controller flag in step when the dialog closes on its own, so a later
				// expand request opens it again.
				this.controller.NewsExpanded = false;
			}
		}

		private void idleTimer_Tick(object sender, EventArgs e)
		{
			// Runs on the UI thread every IdleCheckInterval; a gap longer than IdleTimeout since
			// the last heartbeat calls the controller's Terminate.
			if (IdleTimeout < DateTime.Now - this.controller.LastHeartBeat)
			{
				this.controller.Terminate();
			}
		}

		private static string Resolve(Uri baseUri, string url)
		{
			// A relative value is resolved against the configuration URL and an absolute one is
			// used as given; null or empty yields null.
			return string.IsNullOrEmpty(url) ? null : new Uri(baseUri, url).ToString();
		}

		private static string ReadText(string url)
		{
			using (WebResponse response = Web.GetWebRequest(url).GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
			{
				// The body is decoded as UTF-8; network and HTTP errors propagate to the load that
				// called this.
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// アイコンを読み込みます。読めない場合はアイコンなし。
		/// </summary>
		private static Image LoadImage(string url)
		{
			if (url == null)
			{
				return null;
			}
			try
			{
				using (WebResponse response = Web.GetWebRequest(url).GetResponse())
				using (Stream stream = response.GetResponseStream())
				{
					// Copying into a new Bitmap detaches the image from the stream, which is
					// closed when this block ends.
					return new Bitmap(Image.FromStream(stream));
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		public void Dispose()
		{
			// The timers go first so no new tick or idle check starts while the channel and forms
			// are torn down.
			this.loadTimer.Dispose();
			this.idleTimer.Dispose();
			if (this.channel != null)
			{
				// The controller is disconnected before its channel is unregistered.
				RemotingServices.Disconnect(this.controller);
				ChannelServices.UnregisterChannel(this.channel);
				this.channel = null;
			}
			this.newsDialog.Dispose();
			this.owner.Dispose();
		}
	}
}
