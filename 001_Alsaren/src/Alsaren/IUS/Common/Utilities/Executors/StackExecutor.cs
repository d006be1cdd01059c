/*
 * Last-in first-out executor: jobs are pushed on a stack and the runner always takes the newest
 * one, so a burst of adds runs in reverse order. Stack.ToArray lists items in pop order, so Close
 * also runs the remaining jobs newest first before the stack is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.IUS.Common.Utilities.Executors
{
    class StackExecutor<T> : ExecutorBase<T> where T : class
    {
        private readonly Stack<ExecuteWorker<T>> _workers = new Stack<ExecuteWorker<T>>();

        public StackExecutor(string name) : base(name) { }

        protected StackExecutor(string name, TimeSpan executeDelayTime) : base(name, executeDelayTime) { }

        protected override int GetWorkerCount()
        {
            return _workers.Count;
        }

        protected override void AddWorker(ExecuteWorker<T> worker)
        {
            _workers.Push(worker);
        }

        protected override ExecuteWorker<T> TakeWorker()
        {
            return _workers.Pop();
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
