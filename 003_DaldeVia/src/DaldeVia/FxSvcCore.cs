/*
 * Keeps one process-wide client connection to a separate server executable over .NET Remoting TCP,
 * and exposes its remote controller's settings, data and state to the toolbars registered here.
 * ConnectToServerAsync starts a background thread. That thread starts the server process when none
 * is running, builds a proxy and retries with a growing delay until the first remote calls
 * succeed, then raises ServerConnected. Most properties go through ThrowIfNoConnection, so they
 * can only be used once a controller is set. Removing the last toolbar closes the news dialog and
 * tears the connection down again.
 */
using SolraDex;
using System;
using System.Diagnostics;
using System.IO;
using System.Media;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

namespace DaldeVia
{
  internal sealed class FxSvcCore : IDisposable
  {
    /// <summary>
    /// Built eagerly when the type is first used, and the constructor is private, so Instance is
    /// the only object of this class.
    /// </summary>
    private static readonly FxSvcCore instance = new FxSvcCore();
    private const string FxServerFileName = "SolreVio.exe";
    private const string UninstallerFileName = "Uninstall.exe";
    private const int MinTryConnectInterval = 5000;
    private const int MaxTryConnectInterval = 60000;
    private const int TryConnectIntervalPower = 2;
    private const long DefaultConnectionTimeout = 1000;
    /// <summary>
    /// Serializes connection attempts so channel registration and controller assignment happen as
    /// one step.
    /// </summary>
    private object remoteServiceLocker = new object();
    private TcpClientChannel clientChannel;
    private FxRemoteController controller;
    /// <summary>
    /// Also serves as the lock object for every read and change of the toolbar set.
    /// </summary>
    private System.Collections.Generic.List<FxToolbar> toolbars = new System.Collections.Generic.List<FxToolbar>();
    private FxToolbar viewedFxToolbar;
    private bool isLoggedIn;
    private Thread connectingThread;
    private bool terminating;

    public event EventHandler ServerConnected;

    public static string FxServerProcessName
    {
      get => Path.GetFileNameWithoutExtension(FxServerFileName);
    }

    public static string FxServerFilePath
    {
      get
      {
        string directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        return Path.Combine(directoryName, FxServerFileName);
      }
    }

    public static string UninstallerFilePath
    {
      get
      {
        string directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        return Path.Combine(directoryName, UninstallerFileName);
      }
    }

    public static FxSvcCore Instance => FxSvcCore.instance;

    private FxSvcCore() => Application.EnableVisualStyles();

    /// <summary>
    /// The finalizer only closes the connection, the same work as Dispose.
    /// </summary>
    ~FxSvcCore() => this.Dispose();

    public FxToolbar[] FxToolbars
    {
      get
      {
        // Returns a copy, so callers can iterate while other threads add or remove toolbars.
        lock (this.toolbars)
          return this.toolbars.ToArray();
      }
    }

    public FxToolbar ViewedFxToolbar
    {
      get => this.viewedFxToolbar;
      set => this.viewedFxToolbar = value;
    }

    public Preferences Preferences
    {
      get
      {
        // Throws InvalidOperationException until a connection attempt has fully succeeded, or
        // after CloseConnection.
        this.ThrowIfNoConnection();
        return this.controller.Preferences;
      }
      set
      {
        this.ThrowIfNoConnection();
        this.controller.Preferences = value;
        // The new preferences are sent to the server first, then copied onto each registered
        // toolbar.
        lock (this.toolbars)
        {
          foreach (FxToolbar toolbar in this.toolbars)
            toolbar.Preferences = value;
        }
      }
    }

    public RateDataCollection RateDatas
    {
      get
      {
        this.ThrowIfNoConnection();
        return this.controller.RateDatas;
      }
    }

    public EconomicCalendar EconomicCalendar
    {
      get
      {
        this.ThrowIfNoConnection();
        return this.controller.EconomicCalendar;
      }
    }

    public RssNews News
    {
      get
      {
        this.ThrowIfNoConnection();
        return this.controller.News;
      }
    }

    public bool IsOnline
    {
      get
      {
        // A missing controller and a failing remote call both read as offline.
        if (this.controller != null)
        {
          try
          {
            return this.controller.IsOnline;
          }
          catch
          {
          }
        }
        return false;
      }
    }

