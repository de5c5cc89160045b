using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using System.Net;

namespace SolraDex
{
	/********** News ***********/

	#region RssNews.cs

	/// <summary>
	/// RssNews の概要の説明です
	/// </summary>
	[Serializable]
	public class RssNews
	{
		public RssNews(string url)
		{
			if (url == null)
			{
				throw new ArgumentNullException("url");
			}

			this.url = url;
		}

		/// <summary>
		/// NewsのURL
		/// </summary>
		public string URL
		{
			get
			{
				return this.url;
			}
		}

		/// <summary>
		/// Rssの記事
		/// </summary>
		public Rss.RssItemCollection Items
		{
			get
			{
				// If nothing has been read yet, or the feed has no channels, this returns an empty
				// collection instead of null.
				if (this.feed != null &&
					0 < this.feed.Channels.Count)
				{
					return this.feed.Channels[0].Items;
				}

				// ない場合
				return new Rss.RssItemCollection();
			}
		}

		/// <summary>
		/// 最新の記事
		/// </summary>
		public Rss.RssItem LatestNewsItem
		{
			get
			{
				Rss.RssItem item = null;
				DateTime lastPub = DateTime.MinValue;
				// Items with equal PubDate keep the first one found. If every item has MinValue,
				// or there are no items, the result is null.
				foreach (Rss.RssItem i in this.Items)
				{
					if (lastPub < i.PubDate)
					{
						lastPub = i.PubDate;
						item = i;
					}
				}

				return item;
			}
		}

		/// <summary>
		/// 最新のニュース記事のタイトル
		/// </summary>
		public string LatestNewsTitle
		{
			get
			{
				Rss.RssItem item = this.LatestNewsItem;
				// With no item, this returns an empty title instead of null.
				return (item == null) ? "" : item.Title;
			}
		}

		/// <summary>
		/// ログイン用のクッキー
		/// </summary>
		public CookieContainer LoginCookies
		{
			get
			{
				return this.loginCookies;
			}

			set
			{
				this.loginCookies = value;
			}
		}

		/// <summary>
		/// Newsを読み込む
		/// </summary>
		public void Read()
		{
			// 排他制御
			this.rwl.AcquireWriterLock(2000);

			// If the 2 second wait for the lock runs out, AcquireWriterLock throws before this
			// try, so ReleaseWriterLock is not reached without the lock being held.
			try
			{
				// HttpWebRequest.CookieContainer.Add(Cookie cookie)を利用して送りたい任意のCookieを挿入したHttpリクエストを作る。
				// さらにオートリダイレクト設定をオンにして作っておきます。
				HttpWebRequest req = (HttpWebRequest)Web.GetWebRequest(url);
				// The feed request carries the login cookies so that feeds requiring a login can
				// be read.
				req.CookieContainer = this.LoginCookies;
				this.feed = Rss.RssFeed.Read(req);
			}
			finally
			{
				this.rwl.ReleaseWriterLock();		// 排他制御終了
			}
		}

		/// <summary>
		/// Newsを空にする。
		/// </summary>
		public void Clear()
		{
			// This is not locked, so callers that need it to be exclusive with Read have to
			// synchronise from outside.
			this.feed = null;	// 外からロックかける方が効率いい
		}

		/// <summary>
		/// Newsの元となるURL
		/// </summary>
		private string url;

		/// <summary>
		/// Rssを読んだもの
		/// </summary>
		private Rss.RssFeed feed;

		/// <summary>
		/// Readの排他制限に使う
		/// </summary>
		/// <remarks>
		/// デシリアライズから除外するために、属性を付加しています。
		/// </remarks>
		[NonSerialized]
		private System.Threading.ReaderWriterLock rwl = new System.Threading.ReaderWriterLock();

		/// <summary>
		/// デシリアライズではフィールドの初期化子が走らないため、ロックを作り直す
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			this.rwl = new System.Threading.ReaderWriterLock();
		}

