/*
 * Lets listeners subscribe weakly to any event described by an EventDescriptor. GetManager keeps
 * one manager per descriptor. When WPF's WeakEventManager asks it to start listening, that manager
 * attaches one shared handler to the source. It then hands each raised event to the listeners
 * registered for that source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;

namespace Alsaren.Infrastructure.DataTypes
{
    /// <summary>
    /// A weak event manager for any event, named by its EventDescriptor: the source holds only this
    /// manager, and the listeners are held weakly. One manager is kept per event.
    /// </summary>
    public class GenericWeakEventManager : WeakEventManager
    {
        /// <summary>
        /// Static and never pruned, so once a manager is made it lives as long as the process.
        /// </summary>
        private static readonly Dictionary<EventDescriptor, GenericWeakEventManager> Managers =
            new Dictionary<EventDescriptor, GenericWeakEventManager>();

        private readonly EventDescriptor _eventDescriptor;
        private readonly Delegate _handler;

        private GenericWeakEventManager(EventDescriptor eventDescriptor)
        {
            _eventDescriptor = eventDescriptor;
            // Binds OnEvent to the event's own delegate type. CreateDelegate throws
            // ArgumentException if that type's signature cannot accept (object, EventArgs).
            _handler = Delegate.CreateDelegate(eventDescriptor.EventType, this,
                typeof(GenericWeakEventManager).GetMethod("OnEvent", BindingFlags.Instance | BindingFlags.NonPublic));
        }

        public static void AddListener(object source, EventDescriptor eventDescriptor, IWeakEventListener listener)
        {
            GetManager(eventDescriptor).ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(object source, EventDescriptor eventDescriptor, IWeakEventListener listener)
        {
            GetManager(eventDescriptor).ProtectedRemoveListener(source, listener);
        }

        private static GenericWeakEventManager GetManager(EventDescriptor eventDescriptor)
        {
            // Locked so that two threads asking for the same descriptor get the same manager.
            lock (Managers)
            {
                GenericWeakEventManager manager;
                if (!Managers.TryGetValue(eventDescriptor, out manager))
                {
                    manager = new GenericWeakEventManager(eventDescriptor);
                    Managers.Add(eventDescriptor, manager);
                }
                return manager;
            }
        }

        /// <summary>
        /// DeliverEvent finds listeners by sender, so an event raised with a sender other than its
        /// source reaches no listener.
        /// </summary>
        private void OnEvent(object sender, EventArgs e)
        {
            DeliverEvent(sender, e);
        }

        protected override void StartListening(object source)
        {
            _eventDescriptor.AddEventHandler(source, _handler);
        }

        protected override void StopListening(object source)
        {
            _eventDescriptor.RemoveEventHandler(source, _handler);
        }
    }
}
