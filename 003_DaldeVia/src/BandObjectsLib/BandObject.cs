/*
 * Lets a Windows Forms UserControl act as an Internet Explorer band. Registration copies the class
 * key written for this process into both the 32-bit and 64-bit registry views and, for toolbars,
 * also lists the class under the browser's toolbar key. At run time the browser first calls
 * SetSite, which reaches the web browser through two QueryService steps and subscribes to its
 * events. The browser then calls ShowDW, GetBandInfo and CloseDW to control visibility, sizing and
 * teardown. The nested sink passes browser events to subclasses as OnDocumentComplete calls and
 * TabVisible changes. The interface declarations at the end fix the method layouts these calls
 * depend on.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using Microsoft.Win32;

namespace BandObjectsLib {
    /// <summary>
    /// Internet Explorer のツールバー (バンドオブジェクト) の基底クラスです。
    /// IE は SetSite でサイトを渡し、IDeskBand と IDockingWindow でバンドを表示、非表示、終了させます。
    /// </summary>
    [ComVisible(true)]
    public class BandObject : UserControl, IObjectWithSite, IDeskBand, IDockingWindow, IOleWindow, IInputObject {
        /// <summary>
        /// HRESULT values returned directly by the PreserveSig methods of IInputObject.
        /// </summary>
        private const int S_OK = 0;
        private const int S_FALSE = 1;

        /// <summary>
        /// The site exactly as SetSite received it; GetSite hands it back whatever the requested
        /// interface.
        /// </summary>
        private object site;
        /// <summary>
        /// The site's window handle, obtained in SetSite; DialogOwner wraps it, and it stays zero
        /// before any site is set.
        /// </summary>
        private IntPtr browserWindow;
        private IConnectionPoint connectionPoint;
        /// <summary>
        /// Cookie returned by Advise, which Unadvise needs on the same connection point.
        /// </summary>
        private int connectionCookie;
        /// <summary>
        /// Starts true and changes only through WindowStateChanged.
        /// </summary>
        private bool tabVisible = true;

        /// <summary>
        /// このツールバーを表示しているブラウザ
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IWebBrowser2 Explorer { get; private set; }

        /// <summary>
        /// ダイアログの親にするブラウザのウィンドウ
        /// </summary>
        protected IWin32Window DialogOwner {
            // A new wrapper is built on each access around whatever handle the latest site
            // supplied.
            get { return new WindowWrapper(this.browserWindow); }
        }

        /// <summary>
        /// ツールバーのあるタブが表示されているか
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool TabVisible {
            get { return this.tabVisible; }
            private set {
                // Setting the same value raises nothing, so OnTabVisibleChanged sees only real
                // transitions.
                if (value != this.tabVisible) {
                    this.tabVisible = value;
                    this.OnTabVisibleChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>最小サイズ。GetBandInfo で IE に渡します。</summary>
        public Size MinSize { get; set; }

        /// <summary>最大サイズ。幅 -1 は制限なし。GetBandInfo で IE に渡します。</summary>
        public Size MaxSize { get; set; }

        /// <summary>
        /// Empty hook; subclasses override it to react when their tab is hidden or shown.
        /// </summary>
        protected virtual void OnTabVisibleChanged(EventArgs e) {
        }

        /// <summary>
        /// Empty hook, called for every DocumentComplete the browser raises.
        /// </summary>
        protected virtual void OnDocumentComplete(DocumentCompleteEventArgs e) {
        }

        #region COM registration

        private const string ToolbarKey = @"Software\Microsoft\Internet Explorer\Toolbar";

        /// <summary>
        /// RegisterAssembly から呼ばれ、IE がツールバーを見つけるための登録をします。RegisterAssembly がこのプロセスの
        /// ビューに書いた CLSID キーを、32 bit と 64 bit の両方のビューへ写します。
        /// </summary>
        [ComRegisterFunction]
        public static void Register(Type t) {
            // Name, help text and style all come from the BandObjectAttribute on the registered
            // type.
            BandObjectAttribute attribute = (BandObjectAttribute)Attribute.GetCustomAttribute(t, typeof(BandObjectAttribute));
            // The "B" format gives the braced GUID form used for registry key and value names.
            string guid = t.GUID.ToString("B");
            using (RegistryKey clsid = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + guid)) {
                // The display name is the key's default value and also its menu text.
                clsid.SetValue(null, attribute.Name);
                clsid.SetValue("MenuText", attribute.Name);
                clsid.SetValue("HelpText", attribute.HelpText);
                if ((attribute.Style & BandObjectStyle.NoExplorer) != 0) {
                    // エクスプローラーには読み込ませない
                    clsid.SetValue("NoExplorer", "1");
                }
                // The whole key tree, including what RegisterAssembly wrote for this process, is
                // copied into each explicit view so both 32-bit and 64-bit browsers can find the
                // class.
                foreach (RegSAM view in RegistryViews) {
                    using (RegistryEx target = RegistryEx.ClassesRoot.CreateSubKey(@"CLSID\" + guid, view)) {
                        target.CopySubKeyTreeFrom(clsid);
                    }
                }
            }

            // Toolbar registration is a value named by the class GUID, holding the display name,
            // under the toolbar key in each view.
            if ((attribute.Style & BandObjectStyle.InternetExplorerToolBar) != 0) {
                foreach (RegSAM view in RegistryViews) {
                    using (RegistryEx toolbar = RegistryEx.LocalMachine.CreateSubKey(ToolbarKey, view)) {
                        toolbar.SetValue(guid, attribute.Name);
                    }
                }
            }
        }

        /// <summary>
        /// UnregisterAssembly から呼ばれ、Register が書いたものを両方のビューから消します。
        /// </summary>
        [ComUnregisterFunction]
        public static void Unregister(Type t) {
            string guid = t.GUID.ToString("B");
            foreach (RegSAM view in RegistryViews) {
                // Write access is added to each view's flags; a view where the key does not exist
                // is skipped.
                using (RegistryEx clsid = RegistryEx.ClassesRoot.OpenSubKey("CLSID", view | RegSAM.Write)) {
                    if (clsid != null) {
                        clsid.DeleteSubKeyTree(guid);
                    }
                }
                using (RegistryEx toolbar = RegistryEx.LocalMachine.OpenSubKey(ToolbarKey, view | RegSAM.Write)) {
                    if (toolbar != null) {
                        toolbar.DeleteValue(guid);
                    }
                }
            }
        }

        /// <summary>32 bit と 64 bit のレジストリビュー。32 bit の Windows では WOW64_64Key は無視されます。</summary>
        private static readonly RegSAM[] RegistryViews = { RegSAM.WOW64_32Key, RegSAM.WOW64_64Key };

        #endregion

        #region IObjectWithSite

        public virtual void SetSite(object pUnkSite) {
            // 以前のサイトのブラウザからイベントの通知を外す
            if (this.connectionPoint != null) {
                // The old browser is unsubscribed with the stored cookie before the site changes,
                // so it stops calling the old sink.
                this.connectionPoint.Unadvise(this.connectionCookie);
                this.connectionPoint = null;
            }
            // Explorer is cleared first, so a null site leaves the band with no browser and no
            // subscription.
            this.Explorer = null;
            this.site = pUnkSite;
            // A null site ends the method here, after the old connection and browser have been
            // released.
            if (pUnkSite == null) {
                return;
            }

            ((IOleWindow)pUnkSite).GetWindow(out this.browserWindow);

            // サイトからシェルブラウザ、シェルブラウザから Web ブラウザを取得する
            Guid sidShellBrowser = ExplorerGUIDs.SID_SShellBrowser;
            Guid iidWebBrowserApp = ExplorerGUIDs.IID_IWebBrowserApp;
            // Each QueryService step asks for IUnknown; the casts that follow perform the
            // interface queries.
            Guid iidUnknown = ExplorerGUIDs.IID_IUnknown;
            object shellBrowser;
            ((IServiceProvider)pUnkSite).QueryService(ref sidShellBrowser, ref iidUnknown, out shellBrowser);
            object browser;
            ((IServiceProvider)shellBrowser).QueryService(ref iidWebBrowserApp, ref iidUnknown, out browser);
            // The service obtained from the shell browser is what implements the web browser
            // interface used as Explorer.
            this.Explorer = (IWebBrowser2)browser;

            // The events dispinterface is identified by the GUID on the DWebBrowserEvents2
            // declaration below.
            Guid iidEvents = typeof(DWebBrowserEvents2).GUID;
            ((IConnectionPointContainer)browser).FindConnectionPoint(ref iidEvents, out this.connectionPoint);
            // The sink keeps a reference to this band, so events reach it until the next SetSite
            // call unadvises.
            this.connectionPoint.Advise(new WebBrowserEventSink(this), out this.connectionCookie);
        }

        public virtual void GetSite(ref Guid riid, out object ppvSite) {
            ppvSite = this.site;
        }

        #endregion

        #region IDeskBand, IDockingWindow, IOleWindow

        public virtual void GetWindow(out IntPtr phwnd) {
            phwnd = this.Handle;
        }

        public virtual void ContextSensitiveHelp(bool fEnterMode) {
        }

        public virtual void ShowDW(bool fShow) {
            // The browser shows or hides the band through this call; the control's visibility
            // simply follows.
            if (fShow) {
                this.Show();
            }
            else {
                this.Hide();
            }
        }

        public virtual void CloseDW(uint dwReserved) {
            // CloseDW disposes the control and its window, so the band cannot be shown again
            // afterwards.
            this.Dispose();
        }

        public virtual void ResizeBorderDW(IntPtr prcBorder, object punkToolbarSite, bool fReserved) {
        }

        /// <summary>
        /// Only the fields whose DBIM bits the browser set are filled; the others are left as
        /// passed in.
        /// </summary>
        public virtual void GetBandInfo(uint dwBandID, uint dwViewMode, ref DESKBANDINFO pdbi) {
            if ((pdbi.dwMask & DBIM.MINSIZE) != 0) {
                pdbi.ptMinSize = new Point(this.MinSize.Width, this.MinSize.Height);
            }
            if ((pdbi.dwMask & DBIM.MAXSIZE) != 0) {
                pdbi.ptMaxSize = new Point(this.MaxSize.Width, this.MaxSize.Height);
            }
            if ((pdbi.dwMask & DBIM.INTEGRAL) != 0) {
                // A 1x1 step lets the browser resize the band one pixel at a time.
                pdbi.ptIntegral = new Point(1, 1);
            }
            if ((pdbi.dwMask & DBIM.ACTUAL) != 0) {
                // The ideal size reported is the control's current size.
                pdbi.ptActual = new Point(this.Width, this.Height);
            }
            if ((pdbi.dwMask & DBIM.TITLE) != 0) {
                BandObjectAttribute attribute = (BandObjectAttribute)Attribute.GetCustomAttribute(this.GetType(), typeof(BandObjectAttribute));
                // A type without the attribute gets an empty title.
                pdbi.wszTitle = (attribute == null) ? "" : attribute.Name;
            }
            if ((pdbi.dwMask & DBIM.MODEFLAGS) != 0) {
                // Variable height lets the browser size the band between MinSize and MaxSize.
                pdbi.dwModeFlags = DBIMF.NORMAL | DBIMF.VARIABLEHEIGHT;
            }
            // 背景色はブラウザに任せる
            pdbi.dwMask &= ~DBIM.BKCOLOR;
        }

        #endregion

        #region IInputObject

        public virtual void UIActivateIO(int fActivate, ref MSG msg) {
            if (fActivate != 0) {
                // A nonzero value asks for activation and focuses the control; deactivation does
                // nothing.
                this.Focus();
            }
        }

        public virtual int HasFocusIO() {
            // S_OK when focus is on this control or any of its children, otherwise S_FALSE.
            return this.ContainsFocus ? S_OK : S_FALSE;
        }

        public virtual int TranslateAcceleratorIO(ref MSG msg) {
            // S_FALSE reports each keystroke as unhandled, so the browser processes it itself.
            return S_FALSE;
        }

        #endregion

        /// <summary>
        /// ブラウザの DWebBrowserEvents2 を受け取り、バンドオブジェクトに伝えます。
        /// </summary>
        [ClassInterface(ClassInterfaceType.None)]
        private sealed class WebBrowserEventSink : DWebBrowserEvents2 {
            /// <summary>
            /// Bit for "visible to the user" in both the state flags and the valid-flags mask.
            /// </summary>
            private const uint OLECMDIDF_WINDOWSTATE_USERVISIBLE = 0x1;
            private readonly BandObject band;

            public WebBrowserEventSink(BandObject band) {
                this.band = band;
            }

            public void DocumentComplete(object pDisp, ref object URL) {
                // The URL and frame arguments are ignored, so subclasses cannot tell which
                // document finished.
                this.band.OnDocumentComplete(new DocumentCompleteEventArgs());
            }

            public void WindowStateChanged(uint dwWindowStateFlags, uint dwValidFlagsMask) {
                // The flags count only where the mask marks them valid: flags 0 with mask 1 means
                // the tab is hidden, while mask 0 leaves TabVisible unchanged.
                if ((dwValidFlagsMask & OLECMDIDF_WINDOWSTATE_USERVISIBLE) != 0) {
                    this.band.TabVisible = (dwWindowStateFlags & OLECMDIDF_WINDOWSTATE_USERVISIBLE) != 0;
                }
            }
        }
    }

    /// <summary>
    /// バンドオブジェクトの名前、説明、種類。COM 登録で使用されます。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BandObjectAttribute : Attribute {
        /// <summary>
        /// Used as the key's default value, its MenuText, the toolbar value and the band title.
        /// </summary>
        public string Name { get; set; }
        public string HelpText { get; set; }
        /// <summary>
        /// Register checks the NoExplorer and InternetExplorerToolBar bits independently, so they
        /// can be combined.
        /// </summary>
        public BandObjectStyle Style { get; set; }
    }

    /// <summary>
    /// バンドオブジェクトの種類
    /// </summary>
    [Flags]
    public enum BandObjectStyle : uint {
        /// <summary>IE のツールバーとして登録する</summary>
        InternetExplorerToolBar = 0x1,
        /// <summary>エクスプローラーには読み込ませない</summary>
        NoExplorer = 0x2,
    }

    /// <summary>
    /// ブラウザのドキュメントの読み込み完了
    /// </summary>
    public class DocumentCompleteEventArgs : EventArgs {
    }

    #region COM interfaces

    /// <summary>
    /// Each IUnknown-based interface is called by vtable slot, so its methods must stay in the
    /// native order.
    /// </summary>
    [ComImport, Guid("FC4801A3-2BA9-11CF-A229-00AA003D7352"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectWithSite {
        void SetSite([In, MarshalAs(UnmanagedType.IUnknown)] object pUnkSite);
        void GetSite(ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppvSite);
    }

    [ComImport, Guid("00000114-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleWindow {
        void GetWindow(out IntPtr phwnd);
        void ContextSensitiveHelp([In] bool fEnterMode);
    }

    [ComImport, Guid("012DD920-7B26-11D0-8CA9-00A0C92DBFE8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDockingWindow {
        /// <summary>
        /// The two IOleWindow methods are repeated first because interop does not inherit slots
        /// from a base interface; IDeskBand repeats both levels for the same reason.
        /// </summary>
        void GetWindow(out IntPtr phwnd);
        void ContextSensitiveHelp([In] bool fEnterMode);
        void ShowDW([In] bool fShow);
        void CloseDW([In] uint dwReserved);
        void ResizeBorderDW(IntPtr prcBorder, [In, MarshalAs(UnmanagedType.IUnknown)] object punkToolbarSite, bool fReserved);
    }

    [ComImport, Guid("EB0FE172-1A3A-11D0-89B3-00A0C90A90AC"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDeskBand {
        void GetWindow(out IntPtr phwnd);
        void ContextSensitiveHelp([In] bool fEnterMode);
        void ShowDW([In] bool fShow);
        void CloseDW([In] uint dwReserved);
        void ResizeBorderDW(IntPtr prcBorder, [In, MarshalAs(UnmanagedType.IUnknown)] object punkToolbarSite, bool fReserved);
        void GetBandInfo(uint dwBandID, uint dwViewMode, ref DESKBANDINFO pdbi);
    }

    [ComImport, Guid("68284FAA-6A48-11D0-8C78-00C04FD918B4"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInputObject {
        void UIActivateIO(int fActivate, ref MSG msg);
        /// <summary>
        /// PreserveSig returns the HRESULT as is, so S_FALSE reaches the browser instead of
        /// becoming an exception.
        /// </summary>
        [PreserveSig]
        int HasFocusIO();
        [PreserveSig]
        int TranslateAcceleratorIO(ref MSG msg);
    }

    [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IServiceProvider {
        void QueryService(ref Guid guidService, ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppvObject);
    }

    /// <summary>IE の Web ブラウザ。使用するメンバーだけを宣言しています。</summary>
    [ComImport, Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWebBrowser2 {
        /// <summary>
        /// Dispatch interfaces are called by DispId rather than slot, so only the members that are
        /// used need declaring, in any order.
        /// </summary>
        [DispId(500)]
        void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
    }

    /// <summary>IE の Web ブラウザのイベント。使用するメンバーだけを宣言しています。</summary>
    [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DWebBrowserEvents2 {
        [DispId(259)]
        void DocumentComplete([MarshalAs(UnmanagedType.IDispatch)] object pDisp, ref object URL);
        [DispId(283)]
        void WindowStateChanged(uint dwWindowStateFlags, uint dwValidFlagsMask);
    }

    /// <summary>
    /// Mirrors the native DESKBANDINFO layout; the title is a fixed in-place buffer of 256 UTF-16
    /// characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DESKBANDINFO {
        public DBIM dwMask;
        /// <summary>
        /// Point is two 32-bit ints, the same layout as the native point type.
        /// </summary>
        public Point ptMinSize;
        public Point ptMaxSize;
        public Point ptIntegral;
        public Point ptActual;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string wszTitle;
        public DBIMF dwModeFlags;
        /// <summary>
        /// Never filled, because GetBandInfo clears the BKCOLOR bit.
        /// </summary>
        public int crBkgnd;
    }

    [Flags]
    public enum DBIM : uint {
        MINSIZE = 0x0001,
        MAXSIZE = 0x0002,
        INTEGRAL = 0x0004,
        ACTUAL = 0x0008,
        TITLE = 0x0010,
        MODEFLAGS = 0x0020,
        BKCOLOR = 0x0040,
    }

    [Flags]
    public enum DBIMF : uint {
        /// <summary>
        /// NORMAL is zero, so OR-ing it into the flags adds nothing.
        /// </summary>
        NORMAL = 0x0000,
        VARIABLEHEIGHT = 0x0008,
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MSG {
        /// <summary>
        /// Field order and sizes follow the Win32 MSG structure passed to the IInputObject methods.
        /// </summary>
        public IntPtr hwnd;
        public uint message;
        public IntPtr wParam;
        public IntPtr lParam;
        public uint time;
        public Point pt;
    }

    #endregion
}
