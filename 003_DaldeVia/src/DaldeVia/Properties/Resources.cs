/*
 * Exposes the embedded resources as static typed properties: display strings, bitmaps and one
 * unmanaged memory stream. Each getter looks up the key that has the same name as the property,
 * through one ResourceManager that is created on first use. Every lookup passes the Culture
 * override, which is null unless set; a null culture defers to the current thread's UI culture.
 * Apart from the manager itself, nothing is stored, so every property read goes back to the
 * manager.
 */
namespace DaldeVia.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        /// <summary>
        /// The shared manager, which stays null until the ResourceManager property is first read.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        /// <summary>
        /// The culture passed to every lookup; while it is null, each lookup uses the calling
        /// thread's CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        /// <summary>
        /// All members are static, so nothing here needs an instance; the attribute silences the
        /// analyzer warning about this constructor never being called.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Lazy creation without a lock: two threads that arrive together may each build a
                // manager, and the last assignment wins. Both managers load the same resources.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource name; if the namespace or
                    // resource file is renamed without regenerating this class, lookups throw
                    // MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DaldeVia.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての資源参照の
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                // Returns whatever was last assigned; the default is null.
                return resourceCulture;
            }
            set {
                // The field is static, so setting this changes every later lookup on every thread.
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   アプリケーション名 のローカライズされた文字列を検索します。
        /// </summary>
        internal static string APP_NAME {
            get {
                // GetString returns the best match along the culture fallback chain, which ends at
                // the neutral resources; a key missing from all of them yields null.
                return ResourceManager.GetString("APP_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   経済指標検索 のローカライズされた文字列を検索します。
        /// </summary>
        internal static string CALENDAR_SEARCH_URL {
            get {
                // The value is returned exactly as stored in the resources; nothing here checks
                // that it can be used as an address.
                return ResourceManager.GetString("CALENDAR_SEARCH_URL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   経済指標 のローカライズされた文字列を検索します。
        /// </summary>
        internal static string CALENDAR_URL {
            get {
                // Same kind of lookup as the search entry above but with its own key; callers get
                // null if the key is removed from the resources.
                return ResourceManager.GetString("CALENDAR_URL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   天然ガス先物 のローカライズされた文字列を検索します。
        /// </summary>
        internal static string CFDITEM_CL {
            get {
                // The summary above shows the neutral value, and a culture-specific resource file
                // may supply different text for the same key.
                return ResourceManager.GetString("CFDITEM_CL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ドイツ40種株価指数(DAX40) のローカライズされた文字列を検索します。
        /// </summary>
        internal static string CFDITEM_DE40 {
            get {
                // The key must match the resource entry exactly, including case, because the
                // manager's IgnoreCase is not set here.
                return ResourceManager.GetString("CFDITEM_DE40", resourceCulture);
            }
        }
        
        /// <summary>
        ///   金(ゴールド) のローカライズされた文字列を検索します。
        /// </summary>
        internal static string CFDITEM_GOLD {
            get {
                // Read with resourceCulture like every other entry, so switching Culture at run
                // time changes the text returned from then on.
                return ResourceManager.GetString("CFDITEM_GOLD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   日本225種株価指数(日経225) のローカライズされた文字列を検索します。
        /// </summary>
        internal static string CFDITEM_JP225 {
            get {
                // A fresh call to the manager happens on every access; callers that read this
                // often can keep the result themselves.
                return ResourceManager.GetString("CFDITEM_JP225", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ダウ平均工業株30種(NYダウ) のローカライズされた文字列を検索します。
        /// </summary>
        internal static string CFDITEM_US30 {
            get {
                // Returns null instead of throwing if a rebuilt resource file no longer has this
                // key.
                return ResourceManager.GetString("CFDITEM_US30", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0}分前 のローカライズされた文字列を検索します。
        /// </summary>
        internal static string CONFIG_ALARMITEM_FORMAT {
            // The format has one placeholder, {0}: the minutes before the event that
            // PreferenceDlg passes for each alarm item.
            get {
                // Returned unformatted; a translation that drops {0} loses the minutes value, and
                // braces that do not pair up make string.Format throw FormatException.
                return ResourceManager.GetString("CONFIG_ALARMITEM_FORMAT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   著作権表示 のローカライズされた文字列を検索します。
        /// </summary>
        internal static string COPYRIGHT {
            get {
                // Plain display text; it has no placeholders, so it can be shown as it is.
                return ResourceManager.GetString("COPYRIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   会社サイト のローカライズされた文字列を検索します。
        /// </summary>
        internal static string CORPORATE_URL {
            get {
                // Stored as text in the resources; nothing here checks its format before it is
                // returned.
                return ResourceManager.GetString("CORPORATE_URL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap elements_calendar {
            get {
                // GetObject returns null for a missing key, which the cast lets through; a
                // resource of another type makes the cast throw InvalidCastException.
                object obj = ResourceManager.GetObject("elements_calendar", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap elements_config {
            get {
                // Uses resourceCulture like the string getters, so a culture-specific resource
                // file could supply a different image under the same key.
                object obj = ResourceManager.GetObject("elements_config", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap elements_news {
            get {
                // Same lookup-and-cast pattern as the other bitmap getters; the key is the
                // property name, elements_news.
                object obj = ResourceManager.GetObject("elements_news", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap elements_pulldown_arrow {
            get {
                // Renaming this property without renaming the resource entry makes it return null.
                object obj = ResourceManager.GetObject("elements_pulldown_arrow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap elements_rate {
            get {
                // Reads the elements_rate entry and casts it to Bitmap, with the same null and
                // cast behaviour as the other images.
                object obj = ResourceManager.GetObject("elements_rate", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap favicon {
            get {
                // Reads the favicon entry and casts it to Bitmap; the result is null when the
                // entry is absent.
                object obj = ResourceManager.GetObject("favicon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flag {
            get {
                // Each flag getter from here on reads the key that is spelled like its property,
                // so adding a flag needs a matching resource entry and a regenerated class.
                object obj = ResourceManager.GetObject("flag", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flag_AU {
            get {
                // Same pattern as flag above, reading the entry named flag_AU.
                object obj = ResourceManager.GetObject("flag_AU", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flag_CA {
            get {
                object obj = ResourceManager.GetObject("flag_CA", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flag_CH {
            get {
                // The suffix is part of the key, so flag_CH and flag_CN are separate entries with
                // separate images.
                object obj = ResourceManager.GetObject("flag_CH", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flag_CN {
            get {
                object obj = ResourceManager.GetObject("flag_CN", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flag_DE {
            get {
                object obj = ResourceManager.GetObject("flag_DE", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flag_EU {
            get {
                // Returns null if flag_EU is missing from the resource file.
                object obj = ResourceManager.GetObject("flag_EU", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flag_FR {
            get {
                object obj = ResourceManager.GetObject("flag_FR", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flag_GB {
            get {
                object obj = ResourceManager.GetObject("flag_GB", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flag_HK {
            get {
                // Reads the entry named flag_HK with the current Culture setting.
                object obj = ResourceManager.GetObject("flag_HK", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flag_IN {
            get {
                object obj = ResourceManager.GetObject("flag_IN", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flag_JP {
            get {
                object obj = ResourceManager.GetObject("flag_JP", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flag_MX {
            get {
                // The cast throws InvalidCastException if the flag_MX entry holds something other
                // than an image.
                object obj = ResourceManager.GetObject("flag_MX", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flag_NZ {
            get {
                object obj = ResourceManager.GetObject("flag_NZ", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flag_TR {
            get {
                object obj = ResourceManager.GetObject("flag_TR", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flag_US {
            get {
                object obj = ResourceManager.GetObject("flag_US", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap flag_ZA {
            get {
                object obj = ResourceManager.GetObject("flag_ZA", resourceCulture);
                // The last flag getter; like the others, it casts without checking for null.
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   最新バージョンがあります。 のローカライズされた文字列を検索します。
        /// </summary>
        internal static string I_NO_UPDATED_VERSION {
            get {
                // The key name and the summary text differ in meaning; the lookup depends only on
                // the key I_NO_UPDATED_VERSION.
                return ResourceManager.GetString("I_NO_UPDATED_VERSION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アンインストールします。 のローカライズされた文字列を検索します。
        /// </summary>
        internal static string I_UNINSTALL {
            get {
                // Returns the text stored under I_UNINSTALL for the active culture.
                return ResourceManager.GetString("I_UNINSTALL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   最新バージョンが利用できます。 のローカライズされた文字列を検索します。
        /// </summary>
        internal static string I_UPDATED_VERSION_AVAILABLE {
            get {
                // Returns the text stored under I_UPDATED_VERSION_AVAILABLE for the active
                // culture.
                return ResourceManager.GetString("I_UPDATED_VERSION_AVAILABLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   バージョンアップが必要です。 のローカライズされた文字列を検索します。
        /// </summary>
        internal static string I_VERSIONUP_REQUIRED {
            get {
                // Returns the text stored under I_VERSIONUP_REQUIRED for the active culture.
                return ResourceManager.GetString("I_VERSIONUP_REQUIRED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   未インストール のローカライズされた文字列を検索します。
        /// </summary>
        internal static string LB_UNINSTALL {
            get {
                // Shares the UNINSTALL part of its key with I_UNINSTALL, but it is a separate
                // entry with its own text.
                return ResourceManager.GetString("LB_UNINSTALL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap logo {
            get {
                // Same bitmap lookup as the others, reading the logo entry.
                object obj = ResourceManager.GetObject("logo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   複数の通貨ペアが選択されています
        ///
        ///通貨ペアと指標名を選択してください のローカライズされた文字列を検索します。
        /// </summary>
        internal static string M_CALENDAR_MULTIPLE {
            get {
                // The stored text contains line breaks, and they come through unchanged in the
                // returned string.
                return ResourceManager.GetString("M_CALENDAR_MULTIPLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   マーケットニュースを読み込めませんでした。
        ///
        ///システム管理者にお問い合わせください。 のローカライズされた文字列を検索します。
        /// </summary>
        internal static string M_NEWS_NOTFOUND {
            get {
                // Multi-line text like M_CALENDAR_MULTIPLE; any layout depends on how the caller
                // displays the breaks.
                return ResourceManager.GetString("M_NEWS_NOTFOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   お使いのパソコンはインターネットに接続されていません。
        ///
        ///インターネットに接続されているかどうか確認してください。
        ///プロキシ、ファイアウォール等を使用時は、通信設定を確認してください。
        ///
        ///オフライン中 のローカライズされた文字列を検索します。
        /// </summary>
        internal static string M_NEWS_OFFLINE {
            get {
                // A separate entry from M_NEWS_OFFLINE_TOOLTIP below, so changing one text does
                // not change the other.
                return ResourceManager.GetString("M_NEWS_OFFLINE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   インターネットに接続されているかどうか確認してください。
        ///プロキシ、ファイアウォール等を使用時はエラーになる場合は、通信許可を確認してください。
        ///この状態が続くようであれば、システム管理者にお問い合わせください。 のローカライズされた文字列を検索します。
        /// </summary>
        internal static string M_NEWS_OFFLINE_TOOLTIP {
            get {
                // Multi-line text returned exactly as stored.
                return ResourceManager.GetString("M_NEWS_OFFLINE_TOOLTIP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   マーケットニュースをクリックするとドル円、ユーロ円など現在の相場情報が表示されます。
        ///最大で60秒の遅延があります。
        ///
        ///時刻表示は「日本時間」となります。 のローカライズされた文字列を検索します。
        /// </summary>
        internal static string M_NEWS_ONLINE_TOOLTIP {
            get {
                // Another multi-line entry, looked up under its own key like the rest.
                return ResourceManager.GetString("M_NEWS_ONLINE_TOOLTIP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   System.IO.UnmanagedMemoryStream 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.IO.UnmanagedMemoryStream notify1st {
            get {
                // GetStream throws InvalidOperationException when the entry is not a stream, and
                // returns null when the key is missing.
                return ResourceManager.GetStream("notify1st", resourceCulture);
            }
        }
        
        /// <summary>
        ///  のローカライズされた文字列を検索します。
        /// </summary>
        internal static string NoTodaysEntry {
            get {
                // Unlike the upper-case keys, this key is in mixed case; the lookup still uses it
                // exactly as written.
                return ResourceManager.GetString("NoTodaysEntry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   - のローカライズされた文字列を検索します。
        /// </summary>
        internal static string RATE_SEPARATOR_CFD {
            get {
                // Looked up under RATE_SEPARATOR_CFD, separately from RATE_SEPARATOR_FX, so each
                // can be changed on its own.
                return ResourceManager.GetString("RATE_SEPARATOR_CFD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   / のローカライズされた文字列を検索します。
        /// </summary>
        internal static string RATE_SEPARATOR_FX {
            get {
                // Looked up under RATE_SEPARATOR_FX, separately from RATE_SEPARATOR_CFD.
                return ResourceManager.GetString("RATE_SEPARATOR_FX", resourceCulture);
            }
        }
    }
}
