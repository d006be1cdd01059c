/*
 * Event arguments that carry one value of any type, set once by the constructor.
 */
using System;

namespace Alsaren.Infrastructure.CustomEventArgs
{
    public class NotifyEventArgs<T> : EventArgs
    {
        public T Instance { get; private set; }

        public NotifyEventArgs(T instance)
        {
            Instance = instance;
        }
    }
}
