/*
 * Watches the operations completed by the dispatcher of the thread that builds the monitor. The
 * constructor subscribes to that dispatcher's OperationCompleted hook, and each completed
 * operation is passed to Monitor. Dispose removes the subscription. Monitor reads the operation's
 * private _method field through reflection to get the queued delegate.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Reflection;
using Alsaren.Infrastructure.Times;

namespace Alsaren.Infrastructure.Utilities
{
    public class DispatcherPerformanceMonitor:IDisposable
    {
        private readonly string _description;
        /// <summary>
        /// Millisecond limit read from the DispatcherMonitor settings, 80 by default.
        /// </summary>
        private readonly int _monitorThreadholdInMs;
        private Dispatcher _current;
        private FieldInfo _methodType;
        private Stack<double> _operationStartTimes = new Stack<double>();

        public DispatcherPerformanceMonitor(string description)
        {
            _monitorThreadholdInMs = ResourceManager.GetValue("DispatcherMonitor", "DispatcherOperationSpentTimeThreshold", 80);

            _description = description;

            _current = Dispatcher.CurrentDispatcher;

            if (_current != null)
            {
                // Cached once per instance and used by Monitor without a null check.
                _methodType = typeof(DispatcherOperation).GetField("_method", BindingFlags.Instance | BindingFlags.NonPublic);

                _current.Hooks.OperationCompleted += OnOperationCompleted;
            }
        }


        private void OnOperationStarted(object sender, DispatcherHookEventArgs e)
        {
            if (e.Operation != null)
            {
                _operationStartTimes.Push(CpuClock.Current);
              
            }
        }

        private void OnOperationCompleted(object sender, DispatcherHookEventArgs e)
        {
            if (e.Operation != null)
            {                
                Monitor(e.Operation.GetType(), e.Operation, 0);
            }
        }

        public void Dispose()
        {
            if (_current != null)
            {
                _current.Hooks.OperationCompleted -= OnOperationCompleted;
            }
        }

        public void Monitor(Type t, object obj, double time)
        {
            Delegate d = _methodType.GetValue(obj) as Delegate;
            if (d != null)
            {
                // time is multiplied by 1000 before the comparison, so it is in seconds against a
                // millisecond limit. For example, 0.1 becomes 100 ms, which exceeds the default
                // 80.
                if ( time * 1000> _monitorThreadholdInMs)
                {        

                }
            }
        }
    }
}
