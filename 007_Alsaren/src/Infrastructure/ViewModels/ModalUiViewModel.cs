/*
 * Base view model for modal dialogs. Each of its three button commands records a ModalUiResult.
 * Submit and Cancel then ask the view to close through CloseViewRequested, while ExitToScan asks
 * IUiService to cancel all windows and passes RaiseExitToScanEvent, which raises the static
 * ExitToScanExecuted event. Derived classes override the virtual hooks to react to activation,
 * showing and closing.
 */
using System;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Infrastructure.ViewModels
{
    /// <summary>
    /// 模式化UI响应的ViewModel
    /// </summary>
    public abstract class ModalUiViewModel : ViewModel, INamedObject<String>
    {
        protected ModalUiViewModel()
        {
            Logger.WriteLineVerbose("type:{0} created", GetType().Name);
            // Each command routes to a virtual handler, so overriding OnSubmit, OnCancel or
            // OnExitToScan changes what the matching button does.
            Submit = new ButtonCommand("Submit", OnSubmit) { Description = "Submit", Icon = IconEnum.SaveIcon };
            Cancel = new ButtonCommand("Cancel", OnCancel) { Description = "Cancel", Icon = IconEnum.CancelIcon };
            ExitToScan = new ButtonCommand("Exit", OnExitToScan) { Description = "Exit", Icon = IconEnum.ExitToScanIcon };
        }
        /// <summary>
        /// The finalizer only writes a log line; it releases nothing.
        /// </summary>
        ~ModalUiViewModel()
        {
            Logger.WriteLineVerbose("type:{0} destructor", GetType().Name);
        }

        public event EventHandler CloseViewRequested;


        /// <summary>
        /// OK and Ok are aliases that share Submit's value, so comparing a result against any of
        /// the three gives the same outcome.
        /// </summary>
        public enum ModalUiResult
        {
            Submit,
            Cancel,
            ExitToScan,
            // the name the printer configuration panel gives Submit
            OK = Submit,
            // and the print configuration's
            Ok = Submit
        }

        public ButtonCommand Cancel { get; private set; }
        public ButtonCommand ExitToScan { get; private set; }
        public ButtonCommand Submit { get; private set; }

        public ModalUiResult Result { get; set; }

        #region INamedObject<string> 成员

        /// <summary>
        /// ModalUi名称
        /// </summary>
        public string Name { get; set; }

        #endregion

        /// <summary>
        /// 取消
        /// </summary>
        protected virtual void OnCancel(object obj)
        {
            // Cancel does not overwrite an ExitToScan result that has already been recorded.
            if (Result != ModalUiResult.ExitToScan)
                Result = ModalUiResult.Cancel;
            OnClosed();
        }

        /// <summary>
        /// 提交
        /// </summary>
        protected virtual void OnSubmit(object obj)
        {
            Result = ModalUiResult.Submit;
            OnClosed();
        }

        protected virtual void OnExitToScan(object arg2)
        {
            Result = ModalUiResult.ExitToScan;
            // Requires ServiceManager.SetServiceManager to have run; RaiseExitToScanEvent is
            // passed to CancelAllWindow as its callback.
            IUiService uiService = ServiceManager.Instance.GetService<IUiService>();
            uiService.CancelAllWindow(RaiseExitToScanEvent, true, false, null);
        }

        public virtual void OnActive()
        {
        }

        public virtual void OnDeActive()
        {
        }

        public virtual void ContinuedAfterWindowShow()
        {
        }

        /// <summary>
        /// Because the event is static, subscribers receive it from every instance, with the
        /// raising instance as sender, and each subscriber stays referenced until it unsubscribes.
        /// </summary>
        static public event EventHandler ExitToScanExecuted;

        private void RaiseExitToScanEvent()
        {
            EventHandler handler = ModalUiViewModel.ExitToScanExecuted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Closing happens only through subscribers of CloseViewRequested; if none are attached,
        /// nothing closes.
        /// </summary>
        protected virtual void OnClosed()
        {
            EventHandler handler = CloseViewRequested;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public virtual event EventHandler CloseViewResponded;

        /// <summary>
        /// Lets the closing side report back by raising CloseViewResponded; nothing in this class
        /// calls it.
        /// </summary>
        public virtual void OnCloseViewResponsed()
        {
            EventHandler handler = CloseViewResponded;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public virtual void OnReShow()
        {
        }

        public virtual void OnCollapsed()
        {
        }
    }
}
