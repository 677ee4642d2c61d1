using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EXEStart;

internal static class Program
{
    public static string msgTitle;

    private const int SW_HIDE = 0;

    //
    // 概要:
    //     窗体的当前状态为正常，喂窗体激活
    private const int SW_SHOWNORMAL = 1;

    //
    // 概要:
    //     Activates and displays the window. The window is minimized.
    private const int SW_SHOWMINIMIZED = 2;

    //
    // 概要:
    //     窗体最大化，激活
    private const int SW_SHOWMAXIMIZED = 3;

    internal const int SW_NORMAL = 1;

    internal const int SW_MAXIMIZE = 3;

    //
    // 概要:
    //     以窗体原来的状态显示窗体，当前活动窗体仍然是激活状态
    private const int SW_SHOWNOACTIVATE = 4;

    //
    // 概要:
    //     激活窗体并以其原来的大小和位置显示窗体
    private const int SW_SHOW = 5;

    //
    // 概要:
    //     最小化窗体，如果有两个窗体，激活下一个窗口
    private const int SW_MINIMIZE = 6;

    //
    // 概要:
    //     窗体最小化， 激活的窗口仍然激活。相当于点击最小化按钮
    internal const int SW_SHOWMINNOACTIVE = 7;

    //
    // 概要:
    //     show is same as show but does not make it active
    //
    // 备注:
    //     show is same as show but does not make it active
    private const int SW_SHOWNA = 8;

    //
    // 概要:
    //     Activates and displays the window. If the window is minimized, the system
    //     restores it to its original size and position.
    private const int SW_RESTORE = 9;

    //
    // 概要:
    //     Activates the window and displays it as the default state.
    private const int SW_SHOWDEFAULT = 10;

    //
    // 概要:
    //     Forcibly minimizes a window, even if the owning thread of the window does not
    //     respond.
    //
    // 备注:
    //     Forces windows to minimize
    private const int SW_FORCEMINIMIZE = 11;

    private const int SW_MAX = 11;

    /// <summary>
    /// 12 is the invoke-ID-list flag the shell needs before the "properties" verb opens the dialog.
    /// </summary>
    private const uint SEE_MASK_INVOKEIDLIST = 12;

    [DllImport("User32.dll", EntryPoint = "FindWindow")]
    private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

    [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll", EntryPoint = "ShowWindow")]
    private static extern IntPtr ShowWindow(IntPtr hWnd, int nCmdShow);

    /// <summary>
    /// Fields must keep this order and sequential layout to match the native structure; cbSize is
    /// taken from the marshalled size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct SHELLEXECUTEINFO
    {
        public int cbSize;
        public uint fMask;

        public IntPtr hwnd;

        /// <summary>
        /// Strings are sent as ANSI, so non-ANSI characters in a path may not reach the shell
        /// intact.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpVerb;

        [MarshalAs(UnmanagedType.LPStr)]
        public string lpFile;

        [MarshalAs(UnmanagedType.LPStr)]
        public string lpParameters;

        [MarshalAs(UnmanagedType.LPStr)]
        public string lpDirectory;

        public int nShow;
        public IntPtr hInstApp;

        public IntPtr lpIDList;

        [MarshalAs(UnmanagedType.LPStr)]
        public string lpClass;

        public IntPtr hkeyClass;
        public uint dwHotKey;
        public IntPtr hIcon;
        public IntPtr hProcess;
    }

    [DllImport("shell32.dll", EntryPoint = "ShellExecuteEx")]
    private static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);

    /// <summary>
    /// STA is required by Windows Forms and by the shell COM objects used for shortcuts and the
    /// properties dialog.
    /// </summary>
    [STAThread]
    public static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(true);

        // The form is built first because its Text is the window title searched for an already
        // open copy.
        var Frm = new FrmMain();
        var ver = Version.Parse(Application.ProductVersion);
        msgTitle = $"{Application.ProductName}  v{ver.Major}.{ver.Minor}";
        IntPtr hwnd = IntPtr.Zero;
        var res = PrevInstance(Path.GetFileNameWithoutExtension(Application.ExecutablePath), ref hwnd, Frm.Text);
        if (res == Result.Have)
        {
            if (hwnd != IntPtr.Zero)
            {
                // Restores the other window before bringing it forward, so a minimized copy
                // becomes visible.
                ShowWindow(hwnd, SW_SHOWNORMAL);
                SetForegroundWindow(hwnd);
            }
            // The duplicate copy never runs a message loop; it disposes its unused form and
            // returns.
            Frm.Dispose();
            GC.Collect();
            Application.Exit();
            return;
        }
        Application.Run(Frm);
    }

    private enum Result
    {
        Have,
        noHanve,
        Error,
    }

    /// <summary>
    /// Returns Have when another copy's window is found and hwnd then holds its handle; Error after
    /// showing the message.
    /// </summary>
    private static Result PrevInstance(string sProName, ref IntPtr hwnd, string lpWindowName)
    {
        var result = Result.noHanve;
        var proList = new List<Process>();
        try
        {
            proList.AddRange(Process.GetProcessesByName(sProName));
            // With one matching process (this one) the title search finds a copy started under
            // another executable name; this copy's own form is not yet shown, so it is not found.
            if (proList.Count <= 1)
            {
                hwnd = FindWindow(null, lpWindowName);
                if (hwnd != IntPtr.Zero)
                    result = Result.Have;
            }
            else
            {
                // Several processes share the name: the first with a main window is taken, and if
                // none has one, process is null and the next line throws, which is reported as
                // Error.
                var process = proList.Find(x => x.MainWindowHandle != IntPtr.Zero);
                hwnd = process.MainWindowHandle;
                result = Result.Have;
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, msgTitle, MessageBoxButtons.OK);
            result = Result.Error;
        }
        return result;
    }

    /// <summary>
    /// Opens the shell's properties dialog for the file and does not wait for it to close.
    /// </summary>
    public static void ShowFileProperties(string Filename)
    {
        var info = new SHELLEXECUTEINFO
        {
            cbSize = Marshal.SizeOf(typeof(SHELLEXECUTEINFO)),
            lpVerb = "properties",
            lpFile = Filename,
            nShow = SW_SHOW,
            fMask = SEE_MASK_INVOKEIDLIST
        };

        ShellExecuteEx(ref info);
    }
}
