/*
 * Keeps one SynchronizationContext captured on the UI thread. BeginInvoke posts work to it or runs
 * the work inline when none was captured, and BeginBackGroundInvoke bypasses it and queues work on
 * the application dispatcher at Background priority.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace DalviTra
{
    /// <summary>
    /// 回到界面线程执行：用界面线程上 WPF 装的 SynchronizationContext，没有时直接执行
    /// </summary>
    public static class DispatcherHelper
    {
        public static SynchronizationContext UIContext { get; private set; }

        /// <summary>
        /// 在界面线程上调用一次，记下它的 SynchronizationContext
        /// </summary>
        public static void CaptureUIContext()
        {
            // The first capture wins; later calls do nothing, even from another thread.
            if (UIContext == null)
                UIContext = SynchronizationContext.Current;
        }

        public static void BeginInvoke(Action action)
        {
            // Post returns at once; with no captured context the action runs synchronously on the
            // calling thread, which may be a thread-pool thread.
            if (UIContext != null)
                UIContext.Post(state => action(), null);
            else
                action();
        }

        /// <summary>
        /// 界面空闲时执行
        /// </summary>
        public static void BeginBackGroundInvoke(Action action)
        {
            // This needs Application.Current and is independent of UIContext.
            Application.Current.Dispatcher.BeginInvoke(action, DispatcherPriority.Background);
        }
    }
}
