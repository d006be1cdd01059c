/*
 * Keeps the selected settings tab's Active flag in step with this view's visibility: when the view
 * is shown or hidden, the handler below finds the selected tab's view model through the
 * DataContext and sets its Active flag to match.
 */
using System.Windows;

using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels;

namespace vCloud.Windows.Views.SystemSetting
{
    /// <summary>
    /// Interaction logic for SystemSettingView.xaml
    /// </summary>
    public partial class SystemSettingView : ClientContentView
    {
        public SystemSettingView()
        {
            // Builds the elements declared in the view's markup before the view is used.
            InitializeComponent();
        }

        /// <summary>
        /// Reads IsVisible rather than e.NewValue, and tests the selected tab against each view
        /// model type in turn, stopping at the first match.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SystemSettingViewModel systemSettingViewModel = DataContext as SystemSettingViewModel;
            // A null DataContext or one of another type leaves every tab unchanged.
            if (systemSettingViewModel != null)
            {
                if (IsVisible)
                {
                    var model = systemSettingViewModel.SelectedTabItem as SystemDeviceInfoViewModel;
                    if (model != null)
                    {
                        model.Active = true;
                        return;
                    }

                    var agent = systemSettingViewModel.SelectedTabItem as AgentSettingTabItemViewModel;
                    if (agent != null)
                    {
                        agent.Active = true;
                        return;
                    }
                }
                else
                {
                    var model = systemSettingViewModel.SelectedTabItem as SystemDeviceInfoViewModel;
                    if (model != null)
                    {
                        model.Active = false;
                        return;
                    }

                    var agent = systemSettingViewModel.SelectedTabItem as AgentSettingTabItemViewModel;
                    if (agent != null)
                    {
                        agent.Active = false;
                        return;
                    }

                    // The detection assistant tab is only switched off here; the visible branch
                    // has no case for it, so showing the view leaves its flag as it was.
                    var da = systemSettingViewModel.SelectedTabItem as DetectionAssistantTabItemViewModel;
                    if (da != null)
                    {
                        da.Active = false;
                    }
                }
            }
        }
    }
}
