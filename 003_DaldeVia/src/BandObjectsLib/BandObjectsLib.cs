/*
 * Wraps the native registry functions in a RegistryKey-like class, so callers can open, create,
 * read, write, delete and copy keys while choosing the access rights they request. RegistryEx
 * instances start from static root objects built from the predefined HKEY values. Each successful
 * OpenSubKey or CreateSubKey returns a new instance that owns a SafeRegistryHandle, which is
 * released through RegCloseKey. Reads and writes first check names, then call the native
 * functions, and pass non-zero error codes to ThrowWin32Error, which turns them into exceptions.
 * Root objects are skipped by Close, while returned instances should be closed or disposed by
 * their caller; WindowWrapper separately lets a raw window handle act as an IWin32Window.
 */
using System;
using System.IO;
using System.Text;
using System.Security;
using System.Globalization;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;

namespace BandObjectsLib {
    // 本クラスと本クラスを使用する Form はそれぞれコンパイル対象のアセンブリへ含める必要があるが
    // ここではまとめて一つのアセンブリにしている。
    internal class WindowWrapper : System.Windows.Forms.IWin32Window {
        /// <summary>
        /// Raw handle kept exactly as given; the wrapper does no validity check and does not own or
        /// close the window.
        /// </summary>
        private IntPtr hwnd;
        public WindowWrapper(IntPtr handle) {
            hwnd = handle;
        }

        /// <summary>
        /// Returned to WinForms whenever it needs the native window, for example when this wrapper
        /// is passed as the owner of a dialog.
        /// </summary>
        public IntPtr Handle {
            get {
                return hwnd;
            }
        }
    }

    /// <summary>
    /// レジストリアクセスに使用する SafeHandle です。
    /// </summary>
    internal sealed class SafeRegistryHandle : SafeHandleZeroOrMinusOneIsInvalid {
        /// <summary>
        /// This constructor owns its handle; platform invoke uses it when a native call hands back
        /// a handle through an out parameter, as RegCreateKeyEx and RegOpenKeyEx do here.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        public SafeRegistryHandle() : base(true) { }

        /// <summary>
        /// Wraps an existing handle; GetSystemKey passes false for ownsHandle, so ReleaseHandle is
        /// not run for the predefined root keys.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        public SafeRegistryHandle(IntPtr preexistingHandle, bool ownsHandle)
            : base(ownsHandle) {
            this.SetHandle(preexistingHandle);
        }

        protected override bool ReleaseHandle() {
            // Reports success only when RegCloseKey returns 0; a false result tells the runtime
            // that the release failed.
            return (Win32.RegCloseKey(this.handle) == 0);
        }
    }

    /// <summary>
    /// CLSIDKey, SafeRegistryHandle アクセス可能な RegistryKey クラスを拡張しました。
    /// Registry クラスがありますので、クラス名は RegistryEx を使用しています。
    /// </summary>
    internal sealed class RegistryEx : IDisposable {
        /// <summary>
        /// Predefined root handle values, sign-extended to 64 bits so that they fit IntPtr on both
        /// 32-bit and 64-bit processes.
        /// </summary>
        private enum SYSTEM_HKEY : UInt64 {
            HKEY_CLASSES_ROOT = 0xFFFFFFFF80000000,
            HKEY_CURRENT_USER = 0xFFFFFFFF80000001,
            HKEY_LOCAL_MACHINE = 0xFFFFFFFF80000002,
            HKEY_USERS = 0xFFFFFFFF80000003,
            HKEY_PERFORMANCE_DATA = 0xFFFFFFFF80000004,
            HKEY_CURRENT_CONFIG = 0xFFFFFFFF80000005,
            HKEY_DYN_DATA = 0xFFFFFFFF80000006
        }

        /// <summary>システムの HKEY_CLASSES_ROOT キー。</summary>
        /// <remarks>CLSID キーのアクセスに使用する）</remarks>
        public static readonly RegistryEx ClassesRoot = GetSystemKey(SYSTEM_HKEY.HKEY_CLASSES_ROOT);

