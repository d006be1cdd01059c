using System;
using System.Linq;
using System.Threading;
using Alsaren.Infrastructure;

namespace Alsaren.DataManager.Threads
{
    /// <summary>
    /// Starts the workstation's named background threads and keeps a ThreadContext for each until
    /// its procedure returns, so WaitFor can wait for a thread to end.
    /// </summary>
    public static class ThreadManager
    {
        private static readonly ThreadContextContainer Contexts = new ThreadContextContainer();

        public static Thread Create(string name, Func<object, uint> handle, object param = null, ThreadPriority priority = ThreadPriority.Normal)
        {
            var thread = new Thread(Run) { Name = name, IsBackground = true, Priority = priority };
            var context = new ThreadContext(thread, handle, param);
            Contexts.Add(context);
            thread.Start(context);
            return thread;
        }

        /// <summary>
        /// True when the thread has ended (or is not one of these) within the timeout.
        /// </summary>
        public static bool WaitFor(Thread thread, int millisecondsTimeout = Timeout.Infinite)
        {
            ThreadContext context;
            using (Contexts.Lock())
            {
                context = Contexts.FirstOrDefault(c => c.Thread == thread);
            }
            return context == null || context.Wait(millisecondsTimeout);
        }

        private static void Run(object state)
        {
            var context = (ThreadContext)state;
            context.Id = Thread.CurrentThread.ManagedThreadId;
            try
            {
                context.Handle(context.Param);
            }
            catch (ThreadAbortException)
            {
                Logger.WriteLineWarning("Thread {0} is aborted", context.Name);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Thread {0} failed. ex:{1}", context.Name, ex);
            }
            finally
            {
                Contexts.Remove(context);
                context.Finish();
            }
        }
    }
}
