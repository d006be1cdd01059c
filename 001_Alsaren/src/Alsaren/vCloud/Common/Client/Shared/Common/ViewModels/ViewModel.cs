/*
 * Base for client view models: each display property keeps a backing field and raises
 * PropertyChanged only when its value actually changes, naming itself through an expression
 * lambda. IsEnabled also calls the OnIsEnabledChanged hook after notifying, and Dispose forwards
 * to DoDispose so subclasses can override the hook.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels
{
    /// <summary>
    /// Base of the client view models: change notification and the common display state.
    /// </summary>
    public abstract class ViewModel : IViewModel, INotifyPropertyChanged
    {
        private string _description;
        /// <summary>
        /// Visible and enabled start true and busy starts false, so a new view model shows as
        /// usable until told otherwise.
        /// </summary>
        private bool _isVisible = true;
        private bool _isEnabled = true;
        private bool _isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged(() => Description);
                }
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged(() => IsVisible);
                }
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    OnPropertyChanged(() => IsEnabled);
                    // The hook runs after subscribers are notified, so listeners already see the
                    // new value.
                    OnIsEnabledChanged();
                }
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    OnPropertyChanged(() => IsBusy);
                }
            }
        }

        protected virtual void OnIsEnabledChanged()
        {
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscriber this does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            // Given () => IsBusy, the body is a member access and its name "IsBusy" is raised; a
            // body that is not a plain member access, such as () => Foo(), fails this cast.
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        public virtual void Dispose()
        {
            // Dispose is virtual as well; an override that skips base.Dispose also skips
            // DoDispose.
            DoDispose();
        }

        /// <summary>
        /// What the view model lets go of when it is disposed.
        /// </summary>
        protected virtual void DoDispose()
        {
        }
    }
}
