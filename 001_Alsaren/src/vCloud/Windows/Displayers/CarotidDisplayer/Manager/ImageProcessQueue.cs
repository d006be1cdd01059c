/*
 * Runs image jobs one at a time on a single background task, in the order they were added. Add
 * starts a worker only when none is running. The worker checks for the next job and clears the
 * running flag under the same lock, so a job added just as it finishes still gets a worker. After
 * disposal, Add ignores new jobs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Manager
{
    class ImageProcessQueue : IDisposable
    {
        private readonly int _maxCount;
        private readonly Queue<Action> _queue;
        private readonly object _locker;
        private bool _isRunning;
        private bool _disposed;

        public ImageProcessQueue(int maxCount)
        {
            _maxCount = maxCount;
            _locker = new object();
            _queue = new Queue<Action>();
        }

        ~ImageProcessQueue()
        {
            Dispose(false);
        }

        public void Add(Action item)
        {
            lock (_locker)
            {
                if (_disposed)
                    return;

                // Overflow drops the waiting jobs rather than the new one: with maxCount 6, a
                // seventh waiting job is kept, and adding an eighth clears those seven first so
                // only the newest remains.
                if (_queue.Count > _maxCount)
                {
                    _queue.Clear();
                }

                _queue.Enqueue(item);

                if (!_isRunning)
                {
                    _isRunning = true;
                    Task.Run(() => Execut());
                }
            }
        }

        private void Execut()
        {
            while (true)
            {
                Action item;
                lock (_locker)
                {
                    if (_queue.Count > 0)
                    {
                        item = _queue.Dequeue();
                    }
                    else
                    {
                        _isRunning = false;
                        return;
                    }
                }

                // Exceptions are logged per job, so one failure neither stops the worker nor
                // leaves the running flag set.
                try
                {
                    item();
                }
                catch (Exception e)
                {
                    Logger.WriteLineError($"Image process exception : {e}");
                }
                // Loops for each item, so a very long unbroken run keeps a constant stack depth.
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                lock (_locker)
                {
                    _queue.Clear();
                }
                _disposed = true;
            }
        }
    }
}
