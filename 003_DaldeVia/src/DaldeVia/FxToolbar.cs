/*
 * Runs a browser toolbar band that shows up to six rate items, a one-line economic calendar
 * summary with a drop-down list, and a scrolling news line, all fed by the shared
 * FxSvcCore.Instance service. Load, visibility and tab-visibility events register the toolbar with
 * the service and start or stop a one-second thread-pool timer. Each tick is marshalled onto the
 * UI thread to send a heartbeat and refresh everything. Any failure marks the toolbar offline and
 * asks the service to reconnect; the ServerConnected event later refreshes it and restarts the
 * timer. Preferences are cloned from the service into the toolbar and written back on user edits,
 * and login state is read from a browser cookie and pushed to the service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BandObjectsLib;
using SolraDex;
using DaldeVia.animate;
using DaldeVia.dialog;
using DaldeVia.Properties;
using Microsoft.Win32;

namespace DaldeVia
{
    /// <summary>
    /// Toolbar band exposed to COM. It keeps a private copy of the preferences plus online and
    /// login flags, and re-renders its items whenever any of them changes. A toolbar whose tab is
    /// hidden records itself in ViewedFxToolbar so that another toolbar can continue its news
    /// ticker from the same text and scroll position.
    /// </summary>
    [Guid("AD7F5859-64B9-4A75-8421-AF982F33297A")]
    [BandObjectAttribute(Name = "GMOクリック証券 FX ツールバー",
        Style = BandObjectStyle.InternetExplorerToolBar |
                BandObjectStyle.NoExplorer,
        HelpText = "GMOクリック証券 FX ツールバーを表示します")]
    [ComVisible(true)]
    public class FxToolbar : BandObject
    {
        /// <summary>
        /// Parameterless callback used with Control.Invoke to run the timer tick on the UI thread.
        /// </summary>
        private delegate void VoidCallback();

        #region const
        /// <summary>
        /// Navigate2 flag that opens the target in a new window. OpenWebPage uses it when the
        /// browser version is below 7 or could not be read.
        /// </summary>
        private const int navOpenInNewWindow = 0x00000001;
        /// <summary>
        /// Navigate2 flag that opens the target in a new tab.
        /// </summary>
        private const int navOpenInNewTab = 0x00000800;

        /// <summary>
        /// Timer period in milliseconds. CheckAlarm also uses it: its match window is 2 * 1000 =
        /// 2000 ms wide.
        /// </summary>
        private const int EventInterval = 1000;
        /// <summary>
        /// Number of fade-in/fade-out cycles the calendar border runs per alarm.
        /// flashAnimator_AnimationFinished counts this down.
        /// </summary>
        private const int FlashCount = 3;

        /// <summary>
        /// URL passed to InternetGetCookie for both the login check and the cookie copy in
        /// UpdateLoginCookies.
        /// </summary>
        private const string LoginCookieUrl = "https://0-WILD-CARD-0.fxbroker.example/";
        /// <summary>
        /// InternalIsLoggedIn compares the cookie text against "name=value" built from this
        /// constant and LoginCookieValue.
        /// </summary>
        private const string LoginCookieName = "login_status";
        private const string LoginCookieValue = "LOGIN";
        /// <summary>
        /// Appended to every cookie in UpdateLoginCookies so that CookieContainer stores each one
        /// with this domain and the secure flag.
        /// </summary>
        private const string LoginCookieAttribute = "domain=.fxbroker.example;secure";

        /// <summary>
        /// Lock object for the double-checked creation of the shared trace listener.
        /// </summary>
        static object traceListnerLocker = new Object();
        /// <summary>
        /// Because of the Conditional attribute, calls to this method are dropped from non-DEBUG
        /// builds. In DEBUG builds it prompts to attach a debugger before creating the log.
        /// </summary>
        [Conditional("DEBUG")]
        private static void InitializeTraceListener()
        {
            System.Diagnostics.Debugger.Launch();

            // The outer null check skips the lock once the listener exists. The inner check stops
            // a second thread that waited on the lock from adding a duplicate listener.
            if (traceListner == null)
            {
                lock (traceListnerLocker)
                {
                    if (traceListner == null)
                    {
                        // 自身のパス取得
                        Assembly asm = Assembly.GetExecutingAssembly();

                        // ApplicationData パス取得
                        string appDataPath = System.IO.Path.Combine(Win32.LocalLowApplicationData, "ZENMELIO");

                        // ApplicationData フォルダがまだ無い場合は新規作成する
                        if (!System.IO.Directory.Exists(appDataPath))
                        {
                            // CreateDirectory makes any missing parent folders as well.
                            System.IO.Directory.CreateDirectory(appDataPath);
                        }

                        // ログファイルの名称・パス取得
                        string fileName = System.IO.Path.GetFileName(asm.Location);
                        // The log is named after the assembly file, for example
                        // "<assembly>.dll.log", inside the app-data folder.
                        string logFilePath = System.IO.Path.Combine(appDataPath, fileName + ".log");

                        // Debug , Trace のログ出力先設定
                        traceListner = new TextWriterTraceListener(logFilePath, "LogText");
                        // The |= keeps any options already set and adds timestamps and
                        // process/thread ids to each entry.
                        traceListner.TraceOutputOptions |= TraceOptions.DateTime |
                                                           TraceOptions.Timestamp |
                                                           TraceOptions.ProcessId |
                                                           TraceOptions.ThreadId;
                        // Flushes after every write so the log stays complete if the browser
                        // process ends abruptly.
                        Trace.AutoFlush = true;
                        Trace.IndentSize = 4;

                        // 標準出力 Debug 以下の出力は抑止
                        Trace.Listeners.Remove("Default");

                        // The same listener is added to both collections so that Trace and Debug
                        // output go to one file.
                        Trace.Listeners.Add(traceListner);
                        Debug.Listeners.Add(traceListner);
                    }
                }
            }
        }

        /// <summary>
        /// Shared by all toolbar instances in the process. It stays null until
        /// InitializeTraceListener runs.
        /// </summary>
        static System.Diagnostics.TraceListener traceListner = null;
        #endregion const

        #region フィールド
        private bool isOnline;
        private bool isLoggedIn;
        /// <summary>
        /// Flash cycles still to run. AlarmCall resets it to FlashCount, and the animation-finished
        /// handler decrements it.
        /// </summary>
        private int restFlashCount;
        private SolraDex.Preferences preferences = new SolraDex.Preferences();
        /// <summary>
        /// Set while UpdatePreferences assigns rates to the items, so
        /// fxRateItem_SelectedRateChanged does not write those assignments back to the service.
        /// </summary>
        private bool rateSuspended;
        /// <summary>
        /// Created without a due time, so it stays idle until StartIntervalTimer. Dispose sets it
        /// to null, which turns Start/Stop into no-ops.
        /// </summary>
        private System.Threading.Timer intervalTimer;
        /// <summary>
        /// Re-entrancy flag for DoTimerTick. It is true while a tick's refresh is running.
        /// </summary>
        private bool timerTickRunning;
        /// <summary>
        /// Starts empty so that loops over it do nothing before the constructor fills it with the
        /// six designer items.
        /// </summary>
        private ToolStripRateItem[] rateItems = new ToolStripRateItem[0];
        /// <summary>
        /// Set while an update-related message is on screen, so CheckActivateState does not open
        /// another dialog on top of it.
        /// </summary>
        private bool updateMessageShowing;
        /// <summary>
        /// Cached major browser version. 0 means not read yet and -1 means reading or parsing
        /// failed.
        /// </summary>
        private int ieVersion;
        #endregion フィールド

        #region コントロール
        private IContainer components;
        private ToolStrip fxToolStrip;
        private ToolStripDropDownButton menuButton;
        private ToolStripMenuItem optionsMenuItem;
        private ToolStripMenuItem aboutMenuItem;
        private ToolStripMenuItem uninstallMenuItem;
        private ToolStripScrollLabel newsMessageLabel;
        private GradientBorderDropDownButton calendarDropDownButton;
        private ToolStripRateItem fxRateItem1;
        private ToolStripRateItem fxRateItem2;
        private ToolStripRateItem fxRateItem3;
        private ToolStripRateItem fxRateItem4;
        private ToolStripRateItem fxRateItem5;
        private ToolStripRateItem fxRateItem6;
        private ToolStripButton newsIconButton;
        private ToolStripMenuItem informationMenuItem;
        private GradientBorderInnerColorAnimator flashAnimator;
        private Panel fixedSizePanel;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem goWebCalendarToolStripMenuItem;
        #endregion コントロール

        /// <summary>
        /// The order matters here. rateItems must be filled before InitializeImageList, because
        /// that method attaches the image list only to the items in that array.
        /// </summary>
        public FxToolbar()
        {
            InitializeComponent();

            // ツールバーに枠線を描画しない Renderer を設定している。
            fxToolStrip.Renderer = new NoBorderToolStripRenderer();

            // イベント取得用のタイマー
            intervalTimer = new System.Threading.Timer(intervalTimer_Tick);

            // アニメーションのスタート値へ変換
            flashAnimator.SetCurrentValuesToStartValues();

            // 初期テキストの設定
            newsMessageLabel.Text = Resources.M_NEWS_OFFLINE;
            newsMessageLabel.ToolTipText = Resources.M_NEWS_OFFLINE_TOOLTIP;

            rateItems = new ToolStripRateItem[]
            {
                fxRateItem1, fxRateItem2, fxRateItem3, fxRateItem4, fxRateItem5, fxRateItem6,
            };

            // アイコンイメージリストの生成
            InitializeImageList();
        }


        /// <summary>
        /// アイコンイメージの初期化
        /// </summary>
        private void InitializeImageList()
        {
            // アイコン種別名リストの生成
            List<string> nameList = new List<string>();
            // Image names follow the row order of the flag strip: every FxRateItem name, then
            // "none", then every CfdRateItem name. Row i in the bitmap is named nameList[i].
            nameList.AddRange(Enum.GetNames(typeof(FxRateItem)));
            nameList.Add("none");
            nameList.AddRange(Enum.GetNames(typeof(CfdRateItem)));

            // レート・アイコン・イメージの生成
            Bitmap flagSource = Resources.flag;

            ImageList imageList = new ImageList(this.components);
            // Each image is the full strip width and 13 px tall, so the strip must hold one 13-px
            // row per name.
            imageList.ImageSize = new System.Drawing.Size(flagSource.Width, 13);
            for (var i = 0; i < nameList.Count; i++)
            {
                // Row i starts at y = i * 13. With 3 names before "none", for example, "none" is
                // cut from y = 39 to 52.
                Rectangle srcRect = new Rectangle(0, i * 13, flagSource.Width, 13);
                Image image = flagSource.Clone(srcRect, flagSource.PixelFormat);

                // Images are keyed by name, so a rate item can look up its icon by the enum name
                // it shows.
                imageList.Images.Add(nameList[i], image);
            }

            // 各アイテムにクリッピングした png イメージを設定
            foreach (ToolStripRateItem item in rateItems)
            {
                // All six items share one ImageList owned by components, so disposing the toolbar
                // disposes it too.
                item.ImageList = imageList;
            }
        }

        #region プロパティ

        /// <summary>
        /// 現在の更新間隔設定情報を取得する。
        /// </summary>
        /// <value>The preferences.</value>
        public Preferences Preferences
        {
            get
            {
                // Returns a clone, so callers can change the object they get without altering the
                // toolbar's state until they assign it back.
                return (Preferences)this.preferences.Clone();
            }
            set
            {
                if (value != this.preferences)
                {
                    // UpdatePreferences stores its own clone and re-renders the calendar, rate
                    // items and news.
                    this.UpdatePreferences(value);
                }
            }
        }

        /// <summary>
        /// 現在サーバーへ接続されているかどうかを取得、設定する。
        /// </summary>
        /// <value><c>true</c> if this instance is online; otherwise, <c>false</c>.</value>
        public bool IsOnline
        {
            // Holds the last state applied by UpdateOnlineState. The setter only re-renders when
            // the value changes.
            get { return this.isOnline; }
            set
            {
                if (value != this.isOnline)
                {
                    // Keeps the current login flag and re-applies the enabled state to all items.
                    this.UpdateOnlineState(value);
                }
            }
        }

        /// <summary>
        /// 現在ログインしているかどうかを取得、設定する。
        /// </summary>
        public bool IsLoggedIn
        {
            get { return this.isLoggedIn; }
            set
            {
                if (value != this.isLoggedIn)
                {
                    // Updates news visibility, login cookies and the news text for the new login
                    // state.
                    this.UpdateLoginState(value);
                }
            }
        }

        /// <summary>
        /// 現在ログインしているかどうかを取得する。
        /// </summary>
        /// <value>If this instance is logged in.</value>
        private bool InternalIsLoggedIn
        {
            get
            {
                // When a name is given, the cookie text has the form "name=value". It therefore
                // matches only when login_status is exactly LOGIN.
                string logincookie = this.GetCookie(LoginCookieUrl, LoginCookieName);
                string loginvalue = String.Format("{0}={1}", LoginCookieName, LoginCookieValue);
                return loginvalue == logincookie;
            }
        }

        /// <summary>
        /// IE バージョンの取得
        /// </summary>
        private int IEVersion
        {
            get
            {
                // 未取得の場合は取得
                if (this.ieVersion == 0)
                {
                    // Read from HKEY_LOCAL_MACHINE, only on the first call. Later calls return the
                    // cached value or -1.
                    const string subKey = "Software\\Microsoft\\Internet Explorer";
                    RegistryKey regKey = Registry.LocalMachine.OpenSubKey(subKey);
                    string version = regKey.GetValue("version") as string;
                    regKey.Close();
                    if (version != null)
                    {
                        // "."以下を無視
                        int idx = version.IndexOf('.');
                        if (0 <= idx)
                        {
                            // Keeps only the text before the first dot, so the stored number is
                            // the major version.
                            version = version.Remove(idx);
                        }

                        // バージョン番号として登録
                        if (int.TryParse(version, out this.ieVersion))
                        {
                            // A successful parse leaves the major version in the cache field.
                            return this.ieVersion;
                        }
                    }

                    // Marks a failed read so the registry is not queried again. OpenWebPage treats
                    // -1 as "below 7" and opens a new window.
                    this.ieVersion = -1;
                }
                return this.ieVersion;
            }
        }
        #endregion プロパティ

        #region イベントハンドラ

        protected override void OnLoad(EventArgs e)
        {
            // Subscribed before the try, so that even if registration below fails, a later
            // ServerConnected still refreshes this toolbar.
            FxSvcCore.Instance.ServerConnected += this.FxSvcCore_ServerConnected;
            try
            {
                // Registers with the service. If anything in this block throws, the catch shows
                // default preferences offline and starts a reconnect.
                FxSvcCore.Instance.AddFxToolbar(this);

                this.UpdatePreferences(FxSvcCore.Instance.Preferences);
                // Applies the service's online and login flags together, so the items are enabled
                // and the news updated in a single pass.
                this.UpdateOnlineState(FxSvcCore.Instance.IsOnline, FxSvcCore.Instance.IsLoggedIn);

                this.StartIntervalTimer();
            }
            catch (Exception)
            {
                // Fallback display used when the service could not be reached during load.
                this.UpdatePreferences(SolraDex.Preferences.Default);
                this.UpdateOnlineState(false, false);
                FxSvcCore.Instance.ConnectToServerAsync();
            }

            // 可視タブ通知のキャンセル
            FxSvcCore.Instance.ViewedFxToolbar = null;

            // Base handling runs last, after the toolbar has been registered and rendered.
            base.OnLoad(e);
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // The timer is stopped before unregistering, so no further tick reaches a toolbar the
            // service no longer tracks.
            StopIntervalTimer();
            FxSvcCore.Instance.ServerConnected -= this.FxSvcCore_ServerConnected;
            try
            {
                // A failure to unregister is ignored so that handle teardown always reaches the
                // base call.
                FxSvcCore.Instance.RemoveFxToolbar(this);
            }
            catch
            {
            }

            // 可視タブ通知のキャンセル
            FxSvcCore.Instance.ViewedFxToolbar = null;

            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Runs only after the window handle exists. It pushes the hidden flag to the service, then
        /// on show refreshes login state and restarts the timer; on hide it stops the timer.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (this.IsHandleCreated)
            {
                try
                {
                    // サーバー側へ可視情報を変更
                    var pref = FxSvcCore.Instance.Preferences;
                    // The service's Preferences is read, modified and assigned back as a whole, so
                    // the service sees the change.
                    pref.IsHidden = !this.Visible;
                    FxSvcCore.Instance.Preferences = pref;
                }
                catch (Exception)
                {
                }

                if (this.Visible)
                {
                    // 可視タブ通知のキャンセル
                    FxSvcCore.Instance.ViewedFxToolbar = null;

                    try
                    {
                        // ログイン状態の確認・更新
                        if (this.IsLoggedIn)
                        {
                            // Refreshes the copied login cookies before the login flag is re-read
                            // from the browser cookie.
                            this.UpdateLoginCookies();
                        }
                        // The browser cookie decides the login state and is pushed to the service,
                        // which is then expected to update its toolbars.
                        FxSvcCore.Instance.IsLoggedIn = InternalIsLoggedIn;

                        this.StartIntervalTimer();
                    }
                    catch (Exception)
                    {
                        // Going offline disables every item. The reconnect later raises
                        // ServerConnected, which restarts the timer.
                        this.IsOnline = false;
                        FxSvcCore.Instance.ConnectToServerAsync();
                    }
                }
                else
                {
                    StopIntervalTimer();
                }
            }

            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// When the tab becomes visible the toolbar refreshes immediately instead of waiting for
        /// the first tick. When it is hidden, the toolbar stops its timer and records itself as the
        /// toolbar whose news ticker others should copy.
        /// </summary>
        protected override void OnTabVisibleChanged(EventArgs e)
        {
            if (this.IsHandleCreated)
            {
                if (this.TabVisible)
                {
                    try
                    {
                        // A full refresh first, so a tab that was inactive shows current rates
                        // before the timer restarts.
                        UpdateAll();
                        CheckActivateState();

                        StartIntervalTimer();
                    }
                    catch (Exception)
                    {
                        this.IsOnline = false;
                        FxSvcCore.Instance.ConnectToServerAsync();
                    }

                    // 可視タブ通知のキャンセル
                    FxSvcCore.Instance.ViewedFxToolbar = null;
                }
                else
                {
                    // Only the visible tab's toolbar keeps ticking, so each hidden tab stops its
                    // own timer.
                    StopIntervalTimer();

                    // 可視タブのツールバーへ通知
                    FxSvcCore.Instance.ViewedFxToolbar = this;
                }
            }

            base.OnTabVisibleChanged(e);
        }

        /// <summary>
        /// Each completed page load re-reads the login cookie, so a login or logout in the page is
        /// reflected in the service's login flag.
        /// </summary>
        protected override void OnDocumentComplete(DocumentCompleteEventArgs e)
        {
            // ログイン状態
            FxSvcCore.Instance.IsLoggedIn = this.InternalIsLoggedIn;

            base.OnDocumentComplete(e);
        }

        #endregion イベントハンドラ

        #region 更新状態の処理

        /// <summary>
        /// preferences 情報に従い表示を更新する。
        /// </summary>
        private void UpdatePreferences(Preferences preferences)
        {
            // Stores a clone, so later changes by the caller to the passed object don't affect the
            // toolbar.
            this.preferences = (Preferences)preferences.Clone();

            // 経済カレンダーの増減
            this.calendarDropDownButton.Visible = preferences.ShowEconomicCalendar;

            // Suppresses write-back while the items are reconfigured below. It is cleared only
            // after the loop.
            this.rateSuspended = true;

            // FX レート表示に従い項目を調整
            string[] rateArray = preferences.RateItems;
            for (int i = 0; i < this.rateItems.Length; i++)
            {
                var item = this.rateItems[i];
                // Only the first RateItemCount items are shown. With a count of 4, items 0-3 are
                // visible and items 4-5 are hidden.
                item.Visible = (i < preferences.RateItemCount);
                item.DisplayStyle = (preferences.ShowRateIcon ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.Text);

                // When fewer rate names are stored than there are items, null is passed to
                // RateItem.Parse for the rest.
                string rateName = (i < rateArray.Length ? rateArray[i] : null);
                item.SelectedRate = ToolStripRateItem.RateItem.Parse(rateName);
            }

            this.rateSuspended = false;

            // ニュースの更新
            try
            {
                // News visibility depends on ShowFxNews, so it is recomputed here. Errors are
                // ignored so that a preference change never fails because of news.
                this.UpdateLoginState(this.IsLoggedIn);
            }
            catch
            {
            }
        }

        /// <summary>
        /// サーバーへの接続状態により更新処理の状態を変化させる。
        /// </summary>
        private void UpdateOnlineState(bool online)
        {
            // Keeps the current login flag while changing only the online state.
            this.UpdateOnlineState(online, this.IsLoggedIn);
        }

        /// <summary>
        /// サーバーへの接続状態、ログイン状態により更新処理の状態を変化させる。
        /// </summary>
        private void UpdateOnlineState(bool online, bool loggedin)
        {
            // Set first, because UpdateEconomicCalendar, UpdateRate and UpdateLoginState below all
            // read IsOnline.
            this.isOnline = online;

            // 経済カレンダー
            this.calendarDropDownButton.Text = "";
            // Offline disables the calendar button. UpdateEconomicCalendar then shows the no-entry
            // text and the default icon.
            this.calendarDropDownButton.Enabled = online;

            // FXレート表示
            this.UpdateEconomicCalendar(); // 経済カレンダーが content を持っているので先に反映する。
            foreach (var item in this.rateItems)
            {
                // Each rate item is enabled only while online. UpdateRate then fills or clears its
                // value.
                item.Enabled = online;
            }
            this.UpdateRate();

            // ニュース表示
            this.newsMessageLabel.Enabled = online;
            this.newsIconButton.Enabled = online;
            // The login state is applied last because it depends on the online flag set above.
            this.UpdateLoginState(loggedin);
        }

        /// <summary>
        /// ログインしているかどうかの状態により更新処理の状態を変化させる。
        /// </summary>
        /// <param name="loggedin">if set to <c>true</c> [loggedin].</param>
        private void UpdateLoginState(bool loggedin)
        {
            // The field is set before anything else because UpdateLoginCookies and UpdateNews read
            // IsLoggedIn.
            this.isLoggedIn = loggedin;

            // ニュース表示
            bool newsEnabled = (this.IsOnline && this.Preferences.ShowFxNews);
            this.newsIconButton.Visible = (loggedin ? newsEnabled : false);
            this.newsMessageLabel.Visible = newsEnabled;

            // Copies the browser's login cookies to the service when online and logged in.
            // Otherwise it does nothing.
            this.UpdateLoginCookies();

            this.UpdateNews();
        }

        /// <summary>
        /// ログイン Cookie の更新
        /// </summary>
        private void UpdateLoginCookies()
        {
            // Only refreshes when both online and logged in. Otherwise the service keeps whatever
            // cookies it had.
            if (this.IsOnline && this.IsLoggedIn)
            {
                // Passing a null name asks for every cookie for the URL as one "a=1; b=2" string.
                var cookieText = this.GetCookie(LoginCookieUrl, null);
                // An empty cookie string leaves the previously stored container in place.
                if ("" != cookieText)
                {
                    // For "a=1; b=2" this becomes "a=1;ATTR, b=2;ATTR", where ATTR is
                    // LoginCookieAttribute. Each cookie then carries the domain and secure
                    // attributes, and cookies are separated by commas as SetCookies expects.
                    cookieText = cookieText.Replace(";", ";" + LoginCookieAttribute + ",") + ";" + LoginCookieAttribute;
                    CookieContainer loginCookie = new CookieContainer();
                    loginCookie.SetCookies(new System.Uri(LoginCookieUrl), cookieText);
                    // A new container replaces the old one, so cookies that were removed from the
                    // browser do not linger.
                    FxSvcCore.Instance.LoginCookies = loginCookie;
                }
            }
        }

        #endregion 更新状態の処理

        #region ユーティリティ

        /// <summary>
        /// ブラウザの現在タブで URI を開く。
        /// </summary>
        /// <param name="uri">The URI.</param>
        private void OpenWebPage(string uri)
        {
            this.OpenWebPage(uri, false);
        }


        /// <summary>
        /// ブラウザへ URI を開く。
        /// </summary>
        /// <param name="uri">The URI.</param>
        private void OpenWebPage(string uri, bool newTab)
        {
            object obj = uri;
            object flags = null;
            if (newTab)
            {
                // A null flags value navigates in the current tab. In a new-tab request, a version
                // below 7, including the -1 failure value, opens a new window instead.
                flags = (this.IEVersion < 7 ? navOpenInNewWindow : navOpenInNewTab);
            }
            object nullObj = null;
            // The same null reference is used for the target frame, post data and headers
            // arguments.
            this.Explorer.Navigate2(ref obj, ref flags, ref nullObj, ref nullObj, ref nullObj);
        }

        /// <summary>
        /// アラーム表示を開始する。
        /// </summary>
        private void AlarmCall()
        {
            // アニメーションの開始
            restFlashCount = FlashCount;
            // A repeated alarm while the animation is running only resets the remaining cycle
            // count, which extends the flashing.
            if (!flashAnimator.IsRunning)
            {
                flashAnimator.Start();
            }

            // アラーム音の再生
            FxSvcCore.Instance.RingAlarm();

        }

        /// <summary>
        /// サーバーから取得したデータを使用し FX レートを表示を更新する。
        /// </summary>
        private void UpdateRate()
        {
            foreach (var item in this.rateItems)
            {
                // Online items refresh from the service. Offline items are cleared so no stale
                // rate stays visible.
                if (this.IsOnline)
                {
                    item.UpdateRate();
                }
                else
                {
                    item.ClearRate();
                }
            }
        }

        /// <summary>
        /// サーバーから取得したデータを使用し経済カレンダーの表示を更新する。
        /// </summary>
        private void UpdateEconomicCalendar()
        {
            // These defaults are what the button shows offline or when there is no nearest event.
            string message = Resources.NoTodaysEntry;
            string longMessage = "";
            string postText = "";
            Image image = Resources.elements_calendar;

            if (this.IsOnline)
            {
                EconomicCalendar economicCalendar = FxSvcCore.Instance.EconomicCalendar;
                // The nearest event supplies both the short text on the button and the long text
                // for the tooltip.
                EconomicData nearestContent = economicCalendar.GetNearestContent();
                if (nearestContent != null)
                {
                    message = nearestContent.ToShortString();
                    longMessage = nearestContent.ToLongString();
                }

                // When several events share the nearest time, a marker is appended after the
                // button text and to the tooltip.
                if (economicCalendar.HasNearestContentMultiple)
                {
                    postText = " " + Resources.M_CALENDAR_MULTIPLE;
                    longMessage = longMessage + postText;
                }

                // ラベルから国オブジェクトを参照
                var country = CountryData.FindLabel(message);
                if (country != null)
                {
                    image = country.Icon;
                }
            }

            // Doubling & stops ToolStrip from treating it as a mnemonic prefix and hiding it.
            this.calendarDropDownButton.Text = message.Replace("&", "&&");
            this.calendarDropDownButton.PostText = postText;
            this.calendarDropDownButton.ToolTipText = longMessage;
            this.calendarDropDownButton.Image = image;
        }

        /// <summary>
        /// ドロップダウンリストを経済カレンダー情報で更新する。
        /// </summary>
        private void UpdateEcoCalDropDownList()
        {
            ToolStripItemCollection dropDownItems = this.calendarDropDownButton.DropDownItems;

            // 固定メニューの「経済カレンダーの一覧表示」と１つのセパレーターを残して削除
            for (int i = dropDownItems.Count - 2; 0 <= --i; )
            {
                // Counts down from Count-3 to 0, so the last two designer items (the separator and
                // the list-view link) survive. With 5 items, indices 2, 1 and 0 are removed and
                // the old items 3 and 4 remain.
                dropDownItems.RemoveAt(i);
            }

            // サーバーから「本日±１日」のイベントを取得し、メニューリスト化
            DateTime preDate = DateTime.Today;
            // New items are inserted at this index, which keeps them in calendar order ahead of
            // the fixed two.
            int index = 0;
            EconomicData[] arounds = FxSvcCore.Instance.EconomicCalendar.GetAroundContents();//取得する経済カレンダーの項目
            foreach (EconomicData contents in arounds)
            {
                // preDate starts at today. Events on today add no leading separator, but each
                // change of date inserts one before the next event.
                if (preDate != contents.Date)
                {
                    dropDownItems.Insert(index++, new ToolStripSeparator());
                }

                ToolStripItem item = new ToolStripMenuItem(contents.ToLongString().Replace("&", "&&"));
                // The tag holds the message without its country label. calendarItem_Click uses it
                // as the search phrase.
                item.Tag = CountryData.RemoveLabel(contents.Message);

                // ラベルから国オブジェクトを参照
                var country = CountryData.FindLabel(contents.Message);
                if (country != null)
                {
                    item.ImageScaling = ToolStripItemImageScaling.None;
                    item.Image = country.Icon;
                }

                item.Click += this.calendarItem_Click;
                dropDownItems.Insert(index++, item);

                preDate = contents.Date;
            }

            // イベントが存在しない場合
            if (dropDownItems[0] is ToolStripSeparator)
            {
                // Item 0 is a separator either when no events were added, leaving the fixed
                // separator first, or when the first event is not dated today. In both cases the
                // no-entry text is put on top.
                dropDownItems.Insert(0, new ToolStripMenuItem(Resources.NoTodaysEntry));
            }
        }

        /// <summary>
        /// ニュースを更新する。
        /// </summary>
        private void UpdateNews()
        {
            // Outside the online-and-logged-in state, the label shows the offline text in both its
            // slots.
            if (this.IsOnline && this.IsLoggedIn)
            {
                this.newsMessageLabel.ToolTipText = Resources.M_NEWS_ONLINE_TOOLTIP;

                FxToolbar viewToolbar = FxSvcCore.Instance.ViewedFxToolbar;
                // Another toolbar recorded as ViewedFxToolbar hands over its ticker state, so the
                // news continues from the same text and position instead of restarting.
                if (viewToolbar != null && this != viewToolbar)
                {
                    newsMessageLabel.Text = viewToolbar.newsMessageLabel.Text;
                    newsMessageLabel.NextText = viewToolbar.newsMessageLabel.NextText;
                    newsMessageLabel.Position = viewToolbar.newsMessageLabel.Position;
                    // The scroll is started only if the other toolbar's label was still scrolling.
                    if (viewToolbar.newsMessageLabel.IsRunning)
                    {
                        this.newsMessageLabel.Start();
                    }
                }
                else
                {
                    var latesttitle = FxSvcCore.Instance.News.LatestNewsTitle;
                    // An empty or missing title is replaced by the not-found message, so the
                    // ticker never scrolls an empty string.
                    if (string.IsNullOrEmpty(latesttitle))
                    {
                        latesttitle = Resources.M_NEWS_NOTFOUND;
                    }
                    // The title is queued only when it is neither showing nor already queued, so
                    // repeated ticks don't restart the scroll.
                    if (latesttitle != newsMessageLabel.NextText && latesttitle != newsMessageLabel.Text)
                    {
                        newsMessageLabel.NextText = latesttitle;
                        newsMessageLabel.Start();
                    }
                }
            }
            else
            {
                this.newsMessageLabel.ToolTipText = Resources.M_NEWS_OFFLINE_TOOLTIP;

                // Both the current and the next text are set, so a scroll in progress also ends on
                // the offline message.
                this.newsMessageLabel.Text = Resources.M_NEWS_OFFLINE;
                this.newsMessageLabel.NextText = Resources.M_NEWS_OFFLINE;
            }
        }

        /// <summary>
        /// ローカルの指標発表データを取得し、設定した発表時刻の N 分前ちょうど（またはその 1 秒後）なら、true を返す。
        /// </summary>
        /// <param name="alarms"></param>
        /// <returns></returns>
        private bool CheckAlarm(int[] alarms)
        {
            // 現在時刻
            DateTime now = DateTime.Now;
            // Drops milliseconds, so spans are measured from a whole second and the match window
            // below lines up with second boundaries.
            now = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);

            EconomicData[] arounds = FxSvcCore.Instance.EconomicCalendar.GetAroundContents();//取得する経済カレンダーの項目
            foreach (EconomicData contents in arounds)
            {
                foreach (int alarm in alarms)
                {
                    // 発表時刻のN分前をチェックする
                    TimeSpan span = contents.DateTime - now;
                    // A drifting tick can skip the exact second, so the second after it matches
                    // too. For an event at 10:30:00 and an alarm of 5, this fires when now is
                    // 10:25:00 or 10:25:01; the server lets only one of the two ring.
                    TimeSpan late = TimeSpan.FromMinutes(alarm) - span;
                    if (TimeSpan.Zero <= late && late.TotalMilliseconds < 2 * EventInterval)
                    {
                        // The first event and alarm offset pair inside the window is enough. Other
                        // alarms are not checked.
                        return true;
                    }
                }
            }
            // No events, no alarm offsets, or no pair inside the window all give false.
            return false;
        }

        /// <summary>
        /// 更新処理を実行する。
        /// </summary>
        private void UpdateAll()
        {
            // Assigning through the property re-renders only when the service's online state
            // differs from this toolbar's.
            this.IsOnline = FxSvcCore.Instance.IsOnline;
            if (this.IsOnline)
            {
                // Re-applies the service's preferences on every tick, so changes made from another
                // toolbar appear here.
                this.Preferences = FxSvcCore.Instance.Preferences;

                this.UpdateRate();
                this.UpdateEconomicCalendar();
                this.UpdateNews();

                // アラームの表示
                if (this.Visible && this.TabVisible &&
                    this.Preferences.AlarmEnabled && CheckAlarm(Preferences.Alarms))
                {
                    // Alarms fire only in a toolbar that is visible in the active tab, so one ring
                    // is not repeated by every tab.
                    AlarmCall();
                }
            }
        }

        /// <summary>
        /// アクティベート状態を確認し、必要ならメッセージを表示する。
        /// </summary>
        private void CheckActivateState()
        {
            // アップデート使用性能チェック
            if (ActivateState.Outdated == FxSvcCore.Instance.ActivateState &&
                !FxSvcCore.Instance.IsActivateStateChecked)
            {
                // The flag is on the shared service, so the outdated notice is shown once across
                // all toolbars.
                FxSvcCore.Instance.IsActivateStateChecked = true;
                if (!this.updateMessageShowing)
                {
                    this.updateMessageShowing = true;
                    // The modal dialog pumps messages, so timer ticks can arrive while it is open.
                    // DoTimerTick's re-entrancy flag covers this case.
                    using (InfoDaialog dialog = new InfoDaialog())
                    {
                        DialogResult ox = dialog.ShowDialog(this);
                        if (ox == DialogResult.OK)
                        {
                            // Choosing OK opens the download page in the current tab.
                            this.OpenWebPage(FxSvcCore.Instance.DownloadURL);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 指定した URL のクッキー文字列を取得する。
        /// </summary>
        /// <param name="url">http:// 形式の URL 文字列</param>
        /// <param name="name">FX 証券 Cookie 取得用文字列は null を指定</param>
        /// <returns>クッキー文字列</returns>
        private string GetCookie(string url, string name)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }
            // Starts with a 1024-character buffer, and datasize is given in the same units.
            var data = new StringBuilder(1024);
            int datasize = data.Capacity;
            // On failure, datasize holds the size the API needs. A negative size ends with an
            // empty string.
            if (!Win32.InternetGetCookie(url, name, data, ref datasize))
            {
                if (datasize < 0)
                    return string.Empty;
                // Create a stringbuilder with the correct capacity
                // and call the API again.
                data.Capacity = datasize;
                // The second call's result is not checked, so a failure here returns whatever is
                // in the buffer.
                Win32.InternetGetCookie(url, name, data, ref datasize);
            }
            return data.ToString();
        }

        /// <summary>
        /// サーバーからの情報の取得用タイマーを停止する
        /// </summary>
        private void StopIntervalTimer()
        {
            if (this.intervalTimer != null)
            {
                // An infinite due time and period stop further callbacks without disposing the
                // timer.
                this.intervalTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        /// <summary>
        /// サーバーの情報を取得するタイマーを一定間隔で再スタートする。
        /// </summary>
        private void StartIntervalTimer()
        {
            if (this.intervalTimer != null)
            {
                // The first tick comes after one interval, then repeats every interval. Calling
                // this on a running timer restarts its schedule.
                this.intervalTimer.Change(EventInterval, EventInterval);
            }
        }

        /// <summary>
        /// 不正操作解消のためにwrapしている。
        /// </summary>
        private void DoTimerTick()
        {
            //終了中の時はタイマーを停止して抜ける。
            if (FxSvcCore.Instance.Terminating)
            {
                // During shutdown, a tick only stops the timer and touches nothing else.
                StopIntervalTimer();
                return;
            }

            // 再入、及び並行実行の防止
            var tickRecall = this.timerTickRunning;
            // The earlier value is kept in tickRecall. A nested tick, for example during a modal
            // dialog, only sends the heartbeat and skips the refresh.
            this.timerTickRunning = true;

            try
            {
                try
                {
                    // The heartbeat is sent on every tick, including nested ones. If it throws,
                    // the toolbar goes offline.
                    FxSvcCore.Instance.HeartBeat();
                    if (!tickRecall)
                    {
                        this.UpdateAll();

                        this.CheckActivateState();
                    }
                }
                catch (Exception)
                {
                    // Any refresh failure disables the items, stops the timer and starts a
                    // reconnect. ServerConnected restarts the timer.
                    this.IsOnline = false;

                    StopIntervalTimer();
                    FxSvcCore.Instance.ConnectToServerAsync();
                }
            }
            finally
            {
                // Restores the earlier value, so a nested tick ending does not clear the flag of
                // the outer tick that is still running.
                this.timerTickRunning = tickRecall;
            }
        }

        #endregion ユーティリティ

        #region イベント ハンドラ 関連

        private void loginButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Errors from navigation are ignored, so a click never raises an error to the
                // browser.
                OpenWebPage(FxSvcCore.Instance.LoginPageURL);
            }
            catch
            {
            }
        }

        private void optionsMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog starts from the service's preferences, not this toolbar's copy.
                var preferences = FxSvcCore.Instance.Preferences;

                using (PreferenceDlg dlg = new PreferenceDlg())
                {
                    // Places the dialog at the toolbar's top-left corner on screen.
                    dlg.Location = this.PointToScreen(Point.Empty);
                    dlg.ShowEconomicCalendar = preferences.ShowEconomicCalendar;
                    dlg.ShowFxNews = preferences.ShowFxNews;
                    dlg.ShowRateIcon = preferences.ShowRateIcon;
                    dlg.FxRateVisibleCount = preferences.RateItemCount;

                    dlg.Alarms = preferences.Alarms;
                    dlg.AlarmEnabled = preferences.AlarmEnabled;

                    DialogResult ox = dlg.ShowDialog(this.DialogOwner);
                    if (ox == DialogResult.OK)
                    {
                        // Re-read after the dialog closes, so changes made to the service while it
                        // was open (such as rate selections) are not overwritten by the old copy.
                        preferences = FxSvcCore.Instance.Preferences;
                        preferences.ShowEconomicCalendar = dlg.ShowEconomicCalendar;
                        preferences.ShowFxNews = dlg.ShowFxNews;
                        preferences.ShowRateIcon = dlg.ShowRateIcon;
                        preferences.RateItemCount = dlg.FxRateVisibleCount;

                        preferences.Alarms = dlg.Alarms;
                        preferences.AlarmEnabled = dlg.AlarmEnabled;

                        // Applied locally first so this toolbar updates at once, then stored in
                        // the service for the other toolbars.
                        this.Preferences = preferences;
                        FxSvcCore.Instance.Preferences = preferences;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void aboutMenuItem_Click(object sender, EventArgs e)
        {
            using (var form = new DaldeVia.dialog.About())
            {
                // Yes from the About dialog opens the corporate page in a new tab or window.
                DialogResult ox = form.ShowDialog(this.DialogOwner);
                if (ox == DialogResult.Yes)
                {
                    this.OpenWebPage(Resources.CORPORATE_URL, true);
                }
            }
        }


        private void uninstallMenuItem_Click(object sender, EventArgs e)
        {
            string msgCaption = Resources.LB_UNINSTALL;
            string msgText = string.Format(Resources.I_UNINSTALL, Resources.APP_NAME);
            bool isAdmin = FxSvcCore.Instance.IsAdmin;
            // The elevation shield is shown on the button only when the process is not running as
            // administrator.
            MessageBoxElevationButton button = (isAdmin ? MessageBoxElevationButton.None : MessageBoxElevationButton.ShowUAC);

            DialogResult ox = MessageBoxEx.Show(this.DialogOwner, msgText,
                msgCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2, button);
            if (ox == DialogResult.Yes)
            {
                try
                {
                    // A failure to start the uninstaller is ignored.
                    Process.Start(FxSvcCore.UninstallerFilePath);
                }
                catch
                {
                }
            }
        }

        private void informationMenuItem_Click(object sender, EventArgs e)
        {
            string informationText = Resources.I_NO_UPDATED_VERSION;
            try
            {
                string assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                // Reports an update when the service's version is neither the literal checked here
                // nor the running assembly's version, or when the activation state is Outdated.
                // Errors keep the no-update text.
                if (((FxSvcCore.Instance.Version != "9.9.9.0")
                    && (FxSvcCore.Instance.Version != assemblyVersion)) ||
                    (FxSvcCore.Instance.ActivateState == ActivateState.Outdated))
                {
                    informationText = Resources.I_UPDATED_VERSION_AVAILABLE + "\n" + Resources.I_VERSIONUP_REQUIRED;
                }
            }
            catch
            {
            }

            // Set while the message box is open, so a tick's CheckActivateState does not stack its
            // own dialog on top of it.
            updateMessageShowing = true;
            MessageBoxEx.Show(base.DialogOwner, informationText, 
               Resources.APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Information);
            updateMessageShowing = false;
        }

        private void calendarItem_Click(object sender, EventArgs e)
        {
            var mi = sender as ToolStripItem;
            if (mi != null && mi.Tag is string)
            {
                // The tag is wrapped in double quotes for an exact-phrase search, then escaped as
                // query data, so '&', '#' and '+' stay part of the phrase.
                var quote = Uri.EscapeDataString("\"" + ((string)mi.Tag) + "\"");
                // The escaped phrase is appended directly to the search URL resource.
                var searchURL = Resources.CALENDAR_SEARCH_URL + quote;
                OpenWebPage(searchURL, true);
            }
        }

        private void goWebCalendarToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DateTime current = System.DateTime.Now;
            // Builds CALENDAR_URL + month as yyyyMM + ".html#D" + day as yyyyMMdd, so the monthly
            // page opens at today's anchor.
            string URL = string.Format("{0}{1}.html#D{2}", Resources.CALENDAR_URL, current.ToString("yyyyMM"), current.ToString("yyyyMMdd"));
            OpenWebPage(URL, true);
        }

        private void calendarDropDownButton_DropDownOpening(object sender, EventArgs e)
        {
            try
            {
                // The list is rebuilt every time the drop-down opens, so it reflects the latest
                // calendar data. Errors leave the old list.
                this.UpdateEcoCalDropDownList();
            }
            catch
            {
            }
        }

        /// <summary>
        ///  新しいニュースがあれば「ダイアログを表示」なければ「ダイアログが表示されていれば閉じる」
        /// </summary>
        private void rssNewsControl_Click(object sender, EventArgs e)
        {
            try
            {
                // Logged in with news items available, a click toggles the news dialog. With no
                // items it makes sure the dialog is closed.
                if (this.IsLoggedIn) //　クリックされた場合ニュースは表示必ず表示（ログイン済）
                {
                    if (FxSvcCore.Instance.News.Items.Count != 0) //　ログインに成功した状態で「NEWS」（ニュースサーバー成功後）
                    {
                        FxSvcCore.Instance.ToggleNewsDialog(); // 「ダイアログ表示切替」
                    }
                    else
                    {
                        FxSvcCore.Instance.CloseNewsDialog();
                    }
                }
                else
                {
                    // Logged out, a click opens the login page in the current tab.
                    OpenWebPage(FxSvcCore.Instance.LoginPageURL);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// FX レートアイテムの選択状態が変化したときは Preferences を変更し、サーバーに情報を送信する。
        /// </summary>
        private void fxRateItem_SelectedRateChanged(object sender, EventArgs e)
        {
            // Ignores changes made by UpdatePreferences itself. Only user selections are written
            // to the service.
            if (!this.rateSuspended)
            {
                try
                {
                    Preferences preferences = this.Preferences;
                    string[] rateArray = new string[this.rateItems.Length];
                    for (int i = 0; i < this.rateItems.Length; i++)
                    {
                        // All six item selections are saved, including items hidden by
                        // RateItemCount.
                        rateArray[i] = this.rateItems[i].SelectedRate.ToString();
                    }
                    preferences.RateItems = rateArray;

                    // Only the service copy is updated here. This toolbar takes the change on its
                    // next UpdateAll.
                    FxSvcCore.Instance.Preferences = preferences;
                }
                catch
                {
                }
            }
        }

        private void intervalTimer_Tick(object obj)
        {
            try
            {
                // Runs on a thread-pool thread. Invoke runs the tick on the UI thread and blocks
                // until it finishes. Exceptions, including those from a destroyed handle, are
                // ignored.
                this.Invoke(new VoidCallback(this.DoTimerTick));
            }
            catch (Exception)
            {
            }
        }

        private void flashAnimator_AnimationFinished(object sender, EventArgs e)
        {
            // Swapping the colours makes the next run go in the opposite direction. With Start
            // transparent and End orange, one flash is a fade-in and then a fade-out.
            flashAnimator.SwitchStartEndValues();
            if (flashAnimator.StartColor.A == 0)
            {
                // StartColor is transparent again only after a fade-out completes. Each completed
                // fade-out uses up one cycle, so FlashCount 3 gives three flashes ending
                // transparent.
                if (0 >= --restFlashCount)
                {
                    restFlashCount = 0;
                    return;
                }
            }
            // Starts the next half-cycle. The return above is the only stop, which leaves
            // StartColor transparent for the next AlarmCall.
            flashAnimator.Start();

        }

        private void FxSvcCore_ServerConnected(object sender, EventArgs e)
        {
            // Runs the refresh on the UI thread and blocks the raising thread until it is done. A
            // refresh failure only marks the toolbar offline.
            this.Invoke(new ThreadStart(
                delegate
                {
                    try
                    {
                        this.UpdateAll();

                        this.CheckActivateState();

                        this.UpdateLoginCookies();

                        this.StartIntervalTimer();
                    }
                    catch (Exception)
                    {
                        this.IsOnline = false;
                    }
                }
            ));
        }
        #endregion イベント ハンドラ

        private void toolbarButtons_Click(object sender, EventArgs e)
        {
            // ツールバーにフォーカスを移して ESC で閉じるように
            this.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            // Disposed whether or not disposing is true, and set to null so that later Start/Stop
            // calls do nothing.
            if (this.intervalTimer != null)
            {
                this.intervalTimer.Dispose();
                this.intervalTimer = null;
            }

            // components owns the shared image list and the flash animator, so they are disposed
            // with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// Designer layout. flashAnimator is attached to calendarDropDownButton, so alarms flash
        /// that button's border. The band's height is fixed at 25 px, with a minimum width of 263
        /// px.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.fxToolStrip = new ToolStrip();
            this.menuButton = new ToolStripDropDownButton();
            this.optionsMenuItem = new ToolStripMenuItem();
            this.aboutMenuItem = new ToolStripMenuItem();
            this.uninstallMenuItem = new ToolStripMenuItem();
            this.informationMenuItem = new ToolStripMenuItem();
            this.calendarDropDownButton = new GradientBorderDropDownButton();
            this.toolStripMenuItem1 = new ToolStripSeparator();
            this.goWebCalendarToolStripMenuItem = new ToolStripMenuItem();
            this.fxRateItem1 = new ToolStripRateItem();
            this.fxRateItem2 = new ToolStripRateItem();
            this.fxRateItem3 = new ToolStripRateItem();
            this.fxRateItem4 = new ToolStripRateItem();
            this.fxRateItem5 = new ToolStripRateItem();
            this.fxRateItem6 = new ToolStripRateItem();
            this.newsIconButton = new ToolStripButton();
            this.newsMessageLabel = new ToolStripScrollLabel();
            this.flashAnimator = new GradientBorderInnerColorAnimator(this.components);
            this.fixedSizePanel = new Panel();
            this.fxToolStrip.SuspendLayout();
            ((ISupportInitialize)(this.flashAnimator)).BeginInit();
            this.fixedSizePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // fxToolStrip
            // 
            this.fxToolStrip.CanOverflow = false;
            this.fxToolStrip.Dock = DockStyle.Fill;
            this.fxToolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.fxToolStrip.ImageScalingSize = new Size(24, 24);
            this.fxToolStrip.Items.AddRange(new ToolStripItem[] {
                this.menuButton,
                this.calendarDropDownButton,
                this.fxRateItem1,
                this.fxRateItem2,
                this.fxRateItem3,
                this.fxRateItem4,
                this.fxRateItem5,
                this.fxRateItem6,
                this.newsIconButton,
                this.newsMessageLabel});
            this.fxToolStrip.Location = new Point(0, 0);
            this.fxToolStrip.Name = "fxToolStrip";
            this.fxToolStrip.Size = new Size(1920, 25);
            this.fxToolStrip.TabIndex = 0;
            // 
            // menuButton
            // 
            this.menuButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.menuButton.DropDownItems.AddRange(new ToolStripItem[] {
                this.optionsMenuItem,
                this.aboutMenuItem,
                this.uninstallMenuItem,
                this.informationMenuItem});
            this.menuButton.Image = Resources.elements_config;
            this.menuButton.ImageScaling = ToolStripItemImageScaling.None;
            this.menuButton.Name = "menuButton";
            this.menuButton.Size = new Size(26, 22);
            this.menuButton.ToolTipText = "GMOクリック証券 FX ツールバー";
            this.menuButton.Click += new EventHandler(this.toolbarButtons_Click);
            // 
            // optionsMenuItem
            // 
            this.optionsMenuItem.Name = "optionsMenuItem";
            this.optionsMenuItem.Size = new Size(191, 22);
            this.optionsMenuItem.Text = "設定(&O)";
            this.optionsMenuItem.Click += new EventHandler(this.optionsMenuItem_Click);
            // 
            // aboutMenuItem
            // 
            this.aboutMenuItem.Name = "aboutMenuItem";
            this.aboutMenuItem.Size = new Size(191, 22);
            this.aboutMenuItem.Text = "バージョン情報(&A)";
            this.aboutMenuItem.Click += new EventHandler(this.aboutMenuItem_Click);
            // 
            // uninstallMenuItem
            // 
            this.uninstallMenuItem.Name = "uninstallMenuItem";
            this.uninstallMenuItem.Size = new Size(191, 22);
            this.uninstallMenuItem.Text = "アンインストール(&U)";
            this.uninstallMenuItem.Click += new EventHandler(this.uninstallMenuItem_Click);
            // 
            // informationMenuItem
            // 
            this.informationMenuItem.Name = "informationMenuItem";
            this.informationMenuItem.Size = new Size(191, 22);
            this.informationMenuItem.Text = "更新情報(&I)";
            this.informationMenuItem.Click += new EventHandler(this.informationMenuItem_Click);
            // 
            // calendarDropDownButton
            // 
            this.calendarDropDownButton.AutoSize = false;
            this.calendarDropDownButton.BorderWidth = 12;
            this.calendarDropDownButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.calendarDropDownButton.DropDownItems.AddRange(new ToolStripItem[] {
                this.toolStripMenuItem1,
                this.goWebCalendarToolStripMenuItem});
            this.calendarDropDownButton.ForeColor = Color.FromArgb(0, 102, 204);
            this.calendarDropDownButton.Image = Resources.elements_calendar;
            this.calendarDropDownButton.InnerColor = Color.FromArgb(255, 119, 51);
            this.calendarDropDownButton.Name = "calendarDropDownButton";
            this.calendarDropDownButton.Size = new Size(147, 22);
            this.calendarDropDownButton.TextAlign = ContentAlignment.MiddleLeft;
            this.calendarDropDownButton.ToolTipText = "経済カレンダー";
            this.calendarDropDownButton.DropDownOpening += new EventHandler(this.calendarDropDownButton_DropDownOpening);
            this.calendarDropDownButton.Click += new EventHandler(this.toolbarButtons_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new Size(217, 6);
            // 
            // goWebCalendarToolStripMenuItem
            // 
            this.goWebCalendarToolStripMenuItem.Image = Resources.favicon;
            this.goWebCalendarToolStripMenuItem.ImageScaling = ToolStripItemImageScaling.None;
            this.goWebCalendarToolStripMenuItem.Name = "goWebCalendarToolStripMenuItem";
            this.goWebCalendarToolStripMenuItem.Size = new Size(220, 22);
            this.goWebCalendarToolStripMenuItem.Text = "経済カレンダーの一覧表示";
            this.goWebCalendarToolStripMenuItem.Click += new EventHandler(this.goWebCalendarToolStripMenuItem_Click);
            // 
            // fxRateItem1
            // 
            this.fxRateItem1.CausesValidation = false;
            this.fxRateItem1.Name = "fxRateItem1";
            this.fxRateItem1.Size = new Size(97, 24);
            this.fxRateItem1.SelectedRateChanged += new EventHandler(this.fxRateItem_SelectedRateChanged);
            this.fxRateItem1.Click += new EventHandler(this.toolbarButtons_Click);
            // 
            // fxRateItem2
            // 
            this.fxRateItem2.CausesValidation = false;
            this.fxRateItem2.Name = "fxRateItem2";
            this.fxRateItem2.Size = new Size(97, 24);
            this.fxRateItem2.SelectedRateChanged += new EventHandler(this.fxRateItem_SelectedRateChanged);
            this.fxRateItem2.Click += new EventHandler(this.toolbarButtons_Click);
            // 
            // fxRateItem3
            // 
            this.fxRateItem3.CausesValidation = false;
            this.fxRateItem3.Name = "fxRateItem3";
            this.fxRateItem3.Size = new Size(97, 24);
            this.fxRateItem3.SelectedRateChanged += new EventHandler(this.fxRateItem_SelectedRateChanged);
            this.fxRateItem3.Click += new EventHandler(this.toolbarButtons_Click);
            // 
            // fxRateItem4
            // 
            this.fxRateItem4.CausesValidation = false;
            this.fxRateItem4.Name = "fxRateItem4";
            this.fxRateItem4.Size = new Size(97, 24);
            this.fxRateItem4.SelectedRateChanged += new EventHandler(this.fxRateItem_SelectedRateChanged);
            this.fxRateItem4.Click += new EventHandler(this.toolbarButtons_Click);
            // 
            // fxRateItem5
            // 
            this.fxRateItem5.CausesValidation = false;
            this.fxRateItem5.Name = "fxRateItem5";
            this.fxRateItem5.Size = new Size(97, 24);
            this.fxRateItem5.SelectedRateChanged += new EventHandler(this.fxRateItem_SelectedRateChanged);
            this.fxRateItem5.Click += new EventHandler(this.toolbarButtons_Click);
            // 
            // fxRateItem6
            // 
            this.fxRateItem6.CausesValidation = false;
            this.fxRateItem6.Name = "fxRateItem6";
            this.fxRateItem6.Size = new Size(97, 24);
            this.fxRateItem6.SelectedRateChanged += new EventHandler(this.fxRateItem_SelectedRateChanged);
            this.fxRateItem6.Click += new EventHandler(this.toolbarButtons_Click);
            // 
            // newsIconButton
            // 
            this.newsIconButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.newsIconButton.Image = Resources.elements_news;
            this.newsIconButton.ImageScaling = ToolStripItemImageScaling.None;
            this.newsIconButton.Name = "newsIconButton";
            this.newsIconButton.Size = new Size(23, 22);
            this.newsIconButton.Text = "newsIconButton";
            this.newsIconButton.ToolTipText = "FX ニュース";
            this.newsIconButton.Click += new EventHandler(this.rssNewsControl_Click);
            // 
            // newsMessageLabel
            // 
            this.newsMessageLabel.Font = new Font("MS UI Gothic", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.newsMessageLabel.ForeColor = Color.FromArgb(0, 102, 204);
            this.newsMessageLabel.Margin = new Padding(0);
            this.newsMessageLabel.Name = "newsMessageLabel";
            this.newsMessageLabel.Size = new Size(600, 25);
            this.newsMessageLabel.Text = "newsMessageLabel";
            this.newsMessageLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.newsMessageLabel.ToolTipText = "GMOクリック証券FXへログイン";
            this.newsMessageLabel.Click += new EventHandler(this.rssNewsControl_Click);
            // 
            // flashAnimator
            // 
            this.flashAnimator.EndColor = Color.FromArgb(255, 119, 51);
            this.flashAnimator.GradientBorder = this.calendarDropDownButton;
            this.flashAnimator.StartColor = Color.Transparent;
            this.flashAnimator.AnimationFinished += new EventHandler(this.flashAnimator_AnimationFinished);
            // 
            // fixedSizePanel
            // 
            this.fixedSizePanel.Controls.Add(this.fxToolStrip);
            this.fixedSizePanel.Location = new Point(0, 0);
            this.fixedSizePanel.Margin = new Padding(0);
            this.fixedSizePanel.Name = "fixedSizePanel";
            this.fixedSizePanel.Size = new Size(1920, 25);
            this.fixedSizePanel.TabIndex = 1;
            // 
            // FxToolbar
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.fixedSizePanel);
            this.MaxSize = new Size(-1, 25);
            this.MinSize = new Size(263, 25);
            this.Name = "FxToolbar";
            this.Size = new Size(1920, 25);
            this.fxToolStrip.ResumeLayout(false);
            this.fxToolStrip.PerformLayout();
            ((ISupportInitialize)(this.flashAnimator)).EndInit();
            this.fixedSizePanel.ResumeLayout(false);
            this.fixedSizePanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion コンポーネント デザイナで生成されたコード

        #region ツールバーレンダリング

        /// <summary>
        /// Professional renderer whose background and border overrides draw nothing, so the toolbar
        /// shows the band's transparent background without an outline.
        /// </summary>
        internal class NoBorderToolStripRenderer : ToolStripProfessionalRenderer
        {
            public NoBorderToolStripRenderer()
            {
                // Uses system colours instead of the professional palette for the parts it still
                // paints, such as drop-downs.
                this.ColorTable.UseSystemColors = true;
            }

            protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
            {
                // 親のレンダーの呼び出しをしていないので、黒線は描画されない
            }

            protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
            {
                // 親のレンダーの呼び出しをしていないので、緑色枠の線は描画されない
            }
        }
        #endregion ツールバーレンダリング
    }
}
