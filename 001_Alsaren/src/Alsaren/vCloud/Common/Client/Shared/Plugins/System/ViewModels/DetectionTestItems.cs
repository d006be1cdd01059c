using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels
{
    /// <summary>
    /// Written from its callers (the detection assistant's item views): one check of the device
    /// check and its result.
    /// </summary>
    public abstract class TestItem : ViewModel
    {
        private Quality _quality;

        public Quality Quality
        {
            get => _quality;
            set
            {
                if (_quality == value) return;
                _quality = value;
                OnPropertyChanged(() => Quality);
            }
        }
    }

    /// <summary>
    /// The network speed check; its view shows the results again once it has a quality.
    /// </summary>
    public class NetworkTestItem : TestItem
    {
    }

    /// <summary>
    /// The microphone check; its view sets Perfect when a voice was heard, else Bad.
    /// </summary>
    public class MicTestItem : TestItem
    {
    }

    /// <summary>
    /// The terminal screen and camera check; a retest (its count is the parameter) clears the
    /// result.
    /// </summary>
    public class TerminalTestItem : TestItem
    {
        public TerminalTestItem()
        {
            ReTestCommand = new ButtonCommand(o => Quality = Quality.Unknown, "ReTest");
        }

        public ButtonCommand ReTestCommand { get; }
    }
}
