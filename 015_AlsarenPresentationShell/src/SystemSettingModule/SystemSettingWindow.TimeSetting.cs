using System;
using Alsaren.Modules.SystemSettingModule.ViewModels.DateTime;

namespace Alsaren.Presentation.Shell.SystemSettingModule
{
    /// <summary>
    /// Written from its caller: the general page's time asks for the time setting window, which
    /// sets the clock through its view model and closes when that is confirmed or cancelled.
    /// </summary>
    public partial class SystemSettingWindow
    {
        private void OnPopupTimeSettingWindow(object sender, EventArgs e)
        {
            if (_timeSettingWindow != null)
            {
                _timeSettingWindow.Activate();
                return;
            }
            var viewModel = new TimeSettingViewModel("TimeSetting");
            var window = new TimeSettingWindow { DataContext = viewModel };
            viewModel.WindowClosed += (s, args) => window.Close();
            window.Closed += (s, args) => _timeSettingWindow = null;
            _timeSettingWindow = window;
            window.Show();
        }
    }
}
