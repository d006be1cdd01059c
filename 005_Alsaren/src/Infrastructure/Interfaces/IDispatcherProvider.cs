/*
 * Supplies the main thread's dispatcher and, on request, the dispatcher of the calling thread.
 */
using System.Windows.Threading;

namespace Alsaren.Infrastructure.Interfaces
{
    /// <summary>
    /// 提供主线程及当前线程的调度器
    /// </summary>
    public interface IDispatcherProvider
    {
        IDispatcher Main { get; }

        IDispatcher DispatcherFromCurrentThread();
    }
}
