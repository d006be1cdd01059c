/*
 * A Window that registers itself with the IUiService from ServiceManager when it is constructed
 * and unregisters when it closes. The protected Recover flag lets a subclass take the window out
 * of the service early, which also detaches the Closed handler. Setting the flag back re-registers
 * the window and reattaches the handler. Every step skips the service when GetService returns
 * null.
 */
using System.Windows;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;

namespace Alsaren.Presentation.Controls.Primitives
{
    public class UiServiceAwareWindow : Window
    {
        private bool _recover;

        protected bool Recover
        {
            get { return _recover; }
            set
            {
                // This guard stops repeated sets from registering or unregistering the window
                // twice.
                if (_recover == value) return;
                _recover = value;
                if (_recover)
                {
                    var uiService = ServiceManager.Instance.GetService<IUiService>();
                    if (uiService != null)
                    {
                        uiService.UnRegisterWindow(this);
                    }
                    Closed -= OnClosed;
                }
                else
                {
                    var uiService = ServiceManager.Instance.GetService<IUiService>();
                    if (uiService != null)
                    {
                        uiService.RegisterWindow(this);
                    }
                    Closed += OnClosed;
                }
            }
        }

        public UiServiceAwareWindow()
        {
            Closed += OnClosed;
            _recover = false;
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            if (uiService != null)
            {
                uiService.RegisterWindow(this);
            }
        }

        private void OnClosed(object sender, System.EventArgs eventArgs)
        {
            // Detaching the handler first means the unregistration runs only once for each
            // registration.
            Closed -= OnClosed;
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            if (uiService != null)
            {
                uiService.UnRegisterWindow(this);
            }
        }
    }
}
