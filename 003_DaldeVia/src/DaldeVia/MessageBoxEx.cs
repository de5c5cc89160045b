/*
 * Shows a standard message box, optionally with the UAC shield on its Yes button. For the shield,
 * it installs a CBT hook on the current thread for the length of MessageBox.Show. When the box
 * activates, the hook finds the Yes button by its ID and sends it BCM_SETSHIELD. The finally block
 * removes the hook and keeps the delegate reachable until then.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DaldeVia
{
    /// <summary>
    /// MessageBoxEx の「はい」ボタンに付ける印
    /// </summary>
    internal enum MessageBoxElevationButton
    {
        None,
        /// <summary>管理者権限が必要なことを示す盾のアイコン (UAC のある Windows だけ)</summary>
        ShowUAC,
    }

    /// <summary>
    /// 「はい」ボタンに UAC の盾を付けられるメッセージボックス
    /// </summary>
    internal static class MessageBoxEx
    {
        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        private const int WH_CBT = 5;
        private const int HCBT_ACTIVATE = 5;
        private const int IDYES = 6;
        /// <summary>
        /// A nonzero lParam turns the shield on.
        /// </summary>
        private const int BCM_SETSHIELD = 0x160C;

        /// <summary>
        /// Takes no default-button or shield argument.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
            MessageBoxDefaultButton defaultButton, MessageBoxElevationButton elevationButton)
        {
            // UAC は Windows Vista (6.0) 以降
            OperatingSystem os = Environment.OSVersion;
            // Falls back to a plain box if no shield is requested, the platform is not NT, or the
            // major version is below 6, so version 5.1 gets no shield.
            if (elevationButton != MessageBoxElevationButton.ShowUAC || os.Platform != PlatformID.Win32NT || os.Version.Major < 6)
            {
                return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
            }

            // メッセージボックスが開いたところで「はい」ボタンに盾を付ける
            HookProc hookProc = (nCode, wParam, lParam) =>
            {
                // On HCBT_ACTIVATE, wParam is the window being activated. GetDlgItem returns zero
                // for any window without an IDYES child, so other windows are left alone.
                if (nCode == HCBT_ACTIVATE)
                {
                    IntPtr yesButton = GetDlgItem(wParam, IDYES);
                    if (yesButton != IntPtr.Zero)
                    {
                        SendMessage(yesButton, BCM_SETSHIELD, IntPtr.Zero, (IntPtr)1);
                    }
                }
                // Passes every event down the hook chain so other hooks still see it.
                return CallNextHookEx(IntPtr.Zero, nCode, wParam, lParam);
            };
            // A zero module with this thread's ID hooks only this thread. If the call fails, hook
            // is zero and the box simply appears without a shield.
            IntPtr hook = SetWindowsHookEx(WH_CBT, hookProc, IntPtr.Zero, GetCurrentThreadId());
            try
            {
                return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
            }
            finally
            {
                UnhookWindowsHookEx(hook);
                // Keeps the delegate alive until after unhooking, because native code holds a
                // pointer to it and would call into a collected delegate otherwise.
                GC.KeepAlive(hookProc);
            }
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr GetDlgItem(IntPtr hDlg, int nIDDlgItem);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        private static extern int GetCurrentThreadId();
    }
}
