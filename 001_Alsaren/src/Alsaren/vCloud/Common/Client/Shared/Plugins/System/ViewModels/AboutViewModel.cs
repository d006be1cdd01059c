using System.Reflection;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels
{
    public class AboutViewModel : SettingOptionGroupViewModel
    {
        public string Version { get; }
        public string License { get; }
        public string Contact { get; }
        public string Copyright { get; }

        /// <summary>
        /// The log export button: the view runs the export and shows its progress in the text.
        /// </summary>
        public ButtonCommand ExportLogCommand { get; }

        public AboutViewModel(ISystemManager systemManager)
        {
            // Version.ToString gives the four-part form, for example 1.2.3.4.
            Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            License = systemManager.GetValue<string>("License");
            Contact = systemManager.GetValue<string>("Contact");
            Copyright = systemManager.GetValue<string>("Copyright");
            // No action delegate is passed, so this view model itself adds no behaviour to the
            // command beyond its "ExportLog" label.
            ExportLogCommand = new ButtonCommand(null, "ExportLog");
        }
    }
}
