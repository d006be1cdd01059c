/*
 * Shows a modal window, runs one action after the window has loaded, and then closes the window.
 * DoModal stores the action and a dispatcher monitor and then blocks in ShowDialog. Loaded queues
 * ExecuteAction at Background priority on the main dispatcher, so the window can render before the
 * action starts. ExecuteAction disposes the monitor, runs the action, logs and rethrows any
 * failure, and in every case pumps dispatcher work before Close, which ends ShowDialog.
 */
namespace Alsaren.Services.UIService.Templates
{
    using System;
    using System.Windows;
    using System.Windows.Threading;

    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Utilities;

    /// <summary>
    /// Interaction logic for ModalActionWindow.xaml
    /// </summary>
    public partial class ModalActionWindow : IModalActionWindow
    {
        private Action _action;

        internal static bool _debugModalAction;

        /// <summary>
        /// Monitor the application while do modal action.
        /// </summary>
        private IdleHelper.DispatcherMonitor _monitor;

        public ModalActionWindow()
        {
            InitializeComponent();

            Loaded += OnWindowLoaded;
        }

        void IModalActionWindow.DoModal(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            _action = action;
            // This lives only from here until ExecuteAction starts, which disposes it before the
            // action runs.
            _monitor = new IdleHelper.DispatcherMonitor("DoModal");

            ShowDialog();
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            Logger.ForceWriteLine("Do modal action loaded");
            ServiceManager.MainDispatcher.BeginInvoke(new Action(ExecuteAction), DispatcherPriority.Background);
        }

        private void ExecuteAction()
        {
            try
            {
                try
                {
                    // disable monitoring
                    if (_monitor != null)
                    {
                        _monitor.Dispose();
                        _monitor = null;
                    }
                    Logger.ForceWriteLine("Do modal action runs");
                    if (_action != null)
                    {
                        _action();
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("DoModalAction failed. ex:{0}", ex);
                    // The finally block below still runs while the exception is rethrown, so the
                    // window closes even when the action fails.
                    throw;
                }
            }
            finally
            {
                Logger.ForceWriteLine("Do modal action DoEvents");
                // Runs at ApplicationIdle whether the action succeeded or threw, just before the
                // window closes.
                IdleHelper.DoEvents(DispatcherPriority.ApplicationIdle);
                Logger.ForceWriteLine("Do modal action Close");
                Close();
            }
        }
    }
}
