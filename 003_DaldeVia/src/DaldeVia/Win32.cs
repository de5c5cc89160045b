/*
 * Declares native helpers for reading cookies through WinINet and for resolving shell known-folder
 * paths, plus a check for a 64-bit OS. GetKnownFolderPath calls the shell, copies the returned
 * string into a managed string and frees the native buffer. LocalLowApplicationData uses it with a
 * fixed folder id.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace DaldeVia
{
    internal static class Win32
    {
        /// <summary>
        /// 指定された URL における、指定された名前の Cookie を返します。
        /// </summary>
        /// <param name="lpszUrlName">情報を求めるインターネット サイトの URL</param>
        /// <param name="lpszCookieName">返される Cookie の名前。 名前が NULL の場合、名前、値、およびスコープは、指定された URL の自動化 HTML ファイルから返されます。</param>
        /// <param name="lpszCookieData">Cookie データを受け取るバッファーへのポインター</param>
        /// <param name="lpdwSize">lpszCookieData バッファーのサイズへのポインタ</param>
        /// <returns></returns>
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool InternetGetCookie(string lpszUrlName, string lpszCookieName, System.Text.StringBuilder lpszCookieData, [MarshalAs(UnmanagedType.U4)] ref int lpdwSize);

        /// <summary>
        /// Private, so it is reached only through GetKnownFolderPath, which takes care of freeing
        /// the returned buffer.
        /// </summary>
        [DllImport("shell32.dll")]
        static extern int SHGetKnownFolderPath(
            [MarshalAs(UnmanagedType.LPStruct)] Guid rfid,
            uint dwFlags,
            IntPtr hToken,
            out IntPtr pszPath);
        //
        // Summary:
        //     APPDATA\..\LocalLow 
        public static string LocalLowApplicationData =>
            GetKnownFolderPath(new Guid("A520A1A4-1780-4FF6-BD18-167343C5AF16"));

        /// <summary>
        /// 64 bit の Windows か
        /// </summary>
        public static bool Is64BitOS()
        {
            // True on 64-bit Windows even when this process runs as 32-bit.
            return Environment.Is64BitOperatingSystem;
        }

        public static string GetKnownFolderPath(Guid knownFolderId)
        {
            IntPtr pszPath = IntPtr.Zero;
            try
            {
                // Flags of 0 and a zero token request the current user's default path; an HRESULT
                // of zero or more means success.
                int hResult = SHGetKnownFolderPath(knownFolderId, 0, IntPtr.Zero, out pszPath);
                if (hResult >= 0)
                    return Marshal.PtrToStringAuto(pszPath);

                // A failure is thrown as the managed exception that matches the HRESULT.
                throw Marshal.GetExceptionForHR(hResult);
            }
            finally
            {
                // The shell allocates the string with the COM task allocator, so it is freed here
                // after the copy, on both the success and the failure path.
                if (pszPath != IntPtr.Zero)
                    Marshal.FreeCoTaskMem(pszPath);
            }
        }

    }
}
