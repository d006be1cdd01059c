/*
 * Subscribes handlers to value changes of dependency properties on one FrameworkElement through
 * DependencyPropertyDescriptor. It keeps one subscription per property in a dictionary so all of
 * them can be removed together. Each PropertyChangeHandler calls AddValueChanged when created and
 * RemoveValueChanged when disposed. Disposing the notifier disposes every stored handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Alsaren.Infrastructure.Utilities
{
    public class PropertyChangeNotifier : IDisposable
    {
        private readonly FrameworkElement _element;
        private readonly Type _type;
        private readonly Dictionary<DependencyProperty, PropertyChangeHandler> _eventHandlers =
                new Dictionary<DependencyProperty, PropertyChangeHandler>();
        

        public PropertyChangeNotifier(FrameworkElement element)
        {
            _element = element;
            _type = _element.GetType();
        }

        /// <summary>
        /// A second handler for a property that is already registered is ignored. A property with
        /// no descriptor for the element's runtime type is skipped. Neither case raises an error.
        /// </summary>
        public void AddHandler(DependencyProperty property, EventHandler valueChangeHandler)
        {
            if (property != null && valueChangeHandler != null && !_eventHandlers.ContainsKey(property))
            {
                DependencyPropertyDescriptor descriptor =
                        DependencyPropertyDescriptor.FromProperty(property, _type);
                if (descriptor != null)
                {
                    _eventHandlers.Add(property, new PropertyChangeHandler(_element, descriptor, valueChangeHandler));
                }
            }
        }

        /// <summary>
        /// Leaves the notifier usable; AddHandler can register the same properties again
        /// afterwards.
        /// </summary>
        public void RemoveHandlers()
        {
            foreach (PropertyChangeHandler handler in _eventHandlers.Values)
            {
                handler.Dispose();
            }
            _eventHandlers.Clear();
        }

        public void Dispose()
        {
            if (_eventHandlers != null)
            {
                RemoveHandlers();
            }
        }

        private class PropertyChangeHandler:IDisposable
        {
            private FrameworkElement _element;
            private DependencyPropertyDescriptor _descriptor;
            private EventHandler _handler;

            public PropertyChangeHandler(FrameworkElement element, DependencyPropertyDescriptor descriptor, EventHandler
                    handler)
            {
                _element = element;
                _descriptor = descriptor;
                _handler = handler;

                if (_element != null && _descriptor != null && _handler != null)
                {
                    _descriptor.AddValueChanged(_element, _handler);
                }
            }

            /// <summary>
            /// The fields are cleared after removal, so a second Dispose does nothing.
            /// </summary>
            public void Dispose()
            {
                if (_element != null && _descriptor != null && _handler != null)
                {
                    _descriptor.RemoveValueChanged(_element, _handler);
                }
                _element = null;
                _descriptor = null;
                _handler = null;
            }
        }
    }
}
