/*
 * Runs an action once after a delay, on ServiceManager.MainDispatcher at the given priority, which
 * is Background by default.
 */
using System;
using System.Windows.Threading;

namespace Alsaren.Infrastructure.Utilities
{
    public class DispatcherTimerHelper
    {
        public static void StartNew(Action action, TimeSpan interval, DispatcherPriority priority = DispatcherPriority.Background)
        {
            StartNewWithHandle(action, interval, priority);
        }

        /// <summary>
        /// 返回其Handle的重载
        /// </summary>
        public static DispatcherTimer StartNewWithHandle(Action action, TimeSpan interval, DispatcherPriority priority = DispatcherPriority.Background)
        {
            DispatcherTimer timer = new DispatcherTimer(priority, ServiceManager.MainDispatcher)
            {
                Interval = interval
            };
            // The timer is stopped before the action runs, so the action runs only once, even when
            // it throws. A thrown exception is logged and then rethrown, so it still reaches the
            // dispatcher.
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("DispatcherTimerHelper.StartNewWithHandle failed. ex:{0}", ex);
                    //不吃异常
                    throw;
                }
            };
            timer.Start();
            // Callers can stop the returned timer before it ticks, which keeps the action from
            // running.
            return timer;
        }
    }
}
