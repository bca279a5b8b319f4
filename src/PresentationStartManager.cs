/*
 * The sid-to-process table drives both paths of StartQjExe: a hit activates the existing window,
 * and a miss launches and registers a new process whose Exited handler deletes the entry and posts
 * the message through DispatcherHelper. Every access locks the table because Exited is raised on a
 * thread-pool thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace DalviTra
{
    /// <summary>
    /// 启动演示程序打开课件（命令取自设置），记下哪个进程打开了哪个课件；进程结束时发送 CourseKillComplete
    /// </summary>
    public static class PresentationStartManager
    {
        private static readonly Dictionary<string, Process> processes = new Dictionary<string, Process>();

        /// <summary>
        /// 课件已在演示程序中打开时把窗口提到前面，否则启动演示程序
        /// </summary>
        public static void StartQjExe(ICoursewareFile file, CousewareOpenType openType, Action finish)
        {
            Process process = GetProcess(file.sid);
            if (process != null)
            {
                WindowActiveHelper.Active(process.Id);
            }
            else
            {
                // {0} in PresentationArgs receives the courseware folder; standard input is
                // redirected, which requires UseShellExecute to be false, so WindowMessageHelper
                // can write command lines to the process.
                var info = new ProcessStartInfo(AppSettings.PresentationExe, string.Format(AppSettings.PresentationArgs, file.unzip_path))
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    WorkingDirectory = Path.GetDirectoryName(typeof(PresentationStartManager).Assembly.Location)
                };
                process = Process.Start(info);
                lock (processes)
                {
                    processes[file.sid] = process;
                }
                process.Exited += (sender, e) =>
                {
                    lock (processes)
                    {
                        processes.Remove(file.sid);
                    }
                    DispatcherHelper.BeginInvoke(() => MessengerHelper.Send(WindowMessageType.CourseKillComplete, file.sid));
                };
                process.EnableRaisingEvents = true;
            }
            // finish runs right away on both paths, not when the presentation closes.
            finish?.Invoke();
        }

        /// <summary>
        /// 打开了该课件的进程，没有时为 null
        /// </summary>
        public static Process GetProcess(string sid)
        {
            lock (processes)
            {
                return processes.TryGetValue(sid, out Process process) ? process : null;
            }
        }

        /// <summary>
        /// 正在运行的演示程序进程及其课件
        /// </summary>
        public static List<KeyValuePair<string, Process>> GetProcesses()
        {
            lock (processes)
            {
                // A copy is taken under the lock, so callers can enumerate it while processes
                // start or exit.
                return processes.ToList();
            }
        }
    }
}
