/*
 * Event data that fixes an instance at construction, plus an IsShow flag that can be set
 * afterwards.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.Infrastructure.CustomEventArgs
{
    public class NotifyEventArgs<T>:EventArgs
    {
        public T Instance { get; private set; }

        public Boolean IsShow { get; set; }

        public NotifyEventArgs(T instance)
        {
            Instance = instance;
        }
    }

}
