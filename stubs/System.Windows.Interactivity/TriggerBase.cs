// Stand-in for System.Windows.Interactivity.TriggerBase and TriggerAction (Blend SDK): a trigger
// attached to one element runs its actions when it fires.
using System.Collections.Generic;

namespace System.Windows.Interactivity
{
    public abstract class TriggerBase : DependencyObject
    {
        private readonly List<TriggerAction> _actions = new List<TriggerAction>();

        protected DependencyObject AssociatedObject { get; private set; }

        public IList<TriggerAction> Actions
        {
            get { return _actions; }
        }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected void InvokeActions(object parameter)
        {
            foreach (var action in _actions)
            {
                action.Invoke(parameter);
            }
        }
    }

    public abstract class TriggerAction : DependencyObject
    {
        public abstract void Invoke(object parameter);
    }
}
