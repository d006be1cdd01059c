/*
 * Wraps any delegate as an IWeakEventListener, so plain event handlers can be registered with weak
 * event managers that deliver events through ReceiveWeakEvent.
 */
using System;
using System.Windows;

namespace Alsaren.Infrastructure.DataTypes
{
    public class DelegatingWeakEventListener : IWeakEventListener
    {
        private readonly Delegate _handler;

        public DelegatingWeakEventListener(Delegate handler)
        {
            if (handler == null)
                throw new ArgumentNullException("handler");

            _handler = handler;
        }

        public DelegatingWeakEventListener(EventHandler handler)
        {
            if (handler == null)
                throw new ArgumentNullException("handler");

            _handler = handler;
        }

        /// <summary>
        /// Calls the stored delegate late-bound with (sender, e), so a delegate whose parameters
        /// don't fit is only detected when an event arrives; the event is always reported as
        /// handled.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            _handler.DynamicInvoke(sender, e);
            return true;
        }
    }
}