        /// <summary>システムの HKEY_CURRENT_USER キー。</summary>
        public static readonly RegistryEx CurrentUser = GetSystemKey(SYSTEM_HKEY.HKEY_CURRENT_USER);

        /// <summary>システムの HKEY_LOCAL_MACHINE キー。</summary>
        public static readonly RegistryEx LocalMachine = GetSystemKey(SYSTEM_HKEY.HKEY_LOCAL_MACHINE);

        /// <summary>システムの HKEY_USERS キー。</summary>
        public static readonly RegistryEx Users = GetSystemKey(SYSTEM_HKEY.HKEY_USERS);

        /// <summary>システムの HKEY_PERFORMANCE_DATA キー。</summary>
        [Obsolete("このキーは内部処理が実装されていないため使用できません。", true)]
        public static readonly RegistryEx PerformanceData = GetSystemKey(SYSTEM_HKEY.HKEY_PERFORMANCE_DATA);

        /// <summary>システムの HKEY_CURRENT_CONFIG キー。</summary>
        public static readonly RegistryEx CurrentConfig = GetSystemKey(SYSTEM_HKEY.HKEY_CURRENT_CONFIG);

        /// <summary>システムの HKEY_DYN_DATA キー。</summary>
        [Obsolete("このキーは内部処理が実装されていないため使用できません。", true)]
        public static readonly RegistryEx DynData = GetSystemKey(SYSTEM_HKEY.HKEY_DYN_DATA);

        /// <summary>
        /// Native handle for this key; it is set to null by Close, or by ThrowWin32Error when it
        /// meets ERROR_INVALID_HANDLE.
        /// </summary>
        SafeRegistryHandle hkey;
        /// <summary>
        /// Path text for this instance: the parent's path, a backslash, then the subkey name. No
        /// native call in this class reads it.
        /// </summary>
        string keyName = "";
        bool IsWritable; // これを参照している箇所がない。
        /// <summary>
        /// True only for the static root objects; Close checks it, so those shared handles are not
        /// disposed by this class.
        /// </summary>
        bool IsSystemKey;

        /// <summary>
        /// システムのキーを表す RegistryEx クラスを取得します。
        /// </summary>
        private static RegistryEx GetSystemKey(SYSTEM_HKEY syshkey) {
            // Casting to Int64 gives the negative value that IntPtr accepts on a 32-bit process as
            // well as on a 64-bit one.
            IntPtr ptr = new System.IntPtr((Int64)syshkey);
            // ownsHandle is false, so disposing this wrapper would not close the predefined key.
            SafeRegistryHandle hkey = new SafeRegistryHandle(ptr, false);
            // Root objects are created writable and marked as system keys, and keyName is the enum
            // member name found from the handle value.
            return new RegistryEx(hkey, true, true) {
                keyName = Enum.GetName(typeof(SYSTEM_HKEY), ptr.ToInt64())
            };
        }

        // コンストラクタ。
        RegistryEx(SafeRegistryHandle hkey, bool isWritable, bool isSystemKey) {
            this.hkey = hkey;
            this.IsWritable = isWritable;
            this.IsSystemKey = isSystemKey;
        }

        /// <summary>
        /// Runs Close when an instance is collected without being closed; the check in Close skips
        /// root keys.
        /// </summary>
        ~RegistryEx() {
            this.Close();
        }

        /// <summary>
        /// Explicit interface member, so it is reached only through an IDisposable reference, such
        /// as a using block; it does exactly what Close does.
        /// </summary>
        void IDisposable.Dispose() {
            this.Close();
        }

