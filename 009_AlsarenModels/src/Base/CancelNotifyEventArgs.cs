/*
 * Event argument types: a cancellable notification carrying an instance, an upload notice carrying
 * a parameter scope, and a freezing notice whose handlers can set cancel, reset and active-slot
 * details.
 */
using System;

namespace Alsaren.Models.Base
{
    public class CancelNotifyEventArgs<T> : Alsaren.Infrastructure.CustomEventArgs.NotifyEventArgs<T>
    {
        public CancelNotifyEventArgs(T instance) : base(instance)
        {
        }
        
        /// <summary>
        /// Starts false; a handler sets it so the code raising the event can read it back.
        /// </summary>
        public bool Cancel { get; set; }
    }

    public class UploadEventArgs : EventArgs
    {
        public UploadEventArgs(ParamMetas.ParameterScopeEnum parameterScope)
        {
            Scope = parameterScope;
        }

        public ParamMetas.ParameterScopeEnum Scope { get; private set; }
    }

    public class FreezingEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
        public bool IsNeedReset { get; set; }
        public bool IsActiveSlotEmpty { get; set; }
        public int ActiveSlotId { get; set; }
    }
}
