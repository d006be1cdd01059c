/*
 * First-in first-out executor: jobs go into a queue and the runner always takes the oldest one, so
 * jobs run in the order they were added. GetWorkers returns an array copy in that same order, so
 * Close runs the remaining jobs oldest first, and the queue is cleared afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.IUS.Common.Utilities.Executors
{
    public class SequenceExecutor<T> : ExecutorBase<T> where T : class
    {
        private readonly Queue<ExecuteWorker<T>> _workers = new Queue<ExecuteWorker<T>>();
        public SequenceExecutor(string name) : base(name) { }

        protected SequenceExecutor(string name, TimeSpan executeDelayTime) : base(name, executeDelayTime) { }

        protected override int GetWorkerCount()
        {
            return _workers.Count;
        }

        protected override void AddWorker(ExecuteWorker<T> worker)
        {
            _workers.Enqueue(worker);
        }

        protected override ExecuteWorker<T> TakeWorker()
        {
            return _workers.Dequeue();
        }

        protected override IEnumerable<ExecuteWorker<T>> GetWorkers()
        {
            return _workers.ToArray();
        }

        protected override void CancelWorkers()
        {
            _workers.Clear();
        }
    }
}