        /// <summary>
        /// Windows レジストリキーを閉じます。
        /// </summary>
        public void Close() {
            // Setting hkey to null afterwards turns repeated calls, such as Dispose followed by
            // the finalizer, into no-ops.
            if (this.hkey != null && !this.IsSystemKey) {
                try {
                    this.hkey.Dispose();
                }
                catch (IOException) { /* ハンドル参照中は無視する */ }
                this.hkey = null;
            }
        }
        /// <summary>
        /// 指定した名前の新しいサブキーを作成します。
        /// </summary>
        /// <param name="subkey">作成または開くサブキーの名前。</param>
        /// <returns>
        /// subkey が新規に作成されたサブキーの場合は新しい Win32.RegistryKey、既に存在していたサブキーの場合は開いたサブキー。
        /// </returns>
        public RegistryEx CreateSubKey(string subkey) {
            // Passing zero rights means the returned key gets only the fixed set of rights that
            // the two-argument overload adds.
            return CreateSubKey(subkey, (RegSAM)0);
        }
        /// <summary>
        /// 指定した名前の新しいサブキーを作成します。
        /// 必要なアクセス許可を与えます。
        /// </summary>
        /// <param name="subkey">作成または開くサブキーの名前。</param>
        /// <param name="regSam">新しいサブキーを作成するアクセス許可を定義するセキュリティアクセス マスク。</param>
        /// <returns>
        /// subkey が新規に作成されたサブキーの場合は新しいキー。既に存在していたサブキーの場合は開いたサブキー。
        /// </returns>
        public RegistryEx CreateSubKey(string subkey, RegSAM regSam) {
            // Throws before any native call when the name is null or when any backslash-separated
            // segment is longer than 255 characters.
            ValidateKeyName(subkey);
            // These rights are added to whatever the caller passed, so the returned key can always
            // query, set, create, enumerate and be watched.
            regSam = regSam | RegSAM.QueryValue | RegSAM.SetValue | RegSAM.CreateSubKey |
                        RegSAM.EnumerateSubKeys | RegSAM.Notify | RegSAM.ReadControl;
            // NonVolatile makes the key persist across restarts; RegCreateKeyEx opens the key
            // instead when it already exists.
            RegOption options = RegOption.NonVolatile;
            UIntPtr securityAttributes = System.UIntPtr.Zero;
            RegResult regResult = RegResult.CreatedNewKey;
            SafeRegistryHandle result = null;
            int error = Win32.RegCreateKeyEx(this.hkey, subkey, 0, null, options, regSam, securityAttributes, out result, out regResult);
            if (error == RETURN_SUCCESS && !(result.IsInvalid)) {
                // Example: under a key whose keyName is Root, CreateSubKey("Software\App") yields
                // Root\Software\App; an empty subkey keeps the parent's name.
                return new RegistryEx(result, true, false) {
                    keyName = subkey.Length == 0 ? this.keyName : this.keyName + "\\" + subkey
                };
            }
            if (error != RETURN_SUCCESS)
                ThrowWin32Error(error);

            // Reached only when the call reports success but hands back an invalid handle; the
            // caller then gets null instead of an exception.
            return null;
        }
        /// <summary>
        /// 指定されたサブキーを削除します。
        /// サブキイはサブサブキーを含んではならない。
        /// </summary>
        /// <param name="subkey">削除するキーの名前。</param>
        public void DeleteSubKey(string subkey) {
            InternalDeleteSubKey(subkey);
        }
        /// <summary>
        /// 指定されたサブキー、およびすべての子サブキーを再帰的に削除します。
        /// </summary>
        /// <param name="subkey">削除するキーの名前。</param>
        public void DeleteSubKeyTree(string subkey) {
            // Unlike DeleteSubKey, this removes all children first; a subkey that does not exist
            // is ignored without error.
            InternalDeleteSubKeyTree(subkey);
        }
        /// <summary>
        /// このキー内の指定された値を削除します。
        /// </summary>
        /// <param name="name">削除する値の名前。</param>
        public void DeleteValue(string name) {
            if (name == null) {
                throw new ArgumentNullException("name");
            }
            int error = Win32.RegDeleteValue(this.hkey, name);
            switch (error) {
                case RETURN_SUCCESS:

                // RETURN_SUCCESS falls through to this case, so deleting a value that does not
                // exist counts as success.
                case ERROR_FILE_NOT_FOUND:
                    break;
                default:
                    this.ThrowWin32Error(error);
                    break;
            }
        }
        /// <summary>
        /// 現在の Registry キーにあるサブキーの名前を配列へ取得します。
        /// </summary>
        /// <returns>現在の Registry キーのサブキー名を含む文字列配列、またはなし場合は空の配列。</returns>
        public string[] GetSubKeyNames() {
            List<string> retval = new List<string>();
            // Names are read into a 256-character buffer, which holds the 255-character key-name
            // limit plus the terminator.
            StringBuilder name = new StringBuilder(256);
            int state = 0;

            while (true) {
                int nameLength = name.Capacity;
                // state is the zero-based enumeration index; each successful call returns the
                // subkey at that position.
                int error = Win32.RegEnumKeyEx(hkey, state, name, out nameLength, null, null, null, null);

                // キーを全て列挙した時点で ERROR_NO_MORE_ITEMS が返される。
                if (error == ERROR_NO_MORE_ITEMS)
                    break;

                if (error != RETURN_SUCCESS) {
                    ThrowWin32Error(error);
                }

                // The name is copied out at once because the same builder is reused for the next
                // index.
                retval.Add(name.ToString());

                state++;
            }

            // An empty array comes back when the key has no subkeys, because the first call
            // already yields ERROR_NO_MORE_ITEMS.
            return retval.ToArray();
        }

