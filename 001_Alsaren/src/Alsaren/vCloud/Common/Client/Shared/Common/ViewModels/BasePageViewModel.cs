/*
 * Base for page view models that can close themselves: the Close command marks the page closed and
 * then raises ClosedRequest so an owner can react.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels
{
    public abstract class BasePageViewModel : ViewModel, IPageViewModel
    {
        protected BasePageViewModel()
        {
            CloseCommand = new ButtonCommand(OnExecuteClose, "Close");
        }

        public event EventHandler ClosedRequest;

        public ButtonCommand CloseCommand { get; }

        public bool IsClosed { get; set; }

        /// <summary>
        /// IsClosed is set before the event fires, so handlers already see the closed state.
        /// </summary>
        protected virtual void OnExecuteClose(object o)
        {
            IsClosed = true;
            OnClosedRequest();
        }

        protected virtual void OnClosedRequest()
        {
            ClosedRequest?.Invoke(this, EventArgs.Empty);
        }
    }
}
