using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels
{
    /// <summary>
    /// The system settings' agent setting tab. The settings view marks it Active while it is the selected tab of a shown view;
    /// no server message goes with it, so Active is local state only.
    /// </summary>
    public class AgentSettingTabItemViewModel : TabItemViewModel
    {
        private bool _active;

        public AgentSettingTabItemViewModel(string description) : base(description)
        {
        }

        public bool Active
        {
            get { return _active; }
            set
            {
                if (_active == value) return;
                _active = value;
                OnPropertyChanged(() => Active);
            }
        }
    }
}
