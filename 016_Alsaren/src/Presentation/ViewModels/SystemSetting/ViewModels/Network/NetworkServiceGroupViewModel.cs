/*
 * Sets the test dialog messages for a network service group by subclass: "FTP" for
 * FTPGroupViewModel and "vCloud" for RdGroupViewModel. The base TestConnection reports success.
 */
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.SystemSettingModule.ViewModels.FTP;
using Alsaren.Modules.SystemSettingModule.ViewModels.RemoteDiagnosis;

namespace Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.Network
{
    public class NetworkServiceGroupViewModel : ServiceWithTestGroupViewModel
    {
        public NetworkServiceGroupViewModel(string name)
            : base(name)
        {
            // The checks run in the base constructor against the runtime type. Other subclasses
            // get no messages assigned here.
            if (this is FTPGroupViewModel)
            {
                MessageTitle = FormatMessageTitle("TestServerTitle", "FTP");
                MessageComplete = FormatMessageTitle("TestServerSucess", "FTP");
                MessageFailed = FormatMessageTitle("TestServerFailed", "FTP");
            }
            else if (this is RdGroupViewModel)
            {
                MessageTitle = FormatMessageTitle("TestServerTitle", "vCloud");
                MessageComplete = FormatMessageTitle("TestServerSucess", "vCloud");
                MessageFailed = FormatMessageTitle("TestServerFailed", "vCloud");
            }
        }

        /// <summary>
        /// Unconditional success unless a subclass overrides it.
        /// </summary>
        protected override bool TestConnection()
        {
            return true;
        }
    }
}
