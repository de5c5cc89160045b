/*
 * Creates one ResourceManager on first use and looks up two HTML format strings and a bitmap
 * through it by name. Each lookup happens on every access and uses the current UI culture, because
 * null is passed as the culture.
 */
namespace SolreVio.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        internal Resources() {
        }
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // There is no lock, so simultaneous first calls may each create a manager; the
                // last one assigned is kept.
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SolreVio.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        /// <summary>
        ///   ニュース本文の HTML。{0} が本文、{1} が免責事項です。
        /// </summary>
        internal static string DescriptionFormat {
            get {
                // Returns null if the resource is missing; otherwise the caller fills {0} with the
                // body and {1} with the disclaimer text.
                return ResourceManager.GetString("DescriptionFormat", null);
            }
        }
        /// <summary>
        ///   免責事項へのリンクの HTML。{0} がエスケープ済みの URL です。
        /// </summary>
        internal static string DisclaimersFormat {
            get {
                // The URL must already be escaped before it is formatted in, because this string
                // is HTML.
                return ResourceManager.GetString("DisclaimersFormat", null);
            }
        }
        /// <summary>
        ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap window_itemtitlebar {
            get {
                object obj = ResourceManager.GetObject("window_itemtitlebar", null);
                // The cast throws if the stored object is not a Bitmap.
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
