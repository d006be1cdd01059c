/*
 * Pairs a thread with its handler delegate, parameter and name, and gives it a one-shot completion
 * signal. Finish sets a manual-reset event that starts unset and is never reset. Once Finish has
 * run, every Wait returns true at once. Before that, Wait blocks until the timeout and returns
 * false.
 */
using System;
using System.Threading;
using Alsaren.Infrastructure;

namespace Alsaren.DataManager.Threads
{
    internal class ThreadContext
    {
        private readonly ManualResetEvent _manualResetEvent;

        public Func<object, uint> Handle { get; private set; }

        public string Name { get; private set; }

        public int Id { get; set; }

        public object Param { get; private set; }

        public Thread Thread { get; private set; }

        internal ThreadContext(Thread t, Func<object, uint> h, object p)
        {
            Thread = t;
            Name = t.Name;//Not support IOS8
            Handle = h;
            Param = p;
            _manualResetEvent = new ManualResetEvent(false);
        }

        public bool Wait(int millisecondsTimeout)
        {
            // On Android the caller's timeout is ignored in favour of a fixed 2000 ms wait, and a
            // timed-out wait is logged before false is returned.
            if (ServiceManager.Os == AlsarenOsPlatform.Android)
            {
                //Android系统不支持超時時間參數的WaitOne(int millisecondsTimeout)
                //返回時間不是指定的超時時間，而是 CLR向下層操作系統申請的時間片的個數 * 10 ms
                bool result = _manualResetEvent.WaitOne(2000);
                if (!result)
                {
                    Logger.WriteLineError("Jorin Check: Thread {0} has not been stopped yet", this.Name);
                }
                return result;
            }
            return _manualResetEvent.WaitOne(millisecondsTimeout);
        }

        public void Finish()
        {
            _manualResetEvent.Set();
        }
    }
}