    public bool IsLoggedIn
    {
      get => this.isLoggedIn;
      set
      {
        this.isLoggedIn = value;
        // Setting true sends a heartbeat first, so with no connection the exception from HeartBeat
        // stops the toolbars from being updated.
        if (value)
          this.HeartBeat();
        lock (this.toolbars)
        {
          foreach (FxToolbar toolbar in this.toolbars)
          {
            try
            {
              // A toolbar that throws is skipped, so the remaining toolbars still get the new
              // state.
              toolbar.IsLoggedIn = value;
            }
            catch (Exception)
            {
            }
          }
        }
      }
    }

    public ActivateState ActivateState
    {
      get
      {
        this.ThrowIfNoConnection();
        return this.controller.ActivateState;
      }
    }

    public bool IsActivateStateChecked
    {
      get
      {
        this.ThrowIfNoConnection();
        return this.controller.IsActivateStateChecked;
      }
      set
      {
        this.ThrowIfNoConnection();
        this.controller.IsActivateStateChecked = value;
      }
    }

    public CookieContainer LoginCookies
    {
      get
      {
        this.ThrowIfNoConnection();
        return this.controller.LoginCookies;
      }
      set
      {
        this.ThrowIfNoConnection();
        this.controller.LoginCookies = value;
      }
    }

    public string CorporateSiteURL
    {
      get
      {
        this.ThrowIfNoConnection();
        return this.controller.CorporateSiteURL;
      }
    }

    public string LoginPageURL
    {
      get
      {
        this.ThrowIfNoConnection();
        return this.controller.LoginPageURL;
      }
    }

    public string Version
    {
      get
      {
        this.ThrowIfNoConnection();
        return this.controller.Version;
      }
    }

    public string DownloadURL
    {
      get
      {
        this.ThrowIfNoConnection();
        return this.controller.DownloadURL;
      }
    }

    public bool Terminating
    {
      get
      {
        // Latches: once true, the remote flag is no longer queried. A failed query keeps the last
        // value.
        if (!this.terminating && this.controller != null)
        {
          try
          {
            this.terminating = this.controller.Terminating;
          }
          catch
          {
          }
        }
        return this.terminating;
      }
    }

    public bool IsAdmin
    {
      get
      {
        // Checks the current Windows account's group membership, not whether the process is
        // running elevated.
        using (WindowsIdentity current = WindowsIdentity.GetCurrent())
          return new WindowsPrincipal(current).IsInRole("BUILTIN\\Administrators");
      }
    }

    public void HeartBeat()
    {
      this.ThrowIfNoConnection();
      this.controller.HeartBeat(this.IsLoggedIn);
    }

    public void ConnectToServerAsync()
    {
      // Does nothing while terminating or while an earlier connecting thread is still alive, so at
      // most one retry loop runs.
      if (this.Terminating)
        return;
      if (this.connectingThread != null && this.connectingThread.IsAlive)
        return;
      this.connectingThread = new Thread(new ThreadStart(this.ConnectingThread));
      this.connectingThread.Start();
    }

    public void CloseConnection()
    {
      // Stops a retry loop that is still running before the channel and controller are dropped.
      if (this.connectingThread != null && this.connectingThread.IsAlive)
        this.connectingThread.Abort();
      this.connectingThread = null;
      this.UnregisterClientChannel();
      this.controller = null;
    }

    public void RingAlarm()
    {
      try
      {
        // With no controller this call throws, and the empty catch makes the whole method silently
        // do nothing.
        if (!this.controller.CanRingAlarm(true))
          return;
        using (SoundPlayer soundPlayer = new SoundPlayer())
        {
          soundPlayer.Stream = Properties.Resources.notify1st;
          soundPlayer.Play();
        }
      }
      catch
      {
      }
    }

    public void ToggleNewsDialog()
    {
      try
      {
        // Reads and then writes the remote flag, so each call flips the dialog between open and
        // closed.
        bool newsExpanded = this.controller.NewsExpanded;
        this.controller.NewsExpanded = !newsExpanded;
      }
      catch
      {
      }
    }

