/*
 * Holds fixed COM identifiers as read-only static Guid fields, visible only inside this assembly,
 * so code that compares or requests interfaces and services uses one shared value instead of
 * repeating the literal.
 */
using System;
using System.Runtime.InteropServices;

namespace BandObjectsLib {
    /// <summary>よく使う GUID を提供するクラス</summary>
    internal static class ExplorerGUIDs
    {
        public static readonly Guid IID_IWebBrowserApp = new Guid("{0002DF05-0000-0000-C000-000000000046}");
        public static readonly Guid IID_IUnknown = new Guid("{00000000-0000-0000-C000-000000000046}");

        /// <summary>
        /// SID of IShellBrowser
        /// </summary>
        public static readonly Guid SID_SShellBrowser = new Guid("{000214E2-0000-0000-C000-000000000046}");
    }


}
