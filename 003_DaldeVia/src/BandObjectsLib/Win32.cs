/*
 * Declares the registry and message-formatting functions from advapi32 and kernel32, along with
 * the access-right, option and result values they take. Every function returns its Win32 status as
 * an int, where 0 means success. Keys go in and come out as SafeRegistryHandle, except
 * RegCloseKey, which takes a raw IntPtr.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace BandObjectsLib {
    /// <summary>
    /// RegistryEx と SafeRegistryHandle が使用する advapi32 と kernel32 の宣言です。
    /// </summary>
    internal static class Win32 {
        [DllImport("advapi32.dll")]
        public static extern int RegCloseKey(IntPtr hKey);

        /// <summary>
        /// Opens the subkey, or creates it if it is missing. lpdwDisposition tells the two cases
        /// apart, and CreatedNewKey means a new key was made. Passing UIntPtr.Zero for
        /// lpSecurityAttributes gives the default security.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegCreateKeyEx(SafeRegistryHandle hKey, string lpSubKey, int reserved, string lpClass,
            RegOption dwOptions, RegSAM samDesired, UIntPtr lpSecurityAttributes, out SafeRegistryHandle phkResult, out RegResult lpdwDisposition);

        /// <summary>
        /// The samDesired value can combine the rights with WOW64_32Key or WOW64_64Key to pick
        /// which registry view to open.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegOpenKeyEx(SafeRegistryHandle hKey, string lpSubKey, int ulOptions, RegSAM samDesired, out SafeRegistryHandle phkResult);

        /// <summary>
        /// Deletes a subkey of hKey; the Win32 call fails if that subkey still has subkeys of its
        /// own.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegDeleteKey(SafeRegistryHandle hKey, string lpSubKey);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegDeleteValue(SafeRegistryHandle hKey, string lpValueName);

        /// <summary>
        /// Enumerates subkeys by index, from 0 upward, writing each name into lpName. The trailing
        /// array parameters are for optional outputs, which are passed as null when not wanted.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegEnumKeyEx(SafeRegistryHandle hKey, int dwIndex, StringBuilder lpName, out int lpcchName,
            int[] lpReserved, StringBuilder lpClass, int[] lpcchClass, long[] lpftLastWriteTime);

        // lpReserved は常に null。サイズだけを問い合わせる呼び出し (lpData も null) がこの byte[] 版に決まるよう、
        // 他の参照型の版では lpReserved を object (null はヌルポインタ) にしている。
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegQueryValueEx(SafeRegistryHandle hKey, string lpValueName, int[] lpReserved,
            ref RegistryValueKind lpType, [Out] byte[] lpData, ref int lpcbData);

        /// <summary>
        /// Reads string data into a StringBuilder; lpcbData is in bytes, not characters, on both
        /// input and output.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegQueryValueEx(SafeRegistryHandle hKey, string lpValueName, [MarshalAs(UnmanagedType.AsAny)] object lpReserved,
            ref RegistryValueKind lpType, [Out] StringBuilder lpData, ref int lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegQueryValueEx(SafeRegistryHandle hKey, string lpValueName, [MarshalAs(UnmanagedType.AsAny)] object lpReserved,
            ref RegistryValueKind lpType, [Out] char[] lpData, ref int lpcbData);

        /// <summary>
        /// Reads a 4-byte DWORD, so lpcbData is 4.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegQueryValueEx(SafeRegistryHandle hKey, string lpValueName, int[] lpReserved,
            ref RegistryValueKind lpType, ref int lpData, ref int lpcbData);

        /// <summary>
        /// Reads an 8-byte QWORD, so lpcbData is 8.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegQueryValueEx(SafeRegistryHandle hKey, string lpValueName, int[] lpReserved,
            ref RegistryValueKind lpType, ref long lpData, ref int lpcbData);

        /// <summary>
        /// cbData is a byte count of UTF-16 text including the terminator, so "abc" needs (3 + 1) *
        /// 2 = 8.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegSetValueEx(SafeRegistryHandle hKey, string lpValueName, int reserved,
            RegistryValueKind dwType, string lpData, int cbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegSetValueEx(SafeRegistryHandle hKey, string lpValueName, int reserved,
            RegistryValueKind dwType, byte[] lpData, int cbData);

        /// <summary>
        /// Writes a DWORD; cbData is 4.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegSetValueEx(SafeRegistryHandle hKey, string lpValueName, int reserved,
            RegistryValueKind dwType, ref int lpData, int cbData);

        /// <summary>
        /// Writes a QWORD; cbData is 8.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegSetValueEx(SafeRegistryHandle hKey, string lpValueName, int reserved,
            RegistryValueKind dwType, ref long lpData, int cbData);

        /// <summary>
        /// Turns a status code into text; nSize is the buffer size in characters, and the result is
        /// the number of characters written, with 0 on failure.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int FormatMessage(int dwFlags, IntPtr lpSource, int dwMessageId, int dwLanguageId,
            StringBuilder lpBuffer, int nSize, IntPtr arguments);
    }

    /// <summary>
    /// レジストリキーのアクセス権 (REGSAM)。WOW64_32Key と WOW64_64Key で 32 / 64 bit のビューを選びます。
    /// </summary>
    [Flags]
    public enum RegSAM : int {
        QueryValue = 0x0001,
        SetValue = 0x0002,
        CreateSubKey = 0x0004,
        EnumerateSubKeys = 0x0008,
        Notify = 0x0010,
        WOW64_64Key = 0x0100,
        WOW64_32Key = 0x0200,
        ReadControl = 0x00020000,
        /// <summary>
        /// Read = 0x20000 | 0x1 | 0x8 | 0x10 = 0x20019.
        /// </summary>
        Read = ReadControl | QueryValue | EnumerateSubKeys | Notify,
        /// <summary>
        /// Write = 0x20000 | 0x2 | 0x4 = 0x20006.
        /// </summary>
        Write = ReadControl | SetValue | CreateSubKey,
    }

    /// <summary>RegCreateKeyEx のオプション</summary>
    public enum RegOption : int {
        /// <summary>
        /// The key persists across restarts.
        /// </summary>
        NonVolatile = 0x0,
    }

    /// <summary>RegCreateKeyEx の結果</summary>
    public enum RegResult : int {
        /// <summary>
        /// Returned in lpdwDisposition when RegCreateKeyEx made a new key rather than opening an
        /// existing one.
        /// </summary>
        CreatedNewKey = 0x1,
    }
}
