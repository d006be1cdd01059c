/*
 * Holds a process-wide IThreadPoolManager in the static Instance. The static constructor installs
 * a default, and Initialize replaces it for all later callers without locking.
 */
using System;
using Alsaren.Infrastructure.Interfaces;

namespace Alsaren.Threads
{
    public class ThreadPoolManager
    {
        public static IThreadPoolManager Instance { get; private set; }

        static ThreadPoolManager()
        {
            Instance = new ThreadPoolManagerImpl();
        }

        public static void Initialize(IThreadPoolManager impl)
        {
            Instance = impl;
        }
    }

    /// <summary>
    /// Every method runs the action synchronously on the calling thread, and delayMs is ignored.
    /// </summary>
    internal class ThreadPoolManagerImpl : IThreadPoolManager
    {
        public void DoActionOnThread(Action action)
        {
            action();
        }

        public void DoActionOnMainThreadAsync(Action action)
        {
            action();
        }

        public void DoDelayActionOnMainThreadAsync(Action action, long delayMs)
        {
            action();
        }

        public void DoReplayWindowAction(Action action)
        {
            action();
        }

        public void DoScanImageAfterRenderAction(Action action)
        {
            action();
        }
    }
}
