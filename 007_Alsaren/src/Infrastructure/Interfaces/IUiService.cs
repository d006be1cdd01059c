using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace Alsaren.Infrastructure.Interfaces
{
    /// <summary>
    /// Creates, shows, registers and closes the application's windows, and holds logon state.
    /// </summary>
    public interface IUiService
    {
        bool CanScrollTouchContent { get; set; }

        double HorizontalOffset { get; }
        double VerticalOffset { get; }

        IWindow Top { get; }
        IWindow TouchPanelRoot { get; }
        Window OwnerWindow { get; set; }

        FrameworkElement DefaultFocusElementOnTouch { get; set; }
        FrameworkElement DefaultFocusElementOnMainWindow { get; set; }

        event EventHandler OwnerWindowChanged;
        event EventHandler TopUiChanged;
        event EventHandler<WindowEventArgs> WindowCreated;
        event EventHandler<WindowEventArgs> WindowDestroyed;
        event EventHandler UserLogon;
        event EventHandler WindowListUpdated;

        /// <summary>
        /// afterClosed runs once the windows are closed. forceClose, the delay flag and
        /// targetWindowName change which windows close and when afterClosed runs.
        /// </summary>
        void CancelAllWindow(Action afterClosed = null, bool forceClose = true, bool isNeedDelayDoAfterClosed = false, string targetWindowName = null);
        /// <summary>
        /// Windows are created from a type name; the optional dataContext is passed to the new
        /// window.
        /// </summary>
        IWindow CreateWindow(string uiTypeName, object dataContext = null);
        void ShowUi(IWindow window);
        void ScrollToVerticalOffset(double offset);
        void CacheWindows();
        bool CheckWindowIsOpen(string name);
        void RegisterWindow(Window window);
        void UnRegisterWindow(Window window);

        /// <summary>
        /// Read-only view; windows are added and removed through RegisterWindow and
        /// UnRegisterWindow.
        /// </summary>
        ReadOnlyCollection<Window> WindowList { get; }
        bool IsLogon { get; set; }
        string LogonUserName { get; set; }
    }
#if DUPLICATE_OUT_OF_BUILD // built from 007_Alsaren/src/Infrastructure/Interfaces/WindowEventArgs.cs

    /// <summary>
    /// Carries the window for the WindowCreated and WindowDestroyed events.
    /// </summary>
    public class WindowEventArgs : EventArgs
    {
        public Window Window { get; set; }
    }
#endif
}
