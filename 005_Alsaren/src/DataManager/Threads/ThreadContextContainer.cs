/*
 * Keeps a list of thread contexts behind a private lock object. Add and Remove take that lock and
 * skip null. Enumeration and the Contexts property hand out the list without locking, so code that
 * iterates while other threads may add or remove should hold Lock in a using block for the whole
 * loop.
 */
using System.Collections.Generic;

namespace Alsaren.DataManager.Threads
{
    internal class ThreadContextContainer : IEnumerable<ThreadContext>
    {
        private readonly object _protector = new object();
        private readonly List<ThreadContext> _contexts = new List<ThreadContext>();
        public List<ThreadContext> Contexts
        {
            get
            {
                return _contexts;
            }
        }

        public void Add(ThreadContext context)
        {
            if (context != null)
            {
                lock (_protector)
                {
                    _contexts.Add(context);
                }
            }
        }

        public void Remove(ThreadContext context)
        {
            if (context != null)
            {
                lock (_protector)
                {
                    _contexts.Remove(context);
                }
            }
        }

        public IEnumerator<ThreadContext> GetEnumerator()
        {
            return _contexts.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// The returned object enters the same monitor that Add and Remove use and exits it on
        /// Dispose. Because monitors are reentrant, the holder can still call Add and Remove.
        /// Dispose must run once, on the thread that entered, or Monitor.Exit throws.
        /// </summary>
        public System.IDisposable Lock()
        {
            return new ThreadContextContainerLocker(this);
        }

        private class ThreadContextContainerLocker : System.IDisposable
        {
            private readonly ThreadContextContainer _owner;

            public ThreadContextContainerLocker(ThreadContextContainer owner)
            {
                _owner = owner;
                System.Threading.Monitor.Enter(_owner._protector);
            }
            public void Dispose()
            {
                System.Threading.Monitor.Exit(_owner._protector);
            }
        }
    }
}
