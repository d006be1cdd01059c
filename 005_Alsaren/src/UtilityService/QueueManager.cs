/*
 * Runs queued callbacks one at a time and in enqueue order, on a task from the task manager that
 * carries the queue's name. Enqueue adds the item under the queue's lock and starts a task if none
 * is running. That task pops items until the queue is empty, then clears _runningTask under the
 * same lock, so only one task pops items at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UtilityService;
using Alsaren.Infrastructure;

namespace UtilityService
{
    public class QueueManager<T> where T : class
    {
        private readonly string _name;

        private readonly Queue<QueueItem> _pendingItems;
        private readonly ITaskManager _taskManager;

        private TaskProxy _runningTask;

        /// <summary>
        /// Throws for null, empty or whitespace names; the name also selects the task manager and
        /// names each task started.
        /// </summary>
        public QueueManager(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentNullException(nameof(name));

            _name = name;
            _taskManager = TaskManagerFactory.Instance.GetTaskManager(name, ThreadPriority.Normal);
            _pendingItems = new Queue<QueueItem>();
            _runningTask = null;
        }

        public void Enqueue(T data, Action<T> method)
        {
            lock (((ICollection) _pendingItems).SyncRoot)
            {
                _pendingItems.Enqueue(new QueueItem(data, method));

                // Checked under the lock that the task finds the queue empty under, so an item
                // queued after that starts a new task.
                if ((_runningTask == null) || (_runningTask.IsCompleted))
                {
                    _runningTask = _taskManager.StartNewTaskProxy(_name, DoTask, FinishTask);
                }
            }
        }

        private void DoTask(TaskProxy proxy)
        {
            while (true)
            {
                if (!TryPopItem(out var item))
                    break;

                // If a callback throws, the loop ends with _runningTask not cleared and later
                // items still queued. Those items run once a later Enqueue finds the task
                // completed and starts a new one.
                item.Method(item.Data);
            }
        }

        private bool TryPopItem(out QueueItem item)
        {
            lock (((ICollection) _pendingItems).SyncRoot)
            {
                if (_pendingItems.Count > 0)
                {
                    item = _pendingItems.Dequeue();
                    return true;
                }

                // The task ends here: an item queued from now on needs a new one.
                _runningTask = null;
            }

            item = null;
            return false;
        }

        /// <summary>
        /// Only logs faults; nothing is rethrown or retried.
        /// </summary>
        private void FinishTask(TaskProxy proxy)
        {
            if (proxy.IsFaulted) Logger.WriteLineError($"QueueManager({_name}): error:{proxy.Task.Exception}");
        }

        private class QueueItem
        {
            public T Data { get; }

            public Action<T> Method { get; }

            public QueueItem(T data, Action<T> method)
            {
                Data = data;
                Method = method;
            }
        }
    }
}
