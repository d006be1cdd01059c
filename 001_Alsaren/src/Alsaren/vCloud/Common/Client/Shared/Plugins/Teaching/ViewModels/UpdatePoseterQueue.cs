/*
 * Runs poster updates for course view models one after another through a single shared
 * SequenceExecutor that is created on first use. Enqueue queues a view model, and Execute calls
 * its UpdatePoster.
 */
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities.Executors;
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    class UpdatePoseterQueue
    {
        private readonly SequenceExecutor<AbstractCourseViewModel> _executor;

        private static UpdatePoseterQueue _instance;
        public static UpdatePoseterQueue Instance => _instance ?? (_instance = new UpdatePoseterQueue());

        private UpdatePoseterQueue()
        {
            _executor = new SequenceExecutor<AbstractCourseViewModel>("update poster queue");
        }

        public void Enqueue(AbstractCourseViewModel viewModel)
        {
            _executor.Add(Execute, viewModel);
        }

        public void Cancel()
        {
            if (_executor.WorkerCount > 0)
            {
                _executor.Cancel();
            }
        }

        private bool Execute(AbstractCourseViewModel arg)
        {
            try
            {
                arg.UpdatePoster();
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"update poster queue error {e}");
            }

            // Exceptions are logged here and never reach the executor, and the result is always
            // true.
            return true;
        }
    }
}