        /// <summary>
        /// 現在の Registry キーにある、指定された値を取得します。
        /// </summary>
        /// <param name="name">値を取得する名前</param>
        /// <returns>要求された値、または名前が存在しないと null</returns>
        public object GetValue(string name) {
            // A value that does not exist therefore returns null.
            return GetValue(name, null);
        }
        /// <summary>
        /// 現在のリポジトリ キーにある、指定された値を取得します。値が存在しない場合は既定値を返します。
        /// </summary>
        /// <param name="name">値を取得する名前</param>
        /// <param name="defaultValue">指定された名前が存在しない場合は、返される値</param>
        /// <returns></returns>
        public object GetValue(string name, object defaultValue) {
            // Passes DoNotExpandEnvironmentNames, so both shorter overloads return %VAR%
            // references exactly as stored.
            return GetValue(name, defaultValue, RegistryValueOptions.DoNotExpandEnvironmentNames);
        }
        /// <summary>
        /// 現在のレジストリキーにある、指定されたオプションを使用して、指定された値を取得します。値が存在しない場合は既定値を返します。
        /// </summary>
        /// <param name="name">値を取得する名前</param>
        /// <param name="defaultValue">指定された名前が存在しない場合は、返される値</param>
        /// <returns></returns>
        public object GetValue(string name, object defaultValue, RegistryValueOptions options) {
            RegistryValueKind kind = RegistryValueKind.Unknown;

            // The first query passes no buffer; it only reports the value's kind and its size in
            // bytes into kind and dataSize.
            int dataSize = 0;

            // サイズ要求
            int error = Win32.RegQueryValueEx(this.hkey, name, null, ref kind, null, ref dataSize);

            // This branch runs only when the size probe returns ERROR_MORE_DATA but leaves
            // dataSize at zero; the value is then read as raw bytes, whatever its kind.
            if (error == ERROR_MORE_DATA && dataSize == 0) {

                // バッファを用意する
                int bufferSize = 0x1000;
                byte[] rawData;
                // Retries with a buffer that doubles each time, 4096, 8192, 16384 bytes and so on,
                // until the data fits or a different error comes back.
                do {
                    rawData = new byte[bufferSize];
                    dataSize = bufferSize;
                    error = Win32.RegQueryValueEx(this.hkey, name, null, ref kind, rawData, ref dataSize);
                    bufferSize *= 2;
                } while (error == ERROR_MORE_DATA);

                if (error != RETURN_SUCCESS) {
                    ThrowWin32Error(error);
                }

                // The array keeps the full buffer length, so any bytes past the final dataSize
                // stay zero.
                return rawData;
            }

