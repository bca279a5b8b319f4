/*
 * Runs an action once after a delay on the UI thread. Each one-shot timer stays in a set until it
 * fires or is replaced, which keeps it referenced, and a new call with the same key cancels the
 * pending one.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace DalviTra
{
    public static class TimerHelper
    {
        private static readonly Dictionary<string, Timer> keyTimers = new Dictionary<string, Timer>();
        private static readonly HashSet<Timer> timers = new HashSet<Timer>();

        /// <summary>
        /// ms 毫秒后在界面线程执行；同一 key 的新调用取代还没执行的旧调用
        /// </summary>
        public static void Deley(int ms, Action action, string key = null)
        {
            Timer timer = null;
            timer = new Timer(state =>
            {
                lock (timers)
                {
                    // A timer that was replaced after its callback had already been queued is no
                    // longer in the set, so that late callback stops here and its action never
                    // runs.
                    if (!timers.Remove(timer))
                        return;
                    if (key != null)
                        keyTimers.Remove(key);
                }
                timer.Dispose();
                DispatcherHelper.BeginInvoke(action);
            });
            lock (timers)
            {
                if (key != null)
                {
                    if (keyTimers.TryGetValue(key, out Timer old))
                    {
                        timers.Remove(old);
                        old.Dispose();
                    }
                    keyTimers[key] = timer;
                }
                timers.Add(timer);
            }
            timer.Change(ms, Timeout.Infinite);
        }
    }
}
