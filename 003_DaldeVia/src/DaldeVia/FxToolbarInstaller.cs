/*
 * Registers and removes the toolbar's machine-wide and per-user setup during installer runs. On
 * commit it does five things: it registers the executing assembly for COM with its file location,
 * and writes Internet Explorer elevation-policy keys for the two assemblies FxSvcCore points to.
 * It also records the installer's product code under a machine key, adjusts Internet Explorer
 * settings in every loaded user hive, and queues native-image generation for this assembly.
 * Rollback and uninstall both go through UninstallInternalNoThrow, which attempts each undo step
 * even after another one fails. Uninstall then reports the first failure, while rollback discards
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using SolraDex;
using BandObjectsLib;


namespace DaldeVia
{
    /// <summary>
    /// RunInstaller(true) lets installer tools such as InstallUtil or a setup project's custom
    /// actions find and run this class; ComVisible(false) keeps it out of the COM registration that
    /// RegisterAssembly performs on this same assembly.
    /// </summary>
    [RunInstaller(true)]
    [ComVisible(false)]
    public class FxToolbarInstaller : Installer
    {
        /// <summary>
        /// Machine-wide key; RegisterElevationPolicy adds one child per assembly, named by its
        /// braced COM GUID, in the 32-bit view and, on a 64-bit OS, in the 64-bit view too.
        /// </summary>
        private const string REG_ElevationPolicy = @"SOFTWARE\Microsoft\Internet Explorer\Low Rights\ElevationPolicy";
        /// <summary>
        /// Opened relative to each user hive rather than HKEY_LOCAL_MACHINE; the toolbar's braced
        /// CLSID names the child whose Flags value InitializeRegistryUser sets.
        /// </summary>
        private const string REG_ExtSettings = @"Software\Microsoft\Windows\CurrentVersion\Ext\Settings";
        private const string REG_LMConfigRoot = @"SOFTWARE\ZENMELIO";
        /// <summary>
        /// Must stay a descendant of REG_LMConfigRoot: RegDeleteSubKeyTreeIfEmpty rejects any other
        /// pairing and climbs from this key up to that one by trimming path segments.
        /// </summary>
        private const string REG_LMConfig = @"SOFTWARE\ZENMELIO\DaldeVia";

        // IE の Extension
        // http://msdn.microsoft.com/ja-jp/library/ms688226%28VS.85%29.aspx
        private const Int32 ExtSettings_Flags_Enabled = 0;

        /// <summary>
        /// Created by InitializeComponent and released only in Dispose; nothing is added to it
        /// here.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        public FxToolbarInstaller()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs after the install transaction has committed. The steps run in sequence without
        /// their own try blocks, so an exception in one leaves the later steps undone and
        /// propagates out of the commit.
        /// </summary>
        protected override void OnCommitted(IDictionary savedState)
        {
            base.OnCommitted(savedState);
            RegisterAssembly();
            RegisterElevationPolicy();
            RegisterConfig();
            InitializeRegistry();
            InstallNativeImageCache();
        }

        /// <summary>
        /// The collected exceptions are discarded, so a failing undo step never stops the rollback
        /// from finishing.
        /// </summary>
        protected override void OnAfterRollback(IDictionary savedState)
        {
            base.OnAfterRollback(savedState);
            UninstallInternalNoThrow();
        }

        protected override void OnAfterUninstall(IDictionary savedState)
        {
            base.OnAfterUninstall(savedState);

            // アンインストール処理実行、発生した例外を返してもらう
            Exception[] exceptions = UninstallInternalNoThrow();

            // 例外が 1 件でも発生していれば最初の１件目を再スローして旨く行かなかった旨をユーザーに伝える
            if (0 < exceptions.Length)
            {
                // All four undo steps have already been attempted by now; only the first
                // exception's message reaches the user, wrapped as InstallException, and any later
                // ones are dropped.
                throw new InstallException(exceptions[0].Message, exceptions[0]);
            }
        }

        /// <summary>
        /// Shared by register and unregister so the same two assemblies are added and removed.
        /// LoadFile throws when either file is missing, which ends that elevation step before any
        /// key is touched.
        /// </summary>
        private Assembly[] GetElevationTargetAssemblies()
        {
            return new Assembly[] {
                Assembly.LoadFile(FxSvcCore.FxServerFilePath),
                Assembly.LoadFile(FxSvcCore.UninstallerFilePath)
            };
        }

        /// <summary>
        /// Each RegSAM selects a registry view for RegistryEx; on a 64-bit OS the policy goes into
        /// both views so processes of either bitness can read it.
        /// </summary>
        private RegSAM[] GetTargetRegSAMs()
        {
            if (Win32.Is64BitOS())
            {
                // 64 bit OS の場合は両方に対して昇格ポリシー登録が必要
                return new RegSAM[] { RegSAM.WOW64_32Key, RegSAM.WOW64_64Key };
            }
            else
            {
                // 32 bit OS の場合は 32 bit キーだけ用意する
                return new RegSAM[] { RegSAM.WOW64_32Key };
            }
        }

        /// <summary>
        /// Reads the assembly-level GuidAttribute; with no such attribute attrs is empty and
        /// indexing it throws, which aborts the calling elevation step.
        /// </summary>
        private Guid GetAssemblyComGuid(Assembly assembly)
        {
            object[] attrs = assembly.GetCustomAttributes(typeof(GuidAttribute), false);
            // [ComVisible(true)] には [Guid] が必須と MSDN に書かれている
            return new Guid(((GuidAttribute)attrs[0]).Value);
        }

        /// <summary>
        /// Each step has its own try, so a failure in one still lets the later ones run; the array
        /// holds exceptions in step order and is empty when every step succeeds.
        /// </summary>
        private Exception[] UninstallInternalNoThrow()
        {
            List<Exception> exceptions = new List<Exception>();

            try
            {
                UnregisterAssembly();
            }
            catch (Exception e)
            {
                exceptions.Add(e);
            }

            try
            {
                UnregisterElevationPolicy();
            }
            catch (Exception e)
            {
                exceptions.Add(e);
            }

            try
            {
                UnregisterConfig();
            }
            catch (Exception e)
            {
                exceptions.Add(e);
            }

            try
            {
                UninstallNativeImageCache();
            }
            catch (Exception e)
            {
                exceptions.Add(e);
            }

            return exceptions.ToArray();
        }

        private void RegisterAssembly()
        {
            Assembly selfAsm = Assembly.GetExecutingAssembly();

            // アセンブリのバインディング
            RegistrationServices rs = new RegistrationServices();
            // SetCodeBase records the assembly's file location in the COM registration, so COM can
            // load it from the install directory.
            rs.RegisterAssembly(selfAsm, AssemblyRegistrationFlags.SetCodeBase);
        }

        private void UnregisterAssembly()
        {
            Assembly selfAsm = Assembly.GetExecutingAssembly();

            // アセンブリのアンバインド
            RegistrationServices rs = new RegistrationServices();
            // Removes the entries RegisterAssembly wrote for the same executing assembly.
            rs.UnregisterAssembly(selfAsm);
        }

        /// <summary>
        /// For every target assembly and every view it creates ElevationPolicy\{guid} and writes
        /// AppPath (the folder), AppName (the file name) and Policy as a DWORD. For example, an
        /// assembly at dir\app.exe gets AppPath "dir" and AppName "app.exe".
        /// </summary>
        private void RegisterElevationPolicy()
        {
            Assembly[] targetAssemblies = GetElevationTargetAssemblies();
            RegSAM[] targetRegSAMs = GetTargetRegSAMs();

            foreach (Assembly asm in targetAssemblies)
            {
                string clsidString = GetAssemblyComGuid(asm).ToString("B");
                string regPath = REG_ElevationPolicy + "\\" + clsidString;

                foreach (RegSAM regSAM in targetRegSAMs)
                {
                    using (RegistryEx rkSubKey = RegistryEx.LocalMachine.CreateSubKey(regPath, regSAM))
                    {
                        rkSubKey.SetValue("AppPath", Path.GetDirectoryName(asm.Location));
                        rkSubKey.SetValue("AppName", Path.GetFileName(asm.Location));
                        rkSubKey.SetValue("Policy", 3, Microsoft.Win32.RegistryValueKind.DWord);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the same {guid} subtrees RegisterElevationPolicy created. An exception on one
        /// assembly or view ends this step, leaving the remaining keys in place, and is collected
        /// by UninstallInternalNoThrow.
        /// </summary>
        private void UnregisterElevationPolicy()
        {
            Assembly[] targetAssemblies = GetElevationTargetAssemblies();
            RegSAM[] targetRegSAMs = GetTargetRegSAMs();

            foreach (Assembly asm in targetAssemblies)
            {
                string clsidString = GetAssemblyComGuid(asm).ToString("B");
                foreach (RegSAM regSAM in targetRegSAMs)
                {
                    using (RegistryEx rkLoPoRoot = RegistryEx.LocalMachine.OpenSubKey(REG_ElevationPolicy, regSAM))
                    {
                        rkLoPoRoot.DeleteSubKeyTree(clsidString);
                    }
                }
            }
        }

        /// <summary>ツールバー専用のローカルマシンコンフィグレーションの書き込みを行います</summary>
        private void RegisterConfig()
        {
            // The product code comes from the installer's context parameters, so the custom action
            // must be given productcode; the stored value marks which installation owns the config
            // key.
            string installedId = Context.Parameters["productcode"];

            using (RegistryKey rkLeaf = Registry.LocalMachine.CreateSubKey(REG_LMConfig))
            {
                // Passing false means no exception when the value does not exist yet, as on a
                // first install.
                rkLeaf.DeleteValue("Installed", false);
                rkLeaf.SetValue("Installed", installedId);
            }
        }

        /// <summary>ツールバー専用のローカルマシンコンフィグレーションを削除します</summary>
        private void UnregisterConfig()
        {
            string uninstalledId = Context.Parameters["productcode"];
            // Without a product code ownership cannot be checked, so the step fails before
            // touching the registry, and the empty-key cleanup at the end is skipped as well.
            if (string.IsNullOrEmpty(uninstalledId))
            {
                throw new InvalidOperationException("productcode not found.");
            }

            using (RegistryKey rkLeaf = Registry.LocalMachine.OpenSubKey(REG_LMConfig, true))
            {
                if (rkLeaf != null)
                {
                    // The "" default keeps ToLower from being called on null when the value is
                    // missing.
                    string installedId = (string)rkLeaf.GetValue("Installed", "");
                    // Case-insensitive, so {ABC} and {abc} match. The value is removed only when
                    // it belongs to the product being uninstalled, so a code written by a
                    // different installation stays in place.
                    if (installedId.ToLower() == uninstalledId.ToLower())
                    {
                        rkLeaf.DeleteValue("Installed", false);
                    }
                }
            }

            // 設定のレジストリキー及びにその親キーにサブキーもなにも
            // 無かった場合、削除を試みる
            // REG_LMConfig -> REG_LMConfigRoot
            RegDeleteSubKeyTreeIfEmpty(Registry.LocalMachine, REG_LMConfigRoot, REG_LMConfig);
        }

        /// <summary>BaseKey から見て leaf とそれ以降がサブキー・値ともに何も無かったら root まで削除する</summary>
        /// <param name="baseKey">Registry.CurrentUser 等</param>
        /// <param name="root">削除される最後のレジストリキー、必ず leaf から見てこれより上で一致している文字列である</param>
        /// <param name="leaf">削除されるのではないかと推測されるレジストリキー、必ず root 以降の位である</param>
        private void RegDeleteSubKeyTreeIfEmpty(RegistryKey baseKey, string root, string leaf)
        {
            if (baseKey == null)
            {
                throw new ArgumentNullException("baseKey");
            }
            // leaf + @"\\" appends two backslashes while root + @"\" appends one, so a leaf equal
            // to root passes, a leaf under root passes, and a sibling that only shares a prefix
            // fails. Example: root A\B with leaf A\B\C passes; leaf A\BC fails because "A\BC\\"
            // does not start with "A\B\".
            if (string.IsNullOrEmpty(root) || string.IsNullOrEmpty(leaf) || !(leaf + @"\\").StartsWith(root + @"\"))
            {
                throw new ArgumentException("Require 'leaf' starts with 'root'.");
            }

            // 変則 do-while: 中で確認し root に達した時には break、か while で抜ける

            while (true)
            {
                // leaf に指定されたキーが不要であることを確認する
                using (RegistryKey rkLeaf = baseKey.OpenSubKey(leaf))
                {
                    // 下に何か残ってるっぽければすぐに中止
                    if (rkLeaf != null &&
                        (0 < rkLeaf.SubKeyCount || 0 < rkLeaf.ValueCount))
                    {
                        // A key that still has values or subkeys keeps every ancestor non-empty
                        // too, so the whole climb stops here. A missing key (null) counts as empty
                        // and goes on to the delete, which with false does not throw.
                        return;
                    }
                }

                // 確認できたところで leaf キーの消去
                baseKey.DeleteSubKey(leaf, false);

                // root まで消したところで終了
                if (root == leaf)
                {
                    // Trace with the values from UnregisterConfig: the first pass deletes
                    // SOFTWARE\ZENMELIO\DaldeVia, and leaf is then cut at its last backslash to
                    // SOFTWARE\ZENMELIO. The second pass deletes that key if it is empty, and the
                    // loop stops here because leaf now equals root.
                    break;
                }

                // root まで到達しなかったので leaf を１段繰り上げて while で再挑戦
                leaf = leaf.Remove(leaf.LastIndexOf('\\'));
            }
        }

        /// <summary>ユーザーごとに書き込まれているレジストリに IE の設定を書き込みます</summary>
        private void InitializeRegistry()
        {
            // HKEY_USERS lists only the hives currently loaded, so users who are not logged on are
            // not updated; hives lacking the subkeys used below are passed over by the null
            // checks.
            string[] userSids = Registry.Users.GetSubKeyNames();
            foreach (string userSid in userSids)
            {
                using (RegistryKey rkUser = Registry.Users.OpenSubKey(userSid))
                {
                    if (rkUser != null)
                    {
                        InitializeRegistryUser(rkUser);
                    }
                }
            }
        }

        /// <summary>ユーザーのレジストリルートキーを指定して設定をする</summary>
        /// <param name="rkUser">HKEY_CURRENT_USER や HKEY_USERS\{SID} か Registry.CurrentUser や Regisitry.Users.OpenSubKey で開いたもの。</param>
        private void InitializeRegistryUser(RegistryKey rkUser)
        {
            // The key named by Preferences.BaseKey, relative to the user root; its Hidden value is
            // removed when present, and nothing happens when the key or the value is missing.
            string BHOkey = Preferences.BaseKey;
            using (RegistryKey rkBHO = rkUser.OpenSubKey(BHOkey, true))
            {
                if (rkBHO != null)
                {
                    rkBHO.DeleteValue("Hidden", false);
                }
            }

            // GUID of the FxToolbar type in braced "B" form, the same form used for the
            // elevation-policy key names.
            string toolbarClsid = typeof(FxToolbar).GUID.ToString("B");
            string CSAToolbarKey = REG_ExtSettings + "\\" + toolbarClsid;
            // Only an already existing settings key is changed; none is created for a user who has
            // none.
            using (RegistryKey rkCSA = rkUser.OpenSubKey(CSAToolbarKey, true))
            {
                if (rkCSA != null)
                    rkCSA.SetValue("Flags", ExtSettings_Flags_Enabled, RegistryValueKind.DWord);
            }
        }

        /// <summary>インストール、あるいはアンインストールしようとするターゲットを NGEN のパスで列挙して返す</summary>
        /// <returns>NGEN の処理を行う必要があるアセンブリの絶対パス配列</returns>
        private string[] GetNativeImageCacheTargets()
        {
            // Only this installer's own assembly is compiled to a native image.
            return new string[] { Assembly.GetExecutingAssembly().Location };
        }

        /// <summary>対象アセンブリの NGEN をキューに登録します</summary>
        private void InstallNativeImageCache()
        {
            string[] targetFilePaths = GetNativeImageCacheTargets();
            // Install passes false so a missing file throws, while uninstall passes true so a file
            // that is already gone is skipped.
            RunNgen(NgenCommand.Install, targetFilePaths, false);
        }

        /// <summary>NGEN されているアセンブリの NGEN キャッシュを削除します</summary>
        private void UninstallNativeImageCache()
        {
            string[] targetFilePaths = GetNativeImageCacheTargets();
            RunNgen(NgenCommand.Uninstall, targetFilePaths, true);
        }

        /// <summary>Ngen を使った NGEN キャッシュの管理（先行起動イメージ機能）を行う</summary>
        /// <param name="command">キャッシュのインスコ / アンインスコ</param>
        /// <param name="targets">コマンドを適用するファイルのパス</param>
        /// <param name="skipNotFoundFile">targets に指定したファイルが見つからない場合は例外の代わりにスキップするかどうか</param>
        private void RunNgen(NgenCommand command, IEnumerable<string> targets, bool skipNotFoundFile)
        {
            // 引数判定 begin
            if (!Enum.IsDefined(typeof(NgenCommand), command))
            {
                // This also rejects integers cast to NgenCommand that name neither member.
                throw new ArgumentOutOfRangeException("command");
            }

            if (targets == null)
            {
                throw new ArgumentNullException("targets");
            }
            // 引数判定 end

            // NGEN の場所を探る
            string ngenPath = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "ngen.exe");

            // ngen が無ければ関数を無視
            if (!File.Exists(ngenPath))
            {
                // Without ngen.exe in the running runtime's folder, the whole step is skipped
                // without error.
                return;
            }

            // NGEN と IL のコンパイルを抑止する
            // http://msdn.microsoft.com/ja-jp/library/ms188540%28VS.90%29.aspx
            RunNgenInternal(ngenPath, "queue pause");

            // ターゲットのリスト見て回って一つづつ install する。
            // NGEN API の特徴で、ペンディングキューに積んでバックグラウンドプロセスの処理を手動
            // で呼び出す設定があるので、それで並行 NGEN を防ぐ。
            // http://msdn.microsoft.com/ja-jp/library/ab2b995b%28VS.90%29.aspx
            foreach (string target in targets)
            {
                if (!File.Exists(target))
                {
                    if (!skipNotFoundFile)
                    {
                        throw new FileNotFoundException("Ngen target not found.", target);
                    }
                    else
                    {
                        continue;
                    }
                }

                // インストール コマンド
                if (command == NgenCommand.Install)
                {
                    // http://msdn.microsoft.com/ja-jp/library/6t9t5wcf(v=VS.80).aspx
                    // queue の 2（CPU の負荷が低いときに実行、低使用率の NGEN 対象ファイル向け）を指定する
                    RunNgenInternal(ngenPath, "install \"" + target + "\" /queue:2");
                }
                // アンインストール コマンド
                else
                {
                    // Uninstall removes the native image directly; no update pass follows it.
                    RunNgenInternal(ngenPath, "uninstall \"" + target + "\"");
                }
            }

            // インストール コマンド
            if (command == NgenCommand.Install)
            {
                // queue に応じたターゲットの NGEN 先行イメージ作成処理を行う（ペンディングキューを整理し）
                RunNgenInternal(ngenPath, "update /queue");
            }

            // NGEN のキューを再開する
            RunNgenInternal(ngenPath, "queue continue");
        }

        /// <summary>NGEN の呼び出しを行う</summary>
        /// <param name="ngenPath">ngen.exe への絶対パス</param>
        /// <param name="args">NGEN のモード（ペンディングキューの設定等）とターゲット</param>
        private void RunNgenInternal(string ngenPath, string args)
        {
            // WaitForExit makes each ngen call finish before the next one starts, so pause, the
            // per-file commands, update and continue take effect in that order. The exit code is
            // not read, so a failing ngen command raises nothing here.
            Process ps = new Process();
            ps.StartInfo.FileName = ngenPath;
            ps.StartInfo.Arguments = args;
            ps.StartInfo.UseShellExecute = false;
            ps.StartInfo.ErrorDialog = false;
            ps.StartInfo.CreateNoWindow = true;
            ps.Start();
            ps.WaitForExit();
            ps.Close();
        }

        /// <summary>
        /// The two modes RunNgen accepts; RunNgen rejects any other value.
        /// </summary>
        private enum NgenCommand
        {
            Install,
            Uninstall
        }

    }
}
