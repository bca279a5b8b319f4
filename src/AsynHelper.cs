/*
 * Runs an action synchronously on the UI thread through the context captured by DispatcherHelper.
 */
using System;
using System.Threading;

namespace DalviTra
{
    public static class AsynHelper
    {
        /// <summary>
        /// 在界面线程上执行并等它完成
        /// </summary>
        public static void MainSyncDo(Action action)
        {
            var context = DispatcherHelper.UIContext;
            // The action runs inline when no context has been captured yet or when the caller is
            // already on that context.
            if (context != null && context != SynchronizationContext.Current)
                context.Send(state => action(), null);
            else
                action();
        }
    }
}
