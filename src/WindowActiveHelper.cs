/*
 * Brings a process's main window forward with the Win32 call SetForegroundWindow; the call is
 * skipped off Windows.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DalviTra
{
    public static class WindowActiveHelper
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// 把进程的窗口提到前面
        /// </summary>
        public static void Active(int processId)
        {
            // GetProcessById throws if no process with that id is running.
            if (OperatingSystem.IsWindows())
                SetForegroundWindow(Process.GetProcessById(processId).MainWindowHandle);
        }
    }
}
