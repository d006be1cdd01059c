/*
 * View model whose IsActive flag sends notifications in a fixed order, and only when the value
 * actually changes. OnIsActiveChanging receives the new value first, then the field is updated,
 * then the parameterless OnIsActiveChanged hook runs, then the IsActiveChanged event is raised,
 * and PropertyChanged comes last.
 */
using System;
using System.Windows;
using Alsaren.Infrastructure.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Alsaren.Infrastructure.ViewModels
{
    /// <summary>
    /// acitve时通知，以便作相应处理
    /// </summary>
    public class ActivableViewModel : ViewModel, IActiveAware
    {
        private bool _isActive;

        /// <summary>
        /// Event to comunicate when the ViewModel is active.
        /// </summary>
        public event EventHandler IsActiveChanged;

        /// <summary>
        /// 是否激活
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // Setting the same value again raises nothing.
                if (_isActive != value)
                {
                    // This runs before the field changes, so an override still reads the old
                    // IsActive.
                    OnIsActiveChanging(value);
                    _isActive = value;
                    OnIsActiveChanged();
                    OnIsActiveChanged(EventArgs.Empty);
                    RaisePropertyChanged(() => IsActive);
                }
            }
        }
        /// <summary>
        /// 是激活事件
        /// </summary>
        protected virtual void OnIsActiveChanged()
        {
        }

        /// <summary>
        /// 触发激活事件
        /// </summary>
        /// <param name="e">事件参数</param>
        protected virtual void OnIsActiveChanged(EventArgs e)
        {
            // The handler is copied to a local so that one removed on another thread between the
            // null check and the call does not leave a null to invoke.
            var handler = IsActiveChanged;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// 当即将激活时
        /// </summary>
        /// <param name="newValue">新的激活状态</param>
        protected virtual void OnIsActiveChanging(bool newValue)
        {
        }
    }
}
