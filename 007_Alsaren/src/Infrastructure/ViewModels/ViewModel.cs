using System;
using System.Collections.Generic;

namespace Alsaren.Infrastructure.ViewModels
{
    /// <summary>
    /// Base of the workstation's view models (IViewModel): a Description, shown as Display, and
    /// IsEnabled and IsVisible, both true at first. A change raises PropertyChanged and calls the
    /// matching On…Changed hook; OnIsVisibleChanging decides the visibility that is applied.
    /// </summary>
    public abstract class ViewModel : NotificationObject, IViewModel
    {
        private string _description;
        private bool _isEnabled = true;
        private bool _isVisible = true;

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged(() => Description);
                    RaisePropertyChanged(() => Display);
                    OnDescriptionChanged();
                }
            }
        }

        /// <summary>
        /// Reads through GeIsEnabled, so a subclass can add its own conditions.
        /// </summary>
        /// <summary>Raised after IsEnabled changed (the views that follow it without a binding).</summary>
        public event EventHandler IsEnabledChanged;

        public bool IsEnabled
        {
            get { return GeIsEnabled(); }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged(() => IsEnabled);
                    OnIsEnabledChanged();
                    IsEnabledChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                value = OnIsVisibleChanging(value);
                if (_isVisible != value)
                {
                    _isVisible = value;
                    RaisePropertyChanged(() => IsVisible);
                    OnIsVisibleChanged();
                }
            }
        }

        private List<string> _transactionChanges;
        private int _transactionDepth;

        /// <summary>
        /// Holds back the property changes raised until the returned object is disposed, then
        /// raises each changed property once (nested transactions raise at the outermost).
        /// </summary>
        protected IDisposable CreateTransaction()
        {
            if (_transactionDepth++ == 0)
            {
                _transactionChanges = new List<string>();
            }
            return new Transaction(this);
        }

        protected override void RaisePropertyChanged(string propertyName)
        {
            if (_transactionDepth > 0)
            {
                if (!_transactionChanges.Contains(propertyName)) _transactionChanges.Add(propertyName);
                return;
            }
            base.RaisePropertyChanged(propertyName);
        }

        private sealed class Transaction : IDisposable
        {
            private ViewModel _owner;

            public Transaction(ViewModel owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                var owner = _owner;
                _owner = null;
                if (owner == null || --owner._transactionDepth > 0) return;
                var changes = owner._transactionChanges;
                owner._transactionChanges = null;
                foreach (var name in changes) owner.RaisePropertyChanged(name);
            }
        }

        public string Display
        {
            get { return GetDisplay(); }
        }

        protected virtual string GetDisplay()
        {
            return Description;
        }

        protected virtual void OnDescriptionChanged()
        {
        }

        protected virtual bool GeIsEnabled()
        {
            return _isEnabled;
        }

        protected virtual void OnIsEnabledChanged()
        {
        }

        /// <summary>
        /// Returns the visibility to apply for the one asked for.
        /// </summary>
        protected virtual bool OnIsVisibleChanging(bool isVisible)
        {
            return isVisible;
        }

        protected virtual void OnIsVisibleChanged()
        {
        }
    }
}