		/// <summary>
		/// Login Cookies
		/// </summary>
		private CookieContainer loginCookies = new CookieContainer();
	}

	#endregion

	/********** RemoteController ***********/

	#region FxRemoteController.cs

	#region Win32

	/// <summary>
	/// Win32 function library
	/// </summary>
    internal static class Win32
	{
		/// <summary>
		/// Translate given process id to session id
		/// </summary>
		/// <param name="procId">A process id</param>
		/// <param name="sessionId">A session id</param>
		/// <returns>If succeeded, returns true value. If failed, returns 
		/// returns false value</returns>
		[DllImport("kernel32.dll")]
		public static extern bool ProcessIdToSessionId(int procId, out int sessionId);
    }
	#endregion

	/// <summary>
	/// Sets activated or deactivated by user
	/// </summary>
	public enum ActivateState
	{
		None,
		Activated,
		Deactivated,
		Outdated
	};

	/// <summary>
	/// Mediates between the controller and several windows.
	/// </summary>
	[Serializable]
	public class FxRemoteController : MarshalByRefObject
	{

		/// <summary>
		/// 通信ポート
		/// </summary>
		public const int BasePortNumber = 49152;
		public const string ObjectPath = "FxRemoteController";

		/// <summary>
		/// Preferencesの読み込み
		/// </summary>
		private Preferences preferences = new Preferences();
		/// <summary>
		/// PreferencesのLock用
		/// </summary>
		private Object preferencesLocker = new Object();

		/// <summary>
		/// 終了処理のLock用
		/// </summary>
		private Object terminatingLocker = new Object();

		/// <summary>
		/// ニュースタブが拡大表示されているフラグ
		/// </summary>
		private bool newsExpanded = false;

		/// <summary>
		/// 終了がかかったのか
		/// </summary>
		private bool terminating = false;

		/// <summary>
		/// 経済指標
		/// </summary>
		private EconomicCalendar economicCalendar;

		/// <summary>
		/// 通貨ペア一覧
		/// </summary>
		private RateDataCollection rateDatas;

		/// <summary>
		/// ニュース
		/// </summary>
		private RssNews news;

		/// <summary>
		/// 企業サイトのURL
		/// </summary>
		private string corporateSiteURL = "https://www.broker.example/";

		/// <summary>
		/// ログインページのURL
		/// </summary>
		private string loginPageURL = "https://sso.broker.example/loginweb/sso-redirect?s=02&p=01";

		/// <summary>
		/// バージョン
		/// </summary>
		private string version = "";

		/// <summary>
		/// ダウンロードページURL
		/// </summary>
		private string downloadURL;

		/// <summary>
		/// 最後に受け取ったアラームリング要求
		/// </summary>
		private DateTime lastRingAlarm;

		/// <summary>
		/// 最後のハートビート
		/// </summary>
		private DateTime lastHeartBeat;

		/// <summary>
		/// 最後の有効なログイン状態時のハートビート
		/// </summary>
		private DateTime lastLoginBeat;

		/// <summary>
		/// 最後に情報を読み込んだ時刻
		/// </summary>
		private DateTime lastInitialConfigLoad;

		/// <summary>
		/// 情報読み込みのロックオブジェクト
		/// </summary>
		private Object loadInitialConfigLocker = new Object();

		/// <summary>
		/// 企業ページに接続できているか
		/// </summary>
		private bool isOnline;

		/// <summary>
		/// 初期情報が読み込まれたか
		/// </summary>
		private bool initialConfigLoaded;

		/// <summary>
		/// 最近のログインクッキー
		/// </summary>
		private CookieContainer loginCookies = new CookieContainer();

		/// <summary>
		/// Sets activated or deactivated by user
		/// </summary>
		private ActivateState activateState = ActivateState.None;

		/// <summary>
		/// Whether user is checked opened or closed lends tab
		/// </summary>
		private bool isActivateStateChecked = false;

		public FxRemoteController()
		{
			// The heartbeat starts at construction time so an idle check does not fire right away.
			// The other stamps use MinValue to mean "never".
			this.lastHeartBeat = DateTime.Now;
			this.lastLoginBeat = DateTime.MinValue;
			this.lastRingAlarm = DateTime.MinValue;
			this.lastInitialConfigLoad = DateTime.MinValue;
		}

		#region Accessors

		public static int PortNumber
		{
			get
			{
				// UserNameとProcess Idで作っていたが、Session Id版に変更
				int sessionId = 0;
				int processId;

				// Any failure here is swallowed so the port can still be computed, with session 0.
				try
				{
					processId = Process.GetCurrentProcess().Id;
					Win32.ProcessIdToSessionId(processId, out sessionId);
				}
				catch { }

				// Mixing the session id with the user name gives each logged-on user their own
				// endpoint. If the session lookup fails, sessionId stays 0 and only the user name
				// decides the port.
				int hash = sessionId;
				foreach (char c in Environment.UserName)
				{
					hash += c;
				}

				// Worked example: sessionId 1 and user "ab" (97 + 98) give hash 196, so the port
				// is 49152 + 196 = 49348. Because hash % 0x4000 stays in 0..16383, ports stay
				// within 49152..65535, as long as the hash does not go negative.
				return BasePortNumber + hash % 0x4000;
			}
		}

		public static string RemoteUri
		{
			get
			{
				return string.Format("tcp://localhost:{0}/{1}", PortNumber, ObjectPath);
			}
		}

		public Preferences Preferences
		{
			get
			{
				// The getter returns a clone, so callers have to assign it back through the setter
				// to make a change take effect.
				return (Preferences)this.preferences.Clone();
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}

				if (value != this.preferences)
				{
					this.SetPreferences(value);
				}
			}
		}

		/// <summary>
		/// 終了フラグ
		/// </summary>
		public bool Terminating
		{
			get
			{
				return this.terminating;
			}
		}

		/// <summary>
		/// ニュース欄が拡大しているか
		/// </summary>
		public bool NewsExpanded
		{
			get
			{
				return this.newsExpanded;
			}
			set
			{
				if (value != this.newsExpanded)
				{
					this.newsExpanded = value;
					if (this.NewsExpandedChanged != null)
					{
						this.NewsExpandedChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// 経済指標の読み込み
		/// </summary>
		public EconomicCalendar EconomicCalendar
		{
			get
			{
				return this.economicCalendar;
			}
			set
			{
				this.economicCalendar = value;
			}
		}

		/// <summary>
		/// 通貨ペアの読み込み
		/// </summary>
		public RateDataCollection RateDatas
		{
			get
			{
				return this.rateDatas;
			}
			set
			{
				this.rateDatas = value;
			}
		}

		/// <summary>
		/// ニュースの読み込み
		/// </summary>
		public RssNews News
		{
			get
			{
				return this.news;
			}
			set
			{
				this.news = value;
			}
		}

		/// <summary>
		/// 企業サイトのURLの読み込み
		/// </summary>
		public string CorporateSiteURL
		{
			get
			{
				return this.corporateSiteURL;
			}
			set
			{
				this.corporateSiteURL = value;
			}
		}

		/// <summary>
		/// ログインページのURLの読み込み
		/// </summary>
		public string LoginPageURL
		{
			get
			{
				return this.loginPageURL;
			}
			set
			{
				this.loginPageURL = value;
			}
		}

		/// <summary>
		/// バージョンの読み込み
		/// </summary>
		public string Version
		{
			get
			{
				return this.version;
			}
			set
			{
				this.version = value;
			}
		}

		/// <summary>
		/// ダウンロードページURLの読み込み
		/// </summary>
		public string DownloadURL
		{
			get
			{
				return this.downloadURL;
			}
			set
			{
				this.downloadURL = value;
			}
		}

		/// <summary>
		/// 最後にハートビートがきた時刻
		/// </summary>
		public DateTime LastHeartBeat
		{
			get
			{
				return this.lastHeartBeat;
			}
		}

		/// <summary>
		/// 最後に有効なログイン状態でハートビートがきた時刻
		/// </summary>
		public DateTime LastLoginBeat
		{
			get
			{
				return this.lastLoginBeat;
			}
		}

		/// <summary>
		/// 初期情報が読み込まれたか
		/// </summary>
		public bool InitialConfigLoaded
		{
			get
			{
				return this.initialConfigLoaded;
			}
			set
			{
				this.initialConfigLoaded = value;
			}
		}

		/// <summary>
		/// 企業サイトに接続状態か
		/// </summary>
		public bool IsOnline
		{
			get
			{
				return this.isOnline;
			}
			set
			{
				if (value != this.isOnline)
				{
					this.isOnline = value;
					if (this.OnlineStateChanged != null)
					{
						this.OnlineStateChanged(this, EventArgs.Empty);
					}
				}
			}
		}
		public ActivateState ActivateState
		{
			get
			{
				return this.activateState;
			}
			set
			{
				this.activateState = value;
			}
		}
		/// <summary>
		/// Retrive the internal state about whether user was clicked opended or closed lens tab.
		/// </summary>
		public bool IsActivateStateChecked
		{
			get
			{
				return this.isActivateStateChecked;
			}
			set
			{
				this.isActivateStateChecked = value;
			}
		}
		/// <summary>
		/// 最近のログインクッキー
		/// </summary>
		public CookieContainer LoginCookies
		{
			get
			{
				return this.loginCookies;
			}
			set
			{
				this.loginCookies = value;
				if (this.LoginCookiesChanged != null)
				{
					this.LoginCookiesChanged(this, EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// クライアント側で時刻を戻されたか
		/// </summary>
		public bool TimeRollbacked
		{
			get
			{
				// Adding the tolerance to now means only a rollback of more than 5 seconds counts.
				// A stamp later than that shifted now means the clock was moved back after the
				// stamp was taken. MinValue stamps never trigger it.
				DateTime now = DateTime.Now.AddSeconds(TimeRollbackTolerance);
				return now < lastHeartBeat
					|| now < lastLoginBeat
					|| now < lastRingAlarm
					|| now < lastInitialConfigLoad;
			}
		}

		#endregion
		#region Events

		/// <summary>
		/// ニュースの拡大状態が変更された際に発生
		/// </summary>
		public event EventHandler NewsExpandedChanged;

		/// <summary>
		/// 設定が変更された際に発生
		/// </summary>
		public event EventHandler PreferencesChanged;

		/// <summary>
		/// 接続状態が変更された際に発生
		/// </summary>
		public event EventHandler OnlineStateChanged;


		/// <summary>
		/// 情報が変更された際に発生
		/// </summary>
		public event EventHandler LoadInitialConfigEvent;

		/// <summary>
		/// 終了インジケータ
		/// </summary>
		public event EventHandler TerminateEvent;

		/// <summary>
		/// ログインクッキーが変更された際に発生
		/// </summary>
		public event EventHandler LoginCookiesChanged;

		#endregion
		#region Methods

		/// <summary>
		/// 0にしておくと無限に生存
		/// </summary>
		/// <returns></returns>
		public override object InitializeLifetimeService()
		{
			// Returning null gives an infinite remoting lease, so the shared object is not
			// collected while windows stay idle.
			return null;
		}


		/// <summary>
		/// 情報再読み込み要求
		/// </summary>
		/// <remarks>
		/// RCMessengerから情報再読み込みを要求するのに使用します。人の手によるリロードを実現するので、連打対策として、
		/// 10秒たっているかを確認してあります。
		/// <br/>
		/// 単に直近でloadInitialConfigが呼ばれていないことを確認したい場合は、
		/// FxReceiverCompがログイン状態を見ているので、信用している。
		/// </remarks>
		public void LoadInitialConfig(bool reload)
		{
			lock (this.loadInitialConfigLocker)
			{
				// When online, only an explicit reload triggers the event. When offline, any call
				// tries to reload, which gives the client a way to recover its connection.
				if (reload || !(this.isOnline))
				{

					DateTime now = DateTime.Now;
					// Reloads within 10 seconds of the last one are dropped, which stops repeated
					// clicks from reloading again and again. A rolled-back clock gives a negative
					// difference, so reloads are also dropped until the clock passes the old
					// stamp.
					if (now - this.lastInitialConfigLoad < (new TimeSpan(0, 0, 10)))
					{

						return;
					}

					// The stamp is updated before the event is raised, so a handler that calls
					// back in gets throttled. The lock serialises callers, and the event runs
					// while it is held.
					this.lastInitialConfigLoad = now;
					// MessengerのLoadInitialConfigが呼ばれた
					if (LoadInitialConfigEvent != null)
					{
						LoadInitialConfigEvent(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// ハートビートを受け取る
		/// </summary>
		/// <param name="loggedin"></param>
		public void HeartBeat(bool loggedin)
		{
			this.lastHeartBeat = DateTime.Now;
			if (loggedin)
			{
				// lastLoginBeat moves only on logged-in beats, so the gap between the two stamps
				// shows how long the session has been logged out.
				this.lastLoginBeat = DateTime.Now;
			}
		}


		/// <summary>
		/// 終了を知らせる
		/// </summary>
		public void Terminate()
		{
			// Double-checked flag: the first test avoids the lock after shutdown, and the second
			// one inside the lock makes sure TerminateEvent fires at most once.
			if (!this.terminating)
			{
				lock (this.terminatingLocker)
				{
					if (!this.terminating)
					{
						this.terminating = true;
						if (this.TerminateEvent != null)
						{
							this.TerminateEvent(this, EventArgs.Empty);
						}
					}
				}
			}
		}

		/// <summary>
		/// アラームの間隔であればtrue。
		/// </summary>
		/// <param name="update">trueだとアラームの間隔計算を更新する。アラーム時はtrue。</param>
		/// <returns></returns>
		public bool CanRingAlarm(bool update)
		{
			DateTime now = DateTime.Now;
			// With MinValue as the start, the first alarm always passes. update=false lets a
			// caller ask without using up the 15 second slot.
			if (this.lastRingAlarm.AddSeconds(MinimumAlarmInterval) <= now)
			{
				if (update)
				{
					this.lastRingAlarm = now;
				}
				return true;
			}
			return false;
		}


		/// <summary>
		/// 設定の変更
		/// </summary>
		/// <param name="newPrefs">新しい設定</param>
		private void SetPreferences(Preferences newPrefs)
		{
			bool changed = false;

			// 設定の変更
			lock (this.preferencesLocker)
			{
				// This is a reference comparison unless Preferences overloads !=. A clone is
				// stored so the caller cannot change the shared copy afterwards.
				if (newPrefs != this.preferences)
				{
					this.preferences = (Preferences)newPrefs.Clone();
					changed = true;
				}
			}

			// イベントを発行する
			if (changed && this.PreferencesChanged != null)
			{
				this.PreferencesChanged(this, EventArgs.Empty);
			}
		}

		#endregion

		#region Constants

		private const int MinimumAlarmInterval = 15;
		private const int TimeRollbackTolerance = 5;

		#endregion
	}
	#endregion
}
