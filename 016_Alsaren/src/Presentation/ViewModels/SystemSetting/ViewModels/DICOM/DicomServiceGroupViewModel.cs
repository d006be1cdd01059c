/*
 * Sets the test dialog's title, success and failure messages for a DICOM service group from the
 * subclass being built (Storage, Worklist, Print or MPPS). Each message is formatted from the same
 * key with that service label. The base TestConnection reports success without any check, and
 * MppsSCPGroupViewModel overrides it.
 */
using Alsaren.Modules.SystemSettingModule.ViewModels.DICOM;
using Alsaren.Services.SystemServices;

namespace Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.DICOM
{
    public class DicomServiceGroupViewModel : ServiceWithTestGroupViewModel
    {
        public DicomServiceGroupViewModel(string name)
            : base(name)
        {
            // These type checks run in the base constructor and see the runtime subclass. For any
            // other type, none of the three messages are assigned here.
            if (this is StorageSCPGroupViewModel)
            {
                MessageTitle = FormatMessageTitle("TestServerTitle", "Storage");
                MessageComplete = FormatMessageTitle("TestServerSucess", "Storage");
                MessageFailed = FormatMessageTitle("TestServerFailed", "Storage");
            }
            else if (this is WorkListSCPGroupViewModel)
            {
                MessageTitle = FormatMessageTitle("TestServerTitle", "Worklist");
                MessageComplete = FormatMessageTitle("TestServerSucess", "Worklist");
                MessageFailed = FormatMessageTitle("TestServerFailed", "Worklist");
            }
            else if (this is PrintScpGroupViewModel)
            {
                MessageTitle = FormatMessageTitle("TestServerTitle", "Print");
                MessageComplete = FormatMessageTitle("TestServerSucess", "Print");
                MessageFailed = FormatMessageTitle("TestServerFailed", "Print");
            }
            else if (this is MppsSCPGroupViewModel)
            {
                MessageTitle = FormatMessageTitle("TestServerTitle", "MPPS");
                MessageComplete = FormatMessageTitle("TestServerSucess", "MPPS");
                MessageFailed = FormatMessageTitle("TestServerFailed", "MPPS");
            }
        }
        /// <summary>
        /// Always reports success; a subclass that really tests must override this.
        /// </summary>
        protected override bool TestConnection()
        {
            return true;
        }
    }
}
