/*
 * Wraps a WPF Dispatcher so shared client code can run work on the UI thread, either waiting for
 * it with Invoke or queuing it with BeginInvoke.
 */
using System;
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using vCloud.Windows.Views;

namespace vCloud.Windows.Utilities
{
    public class MainDispatcher : IMainDispatcher
    {
        public Action<Action> UIInvoke { get; set; }
        private readonly System.Windows.Threading.Dispatcher _dispatcher;

        public MainDispatcher(System.Windows.Threading.Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public void Invoke(Action action) { _dispatcher.Invoke(action); }

        public void BeginInvoke(Action action) {  _dispatcher.BeginInvoke(action,null);}

        /// <summary>
        /// Opens a ModalActionWindow owned by the main window on the UI thread; ShowDialog keeps
        /// this call blocked until the window closes.
        /// </summary>
        public void DoModalAction(Action action, string description = null, Action contiueAction = null) {
            Invoke(() => {
                var window = new ModalActionWindow(action, description);
                window.Owner = Application.Current.MainWindow;
                window.ShowDialog();
            });
        }

        /// <summary>
        /// Forwards the interface member to the public overload.
        /// </summary>
        void IMainDispatcher.DoModalAction(Action action, string description) => DoModalAction(action, description);

        public void CheckUpgrade(Action action, string description = null) { throw new NotSupportedException(); }
    }
}