    public void CloseNewsDialog()
    {
      try
      {
        this.controller.NewsExpanded = false;
      }
      catch
      {
      }
    }

    public void AddFxToolbar(FxToolbar toolbar)
    {
      if (toolbar == null)
        throw new ArgumentNullException(nameof (toolbar));
      lock (this.toolbars)
        this.toolbars.Add(toolbar);
    }

    public void RemoveFxToolbar(FxToolbar toolbar)
    {
      if (toolbar == null)
        throw new ArgumentNullException(nameof (toolbar));
      lock (this.toolbars)
      {
        this.toolbars.Remove(toolbar);
        // Only emptying the list triggers shutdown. This runs under the list lock.
        if (this.toolbars.Count != 0)
          return;
        this.CloseNewsDialog();
        this.CloseConnection();
      }
    }

    private void ThrowIfNoConnection()
    {
      if (this.controller == null)
        throw new InvalidOperationException("No connection.");
    }

    private void RegisterClientChannel(long timeout)
    {
      // Registers at most once. Later calls reuse the existing channel and ignore the new timeout.
      if (this.clientChannel != null)
        return;
      TcpClientChannel clientChannel = new TcpClientChannel(new System.Collections.Generic.Dictionary<string, object>()
      {
        ["name"] = "",
        ["timeout"] = timeout
      }, null);
      // Security is requested only when the channel type supports it.
      ChannelServices.RegisterChannel(clientChannel, typeof (ISecurableChannel).IsInstanceOfType(clientChannel));
      this.clientChannel = clientChannel;
    }

    private void UnregisterClientChannel()
    {
      if (this.clientChannel == null)
        return;
      try
      {
        ChannelServices.UnregisterChannel(this.clientChannel);
      }
      catch
      {
      }
      // Cleared even if unregistering threw, so the next connection attempt registers a new
      // channel.
      this.clientChannel = null;
    }

    private void InternalConnectToServer(long timeout)
    {
      FxRemoteController controller;
      lock (this.remoteServiceLocker)
      {
        this.RegisterClientChannel(timeout);
        try
        {
          // The server is looked up by process name, and when none is found it is started from
          // this assembly's folder. The fixed one-second pause gives it time to start listening.
          if (Process.GetProcessesByName(FxSvcCore.FxServerProcessName).Length == 0)
          {
            Process.Start(FxSvcCore.FxServerFilePath);
            Thread.Sleep(1000);
          }
          // GetObject only builds a proxy. HeartBeat is the first real call, so an unreachable
          // server fails there.
          controller = (FxRemoteController) Activator.GetObject(typeof (FxRemoteController), FxRemoteController.RemoteUri);
          controller.HeartBeat(this.IsLoggedIn);
          controller.LoadInitialConfig(false);
          // Assigned only after both remote calls succeed, so a half-initialized controller is
          // never visible.
          this.controller = controller;
        }
        catch
        {
          // On any failure the channel is removed and the exception passed on to the retry loop.
          this.UnregisterClientChannel();
          throw;
        }
      }
    }

    private void ConnectingThread()
    {
      // The delay doubles after each failure, capped at the maximum: 5000, 10000, 20000, 40000,
      // then 60000 ms for every further try.
      int millisecondsTimeout = MinTryConnectInterval;
      while (true)
      {
        try
        {
          this.InternalConnectToServer(DefaultConnectionTimeout);
          break;
        }
        catch (ThreadAbortException)
        {
          // An abort from CloseConnection is passed on so the loop ends instead of being treated
          // as an ordinary failed attempt.
          throw;
        }
        catch (Exception)
        {
        }
        Thread.Sleep(millisecondsTimeout);
        millisecondsTimeout = Math.Min(MaxTryConnectInterval, millisecondsTimeout * TryConnectIntervalPower);
      }
      try
      {
        // The event is raised on this background thread, not the UI thread. Exceptions thrown by
        // handlers are ignored.
        if (this.ServerConnected != null)
          this.ServerConnected(this, EventArgs.Empty);
      }
      catch (ThreadAbortException)
      {
        throw;
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Dispose closes the connection but leaves the toolbars registered.
    /// </summary>
    public void Dispose() => this.CloseConnection();
  }
}
