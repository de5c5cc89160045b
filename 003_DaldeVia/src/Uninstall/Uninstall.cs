/*
 * Reads the product code from the "Installed" value under an HKLM key and hands it to msiexec /x
 * to remove the product. If the key or value is missing or empty, it shows a notice and exits
 * instead.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Uninstall
{
    /// <summary>
    /// ツールバーのアンインストーラー。インストーラーが記録したプロダクトコードを Windows インストーラーに渡して
    /// 製品を削除します。
    /// </summary>
    internal static class Program
    {
        /// <summary>FxToolbarInstaller がプロダクトコードを書き込むキー</summary>
        private const string REG_LMConfig = @"SOFTWARE\ZENMELIO\DaldeVia";

        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();

            string productCode = null;
            // Opens the key read-only; OpenSubKey returns null if the key does not exist.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REG_LMConfig))
            {
                if (key != null)
                {
                    // A value that is not a string yields null.
                    productCode = key.GetValue("Installed") as string;
                }
            }

            if (string.IsNullOrEmpty(productCode))
            {
                MessageBox.Show("FX ツールバーはインストールされていません。", "アンインストール",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Returns right away; this program exits without waiting for msiexec.
            Process.Start("msiexec.exe", "/x " + productCode);
        }
    }
}
