/*
 * License entry window that binds to a LicenseWindowViewModel. It closes after a license is
 * applied unless the trial still counts as expired, and it places itself by monitor configuration.
 */
using Alsaren.Infrastructure;
using Alsaren.Modules.LogonModule.Logon;
using Alsaren.Services.InputServices;
using Alsaren.Services.StorageVolumeService.Utilities;
using System.Windows;

namespace Alsaren.Presentation.Shell.Logon
{
    /// <summary>
    /// Logon set license window
    /// </summary>
    public partial class LicenseWindow : ILocationUpdater
    {
        private readonly LicenseWindowViewModel _licenseWindowViewModel;

        public LicenseWindow()
        {
            InitializeComponent();
            _licenseWindowViewModel = new LicenseWindowViewModel();
            // Unsubscribed again only when the window closes after a successful apply.
            _licenseWindowViewModel.ApplyLicenseExecuted += OnApplyLicenseExecuted;
            DataContext = _licenseWindowViewModel;

            //To ensures the all pre-binding processes( such as changevalueexecuting etc.) is complete
            Loaded += OnLoaded;

            MonitorConfiguration.AddWindow(this);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Detached on first load so focus is set only once.
            Loaded -= OnLoaded;
            LicenseInputTextBox.Focus();
        }

        private void OnApplyLicenseExecuted(object sender, System.EventArgs e)
        {
            // Closes only when MachineTrialExpired is false. Otherwise the input is cleared and
            // refocused for another try.
            if (_licenseWindowViewModel.MachineTrialExpired == false)
            {
                _licenseWindowViewModel.ApplyLicenseExecuted -= OnApplyLicenseExecuted;
                Close();
            }
            else
            {
                LicenseInputTextBox.Clear();
                LicenseInputTextBox.Focus();
            }
        }

        #region ILocationUpdater Members

        void ILocationUpdater.UpdateLocation()
        {
            // With a secondary monitor, the window moves to that monitor's top-left corner and
            // keeps its other settings.
            if (MonitorConfiguration.SecondaryMonitor != null)
            {
                //set window location according secondary monitor configuration
                var bounds = MonitorConfiguration.SecondaryMonitor.Bounds;
                Top = bounds.Y;
                Left = bounds.X;
                return;
            }
            else
            {
                // Position comes from the TouchWindowPos settings, defaulting to "0". int.Parse
                // throws if a stored value is not an integer.
                var left = ResourceManager.AppSettings("TouchWindowPos", "Left", "0");
                var top = ResourceManager.AppSettings("TouchWindowPos", "Top", "0");
                Left = int.Parse(left);
                Top = int.Parse(top);
                WindowStyle = WindowStyle.ThreeDBorderWindow;
                Topmost = false;
                SetValue(Alsaren.Presentation.Controls.Primitives.AlsarenScrollViewer.SupportTouchProperty, false);
            }
        }

        #endregion
    }
}