            // RETURN_SUCCESS falls through into the ERROR_MORE_DATA case; any other code, such as
            // one for a missing value, skips the switch and returns defaultValue.
            switch (error) {
                case RETURN_SUCCESS:

                case ERROR_MORE_DATA:
                    switch (kind) {
                        case RegistryValueKind.String:
                        case RegistryValueKind.ExpandString:
                            // dataSize counts bytes, so a capacity of dataSize characters is at
                            // least what the string needs.
                            StringBuilder sb = new StringBuilder(dataSize);
                            error = Win32.RegQueryValueEx(this.hkey, name, null, ref kind, sb, ref dataSize);
                            // Expansion happens only for ExpandString values, and only when the
                            // caller's options leave out DoNotExpandEnvironmentNames.
                            if (kind == RegistryValueKind.ExpandString && (options & RegistryValueOptions.DoNotExpandEnvironmentNames) == 0) {
                                return Environment.ExpandEnvironmentVariables(sb.ToString());
                            }
                            return sb.ToString();
                        case RegistryValueKind.MultiString:
                            // The char buffer is sized by the byte count, which is twice the
                            // number of characters; only the first dataSize / 2 characters are
                            // parsed.
                            char[] buffer = new char[dataSize];
                            error = Win32.RegQueryValueEx(this.hkey, name, null, ref kind, buffer, ref dataSize);
                            List<string> strings = new List<string>();
                            int startIndex = 0;
                            // Each '\0' ends one entry, and two in a row produce an empty string.
                            // dataSize はバイト数なので、文字数はその半分。
                            while (startIndex < dataSize / 2) {
                                // idx is the number of characters that remain to be searched from
                                // startIndex.
                                int idx = dataSize / 2 - startIndex;
                                // Example: the characters a, b, NUL, c, NUL, NUL with dataSize 12
                                // give "ab" (NUL at 2, next start 3), then "c" (NUL at 4, start
                                // 5), then an empty entry (NUL at 5, start 6), and the loop stops
                                // with three strings.
                                int nextIndex = Array.FindIndex<char>(buffer, startIndex, idx, (c) => (c == '\0'));
                                if (nextIndex == startIndex) {
                                    strings.Add(string.Empty);
                                }
                                else {
                                    strings.Add(new string(buffer, startIndex, nextIndex - startIndex));
                                }
                                // '\0' の次から始める。
                                startIndex = (nextIndex + 1);
                            }

                            return strings.ToArray();
                        case RegistryValueKind.Binary:
                            // Binary data comes back in an array of exactly dataSize bytes.
                            byte[] rawData = new byte[dataSize];
                            error = Win32.RegQueryValueEx(this.hkey, name, null, ref kind, rawData, ref dataSize);
                            return rawData;
                        // A DWord comes back boxed as int, and a QWord as long.
                        case RegistryValueKind.DWord:
                            int dword = 0;
                            error = Win32.RegQueryValueEx(this.hkey, name, null, ref kind, ref dword, ref dataSize);
                            return dword;
                        case RegistryValueKind.QWord:
                            long qword = 0L;
                            error = Win32.RegQueryValueEx(this.hkey, name, null, ref kind, ref qword, ref dataSize);
                            return qword;
                        // Other kinds, such as None or kinds outside the enum, leave the switch
                        // and yield defaultValue.
                        default:
                            break;
                    }
                    break;
            }
            return defaultValue;
        }
        /// <summary>
        /// 指定した値のレジストリ データ型を取得します。
        /// </summary>
        /// <param name="name">取得する値の名前</param>
        /// <returns></returns>
        public RegistryValueKind GetValueKind(string name) {
            RegistryValueKind type = RegistryValueKind.Unknown;
            int dataSize = 0;

            // Any failure, including a value that does not exist, is thrown instead of being
            // reported as Unknown.
            int error = Win32.RegQueryValueEx(this.hkey, name, null, ref type, null, ref dataSize);
            if (error != RETURN_SUCCESS) {
                ThrowWin32Error(error);
            }

            // A kind number that RegistryValueKind does not define is reported as Unknown.
            if (!Enum.IsDefined(typeof(RegistryValueKind), type)) {
                return RegistryValueKind.Unknown;
            }

            return type;
        }

