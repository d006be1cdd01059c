/*
 * Shows a monitor view model as a window. The constructor binds to the view model, copies its
 * position and size, and subscribes to its Closed event, so the view model decides when this
 * window closes. The touch-panel button first closes the parent through the view model's
 * Parent.CloseCommand and then opens the touch calibration window modally.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Presentation.Shell.SystemSettingModule
{
    /// <summary>
    /// MonitorDiagnosticWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorDiagnosticWindow : Presentation.Controls.Primitives.UiServiceAwareWindow
    {
        private readonly MonitorViewModel _dataContext;
        public MonitorDiagnosticWindow(MonitorViewModel vm)
        {
            this.InitializeComponent();
            _dataContext = vm;
            DataContext = _dataContext;
            _dataContext.Closed += OnClosed;
            Top = _dataContext.Top;
            Left = _dataContext.Left;
            Width = _dataContext.Width;
            Height = _dataContext.Height;
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // Unsubscribing before Close stops the view model from keeping a reference to this
            // closed window.
            _dataContext.Closed -= OnClosed;
            Close();
        }

        private void OnTouchPanelDiagnosticClick(object sender, RoutedEventArgs e)
        {
            _dataContext.Parent.CloseCommand.Execute(null);
            var win = new TouchCalibrationDiagnosticWindow();
            win.ShowDialog();
        }
    }
}
