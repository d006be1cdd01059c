/*
 * Satisfies IUiService for the displayer without managing any windows: creating, showing, closing,
 * caching and registering windows and scrolling all throw NotSupportedException, and
 * CheckWindowIsOpen reports false for every name. The remaining properties only store what callers
 * set. The events have protected raisers that no member of this class calls.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Services
{
    /// <summary>
    /// UiService
    /// </summary>
    public class LorvizoUiService : IUiService
    {
        #region IUiService Members

        public void CancelAllWindow(Action afterClosed, bool forceClose, bool isNeedDelayDoAfterClosed = false, string targetWindowName = null)
        {
            throw new NotSupportedException();
        }

        public IWindow CreateWindow(string uiTypeName, object dataContext = null)
        {
            throw new NotSupportedException();
        }

        public void ShowUi(IWindow window)
        {
            throw new NotSupportedException();
        }

        public void ScrollToVerticalOffset(double offset)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region  IUiService Members

        public bool CanScrollTouchContent { get; set; }

        /// <summary>
        /// HorizontalOffset, VerticalOffset, Top, TouchPanelRoot and WindowList have private
        /// setters that no member of this class uses, so they keep their defaults: 0 for the
        /// offsets and null for the rest.
        /// </summary>
        public double HorizontalOffset { get; private set; }

        public double VerticalOffset { get; private set; }

        public IWindow Top { get; private set; }

        public IWindow TouchPanelRoot { get; private set; }

        /// <summary>
        /// Setting OwnerWindow does not raise OwnerWindowChanged; only OnOwnerWindowChanged does.
        /// </summary>
        public Window OwnerWindow { get; set; }

        public FrameworkElement DefaultFocusElementOnTouch { get; set; }

        public FrameworkElement DefaultFocusElementOnMainWindow { get; set; }

        public ReadOnlyCollection<Window> WindowList { get; private set; }

        /// <summary>
        /// IsLogon and LogonUserName are plain storage; changing them raises no UserLogon.
        /// </summary>
        public bool IsLogon { get; set; }

        public string LogonUserName { get; set; }

        #endregion IUiService Members

        #region IUiService Events

        public event EventHandler OwnerWindowChanged;
        protected virtual void OnOwnerWindowChanged()
        {
            OwnerWindowChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler TopUiChanged;
        protected virtual void OnTopUiChanged()
        {
            TopUiChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<WindowEventArgs> WindowCreated;
        protected virtual void OnWindowCreated(WindowEventArgs e)
        {
            WindowCreated?.Invoke(this, e);
        }

        public event EventHandler<WindowEventArgs> WindowDestroyed;
        protected virtual void OnWindowDestroyed(WindowEventArgs e)
        {
            WindowDestroyed?.Invoke(this, e);
        }

        public event EventHandler UserLogon;
        /// <summary>
        /// UserLogon and WindowListUpdated are raised only through OnUserLogon and
        /// OnWindowListUpdated.
        /// </summary>
        public event EventHandler WindowListUpdated;

        protected virtual void OnUserLogon()
        {
            UserLogon?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnWindowListUpdated()
        {
            WindowListUpdated?.Invoke(this, EventArgs.Empty);
        }

        public void CacheWindows()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns false for any name, including null, without looking anything up.
        /// </summary>
        public bool CheckWindowIsOpen(string name)
        {
            return false;
        }

        public void RegisterWindow(Window window)
        {
            throw new NotSupportedException();
        }

        public void UnRegisterWindow(Window window)
        {
            throw new NotSupportedException();
        }
        #endregion IUiService Events
    }
}