        /// <summary>
        /// 指定された名前の値を設定します。値が既に存在する場合は、その値で上書きされます。
        /// </summary>
        /// <param name="name">保存する値の名前</param>
        /// <param name="value">保存するデータ</param>
        public void SetValue(string name, object value) {
            // Unknown lets CalculateValueKind choose the kind from the value's runtime type.
            this.SetValue(name, value, RegistryValueKind.Unknown);
        }
        /// <summary>
        /// 指定された名前と配置データの種類の値を設定します。
        /// </summary>
        /// <param name="name">保存する値の名前</param>
        /// <param name="value">保存するデータ</param>
        /// <param name="valueKind">データの記憶に使用するレジストリデータの型</param>
        public void SetValue(string name, object value, RegistryValueKind valueKind) {
            // A null name is allowed and, as in the native API, writes the key's default value.
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            // Unlike key names, the 255-character limit here applies to the whole value name, not
            // to backslash-separated parts.
            if (name != null && RegistryEx.MaxKeyLength < name.Length) {
                throw new ArgumentException("Invalid value name.", "name");
            }
            // Rejects numbers outside the enum before the kind is inferred or used.
            if (!Enum.IsDefined(typeof(RegistryValueKind), valueKind)) {
                throw new ArgumentOutOfRangeException("valueKind");
            }
            if (valueKind == RegistryValueKind.Unknown) {
                // 自動判断
                valueKind = this.CalculateValueKind(value);
            }

            int error = 0;
            try {
                switch (valueKind) {
                    case RegistryValueKind.ExpandString:
                    case RegistryValueKind.String:
                        string data = value.ToString();
                        // The byte count includes the terminator: "abc" gives 3 * 2 + 2 = 8 bytes
                        // of UTF-16.
                        error = Win32.RegSetValueEx(this.hkey, name, 0, valueKind, data, (data.Length * 2) + 2);
                        break;
                    case RegistryValueKind.MultiString:
                        // CalculateValueKind sends string[] values to this case, so they throw
                        // NotSupportedException, which the catch below rethrows unchanged.
                        throw new NotSupportedException();

                    case RegistryValueKind.Binary:
                        // A value that is not a byte[] throws InvalidCastException here, and the
                        // catch below turns that into an ArgumentException.
                        byte[] values = (byte[])value;
                        error = Win32.RegSetValueEx(this.hkey, name, 0, valueKind, values, values.Length);
                        break;
                    case RegistryValueKind.DWord:
                        // Convert accepts any convertible value; for example, 3000000000L
                        // overflows Int32 and ends up as an ArgumentException.
                        int dword = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                        error = Win32.RegSetValueEx(this.hkey, name, 0, valueKind, ref dword, 4); // DWORD == int == 32bit
                        break;
                    case RegistryValueKind.QWord:
                        long qword = Convert.ToInt64(value, CultureInfo.InvariantCulture);
                        error = Win32.RegSetValueEx(this.hkey, name, 0, valueKind, ref qword, 8); // QWORD == long == 64bit
                        break;
                    // Kinds such as None leave error at 0, so nothing is written and no exception
                    // is raised.
                    default:
                        break;
                }
            }
            catch (Exception e) {
                // Only conversion failures become ArgumentException, with the original exception
                // kept as the inner exception.
                if (e is OverflowException || e is InvalidCastException || e is InvalidOperationException || e is FormatException) {
                    // 値を valueKind に変換できない。
                    throw new ArgumentException("Invalid value kind.", e);
                }
                else {
                    // Convert.To<type> が実装している範囲の例外以外はそのまま再スローする。
                    throw;
                }
            }

            // The native error code is stored as the IOException's HResult.
            if (error != RETURN_SUCCESS) {
                throw new IOException("Cannot set registry value.", error);
            }
        }
        /// <summary>
        /// 名前で指定されたサブキーを、読み取り専用アクセスで取得します。
        /// </summary>
        /// <param name="name">開くサブキーの名前またはパス。</param>
        /// <returns></returns>
        public RegistryEx OpenSubKey(string name) {
            // With zero extra rights the key is opened with Read only, so the returned instance is
            // marked not writable.
            return OpenSubKey(name, (RegSAM)0);
        }
        /// <summary>
        /// 名前で指定されたサブキーを読み取り/書き込みアクセスで取得します。
        /// </summary>
        /// <param name="name">開くサブキーの名前またはパス。</param>
        /// <param name="writable">現在のサブキーを書き込みアクセスで取得できる場合は true、読み取り専用アクセスだけが必要な場合は false。</param>
        /// <returns></returns>
        public RegistryEx OpenSubKey(string name, bool writable) {
            // writable adds Write, CreateSubKey and SetValue to the Read right that the next
            // overload adds.
            RegSAM rights = (writable) ? (RegSAM.Write | RegSAM.CreateSubKey | RegSAM.SetValue) : (RegSAM)0;
            return OpenSubKey(name, rights);
        }
        /// <summary>
        /// 指定されたアクセスをリクエストして、名前で指定されたサブキーの RegistryEx を取得します。
        /// </summary>
        /// <param name="name">開くサブキーの名前またはパス。</param>
        /// <param name="regSam">必要なセキュリティ アクセスを定義する値。</param>
        /// <returns></returns>
        public RegistryEx OpenSubKey(string name, RegSAM regSam) {
            ValidateKeyName(name);
            // Read is always requested along with the caller's rights.
            regSam = regSam | RegSAM.Read;
            int options = 0; // reserved & unused.
            SafeRegistryHandle key = null;
            // Unlike CreateSubKey, any failure here, including a missing key or denied access,
            // returns null instead of throwing.
            int error = Win32.RegOpenKeyEx(this.hkey, name, options, regSam, out key);
            if (error == RETURN_SUCCESS && !(key.IsInvalid)) {
                // The key counts as writable only when every bit of RegSAM.Write is in the final
                // rights.
                var writable = (regSam & RegSAM.Write) == RegSAM.Write;
                return new RegistryEx(key, writable, false) {
                    keyName = this.keyName + "\\" + name,
                };
            }
            return null;
        }

