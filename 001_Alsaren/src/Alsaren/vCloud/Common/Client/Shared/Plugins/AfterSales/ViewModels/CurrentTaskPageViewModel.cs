using System;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels
{
    /// <summary>
    /// After-sales setting page that runs one task at a time; closing its window cancels the task
    /// and waits for it before the page is left.
    /// </summary>
    public abstract class CurrentTaskPageViewModel : ModalPageViewModel
    {
        private CancellationTokenSource _cancellation = new CancellationTokenSource();
        private Task _currentTask = Task.CompletedTask;

        /// <summary>
        /// Cancels the running task and waits for it to end; a task that ends by its cancellation
        /// or by an error is taken as ended.
        /// </summary>
        public async Task CancelCurrentTask()
        {
            _cancellation.Cancel();
            try
            {
                await _currentTask;
            }
            catch (Exception)
            {
            }

            _cancellation = new CancellationTokenSource();
            _currentTask = Task.CompletedTask;
        }

        /// <summary>
        /// Leaves the page: it is marked closed, so nothing more is shown in it.
        /// </summary>
        public Task Exit()
        {
            IsClosed = true;
            return Task.CompletedTask;
        }
    }
}
