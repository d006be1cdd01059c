using System.Threading;
using System.Threading.Tasks;

namespace UtilityService
{
    /// <summary>
    /// A named task started by a task manager, with the tag it was given and the source that
    /// cancels it. The work checks ThrowIfCancellationRequested to stop early.
    /// </summary>
    public class TaskProxy
    {
        internal TaskProxy(string name, object tag, CancellationTokenSource cancellationTokenSource)
        {
            Name = name;
            Tag = tag;
            CancellTokenSource = cancellationTokenSource ?? new CancellationTokenSource();
        }

        public string Name { get; private set; }

        public object Tag { get; set; }

        public Task Task { get; internal set; }

        public CancellationTokenSource CancellTokenSource { get; private set; }

        public bool IsCanceled => Task.IsCanceled;

        public bool IsFaulted => Task.IsFaulted;

        public bool IsCompleted => Task.IsCompleted;

        public void Cancel()
        {
            CancellTokenSource.Cancel();
        }

        public void ThrowIfCancellationRequested()
        {
            CancellTokenSource.Token.ThrowIfCancellationRequested();
        }
    }
}