        /// <summary>
        /// 指定した Microsoft.Win32.RegistryKey の配下にあるすべてのレジストリキーを、
        /// 現在の RegistryKey にコピーします。
        /// </summary>
        /// <param name="key">コピー元のキー</param>
        public void CopySubKeyTreeFrom(Microsoft.Win32.RegistryKey key) {
            if (key == null)
                throw new ArgumentNullException("key");

            // Copies into this key; CreateSubKey opens subkeys that already exist, and SetValue
            // overwrites existing values.
            CopySubKeyTreeInternal(key, this);
        }

        RegistryValueKind CalculateValueKind(object value) {
            // Only a boxed int maps to DWord; other numeric types fall through to String, so 5L is
            // stored as the string "5".
            if (value is int) {
                return RegistryValueKind.DWord;
            }
            else if (value is Array) {
                if (value is byte[]) {
                    return RegistryValueKind.Binary;
                }
                else if (value is string[]) {
                    return RegistryValueKind.MultiString;
                }
                // Arrays other than byte[] and string[], such as int[], throw.
                throw new ArgumentException("Invalid value type.");
            }

            return RegistryValueKind.String;
        }

        /// <summary>
        /// Applied to each path segment in ValidateKeyName and to whole value names in SetValue.
        /// </summary>
        const int MaxKeyLength = 255;

        /// <summary>
        /// Standard Win32 error codes, compared against the native return values.
        /// </summary>
        const int RETURN_SUCCESS = 0;
        const int ERROR_FILE_NOT_FOUND = 2;
        const int ERROR_INVALID_HANDLE = 6;
        const int ERROR_MORE_DATA = 234;
        const int ERROR_NO_MORE_ITEMS = 259;

        /// <summary>
        /// FormatMessage flags: take the message from the system table and leave insert sequences
        /// unexpanded.
        /// </summary>
        const int FORMAT_MESSAGE_IGNORE_INSERTS = 0x200;
        const int FORMAT_MESSAGE_FROM_SYSTEM = 0x1000;
        const int FORMAT_MESSAGE_ARGUMENT_ARRAY = 0x2000;

        /// <summary>
        /// 指定されたデータの配列が有効であるかどうかを確認します。
        /// 指定されたデータがレジストリキーとして不正な場合に、例外をスローします。
        /// </summary>
        /// <param name="name"></param>
        void ValidateKeyName(string name) {
            if (name == null) {
                throw new ArgumentNullException("name");
            }
            // Example: Software\App splits into two segments, and each is checked against the
            // 255-character limit.
            string[] parts = name.Split(new char[] { '\\' });
            if (Array.Exists<string>(parts, (s) => (MaxKeyLength < s.Length))) {
                throw new ArgumentException("Invalid key name.", "name");
            }
        }

