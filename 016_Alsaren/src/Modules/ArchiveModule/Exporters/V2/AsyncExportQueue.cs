/*
 * Runs exports one at a time on a single background worker. Enqueue adds an ExportStatus and
 * starts the worker only when none is running; RunAll keeps the head of the list as the current
 * export, runs it, removes it and moves on until the list is empty. _locker guards the list, the
 * current item and the running flag. Both events are raised outside the lock, from the caller's
 * thread for Enqueue and Cancel and from the worker thread for RunAll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.ArchiveModule.Exporters.V2
{
    /// <summary>
    /// Written from its callers: exports run one after the other on a worker; DisplayItems are
    /// those waiting or running, CurrentDisplay the one running. A finished export leaves the
    /// list (the status bar keeps the failed ones).
    /// </summary>
    public class AsyncExportQueue
    {
        /// <summary>
        /// Guards _items, _current and _running; every read or write of these except the
        /// CurrentDisplay getter takes it.
        /// </summary>
        private readonly object _locker = new object();
        private readonly List<ExportStatus> _items = new List<ExportStatus>();
        private ExportStatus _current;
        /// <summary>
        /// True from the Enqueue that starts a worker until that worker finds the list empty.
        /// </summary>
        private bool _running;

        public event EventHandler<CollectionChangedArgs<ExportStatus>> DisplayItemsChanged;

        public event EventHandler CurrentDisplayChanged;

        public IList<ExportStatus> DisplayItems
        {
            // Returns a copy, so callers can enumerate it while the worker or Cancel changes the
            // list.
            get { lock (_locker) return _items.ToList(); }
        }

        public ExportStatus CurrentDisplay
        {
            get { return _current; }
        }

        public void Enqueue(ExportStatus status)
        {
            bool start;
            lock (_locker)
            {
                _items.Add(status);
                // Only an Enqueue that finds no worker running starts one; the others just add to
                // the list the running worker will reach.
                start = !_running;
                _running = true;
            }
            OnDisplayItemsChanged(null, new[] { status });
            if (start)
            {
                // LongRunning asks for a dedicated thread, since one export can block for a long
                // time, for example while AskInput waits for the user.
                Task.Factory.StartNew(RunAll, TaskCreationOptions.LongRunning);
            }
        }

        /// <summary>
        /// A waiting export leaves the queue; the running one is asked to stop.
        /// </summary>
        public void Cancel(ExportStatus status)
        {
            bool removed;
            lock (_locker)
            {
                // The running export is not removed here; it stays in the list until Run returns
                // and RunAll removes it.
                removed = status != _current && _items.Remove(status);
            }
            // Called whether or not the item was removed, so a running export sees IsCancelled and
            // a waiting one left in the list would be marked Cancelled by Run.
            status.Cancel();
            if (removed)
            {
                OnDisplayItemsChanged(new[] { status }, null);
            }
        }

        public void CancelAll()
        {
            // Iterates a snapshot, so Cancel can remove items from _items during the loop.
            foreach (var status in DisplayItems)
            {
                Cancel(status);
            }
        }

        private void RunAll()
        {
            while (true)
            {
                lock (_locker)
                {
                    _current = _items.FirstOrDefault();
                    if (_current == null)
                    {
                        // Clearing the flag in the same lock that found the list empty means a
                        // later Enqueue always starts a new worker.
                        _running = false;
                    }
                }
                // Also raised with a null current item as the worker ends.
                OnCurrentDisplayChanged();
                var status = _current;
                if (status == null)
                {
                    return;
                }
                // Run catches the work's exceptions itself, so one failing export does not stop
                // the loop.
                status.Run();
                lock (_locker)
                {
                    _items.Remove(status);
                }
                OnDisplayItemsChanged(new[] { status }, null);
            }
        }

        private void OnDisplayItemsChanged(IList<ExportStatus> removed, IList<ExportStatus> added)
        {
            var handler = DisplayItemsChanged;
            // Null lists are passed on as empty arrays.
            if (handler != null) handler(this, new CollectionChangedArgs<ExportStatus>(removed ?? new ExportStatus[0], added ?? new ExportStatus[0]));
        }

        private void OnCurrentDisplayChanged()
        {
            var handler = CurrentDisplayChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
