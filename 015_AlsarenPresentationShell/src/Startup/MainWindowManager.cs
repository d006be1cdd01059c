using System;
using System.Windows;
using Alsaren.Infrastructure.Interfaces;

namespace Alsaren.Presentation.Shell.Startup
{
    /// <summary>
    /// Written for the start (nothing implements IMainWindowManager in the sources): the main
    /// window's maximized state. Setting Maximum maximizes or restores the window; a change of the
    /// window's state that changes Maximum raises MaximumStateChanged.
    /// </summary>
    public class MainWindowManager : IMainWindowManager
    {
        private readonly Window _mainWindow;
        private bool _maximum;

        public MainWindowManager(Window mainWindow)
        {
            _mainWindow = mainWindow;
            _maximum = Maximum;
            _mainWindow.StateChanged += OnStateChanged;
        }

        public bool Maximum
        {
            get { return _mainWindow.WindowState == WindowState.Maximized; }
            set { _mainWindow.WindowState = value ? WindowState.Maximized : WindowState.Normal; }
        }

        public event EventHandler MaximumStateChanged;

        private void OnStateChanged(object sender, EventArgs e)
        {
            if (_maximum == Maximum)
            {
                return;
            }
            _maximum = Maximum;
            var handler = MaximumStateChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