        void ThrowWin32Error(int errorCode) {
            System.Text.StringBuilder lpBuffer = new System.Text.StringBuilder(512);

            // Asks the system for the message text of errorCode in the default language, written
            // into a 512-character buffer.
            int result = Win32.FormatMessage(FORMAT_MESSAGE_ARGUMENT_ARRAY | FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS, IntPtr.Zero, errorCode, 0, lpBuffer, lpBuffer.Capacity, IntPtr.Zero);

            string message;
            // FormatMessage returns the number of characters written, so 0 means no message was
            // found.
            if (result != 0) {
                message = lpBuffer.ToString();
            }
            else {
                message = "Unknown error.";
            }

            switch (errorCode) {
                // The invalid handle is marked invalid and dropped, so a later Close does not try
                // to release it; the method still throws IOException below.
                case ERROR_INVALID_HANDLE:
                    if (this.hkey != null) {
                        this.hkey.SetHandleAsInvalid();
                    }
                    this.hkey = null;
                    break;

                // ERROR_ACCESS_DENIED is thrown as UnauthorizedAccessException rather than IOException.
                case 5:
                    throw new UnauthorizedAccessException(message);
            }
            // Every path through this method ends in an exception, so callers can treat it as
            // never returning.
            throw new System.IO.IOException(message, errorCode);
        }

        void InternalDeleteSubKey(string subkey) {
            // RegDeleteKey removes only a key that has no subkeys, which is why
            // InternalDeleteSubKeyTree empties the key first.
            int error = Win32.RegDeleteKey(hkey, subkey);
            switch (error) {
                case RETURN_SUCCESS:

                case ERROR_FILE_NOT_FOUND:
                    // ERROR_FILE_NOT_FOUND では、2 が返る。
                    break;

                default:
                    this.ThrowWin32Error(error);
                    break;
            }
        }
        /// <summary>
        /// 指定されたサブキー、およびすべての子サブキーを再帰的に削除します。
        /// </summary>
        /// <param name="subkey">削除するキーの名前</param>
        void InternalDeleteSubKeyTree(string subkey) {
            // Opened read-only, which is enough to enumerate children; when the subkey is missing,
            // OpenSubKey returns null and nothing happens.
            RegistryEx reg = this.OpenSubKey(subkey);
            if (reg != null) {
                try {
                    // All child names are collected before anything is deleted, so removing
                    // children cannot shift the enumeration indexes.
                    string[] names = reg.GetSubKeyNames();
                    foreach (var name in names) {
                        // The recursion is depth-first: for A containing B containing C, C is
                        // deleted first, then B, then A.
                        reg.InternalDeleteSubKeyTree(name);
                    }
                }
                finally {
                    // The handle is closed before the key itself is deleted, even when deleting a
                    // child throws.
                    reg.Close();
                }
                // this.DeleteSubKey(subkey) は再帰的に削除できないので削除してから除去する。
                this.InternalDeleteSubKey(subkey);
            }

        }
        void CopySubKeyTreeInternal(Microsoft.Win32.RegistryKey from, RegistryEx to) {
            {
                // Subkeys are copied first, recursively, and this key's values after them.
                foreach (var subkey in from.GetSubKeyNames()) {
                    // Both handles are disposed as soon as each child is copied, so each level
                    // keeps at most one pair open at a time.
                    using (Microsoft.Win32.RegistryKey fromsub = from.OpenSubKey(subkey)) {
                        using (RegistryEx tosub = to.CreateSubKey(subkey)) {
                            CopySubKeyTreeInternal(fromsub, tosub);
                        }
                    }
                }
            }
            {
                object value;
                RegistryValueKind valueKind;
                foreach (var name in from.GetValueNames()) {
                    // Values are read without expansion and written back with the source kind, so
                    // ExpandString data stays unexpanded; a MultiString value makes SetValue throw
                    // NotSupportedException.
                    value = from.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                    valueKind = from.GetValueKind(name);
                    to.SetValue(name, value, valueKind);
                }
            }
        }
    }
}
