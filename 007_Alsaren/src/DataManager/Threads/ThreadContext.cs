/*
 * Bundles a thread with its handler, name and argument, plus a completion signal. Wait blocks
 * until Finish is called; because the event is manual-reset it then stays set, so any later Wait
 * returns at once.
 */
using System.Threading;
using System;

namespace Alsaren.DataManager.Threads
{
    internal class ThreadContext
    {
        private readonly ManualResetEvent _manualResetEvent;

        public Func<object, uint> Handle { get; private set; }

        public string Name { get; private set; }

        public object Param { get; private set; }

        public Thread Thread { get; private set; }

        internal ThreadContext(Thread t, Func<object, uint> h, object p)
        {
            Thread = t;
            Name = t.Name;
            Handle = h;
            Param = p;
            _manualResetEvent = new ManualResetEvent(false); 
        }

        public void Wait()
        {
            _manualResetEvent.WaitOne(); 
        }

        public void Finish()
        {
            _manualResetEvent.Set(); 
        }
    }
}
