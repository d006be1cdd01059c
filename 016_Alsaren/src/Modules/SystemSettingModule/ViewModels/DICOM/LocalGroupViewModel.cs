/*
 * Describes the local DICOM node's own settings as a group of three editable fields (title, IP
 * address and port), each bound to one of the setting keys below. Initialize builds the fields.
 * The print, storage and worklist groups copy the title, address and port of their owner's
 * LocalGroupViewModel when they run a connection test.
 */
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.DICOM;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.DICOM
{
    public class LocalGroupViewModel : DicomServiceGroupViewModel
    {
        /// <summary>
        /// Key passed to the base constructor as this group's name.
        /// </summary>
        public const string GroupTitle = "LocalSetting";

        public const string SCUTitle = "DICOMLocalTitle";

        public const string SCUAddress = "DICOMLocalAddress";

        public const string SCUPort = "DICOMLocalPort";

        private ListPageViewModel _parent;

        public LocalGroupViewModel(ListPageViewModel parent)
            :base(GroupTitle)
        {
            _parent = parent;
        }

        protected override void Initialize()
        {
            this.Title = new SingleStringViewModel(SCUTitle);
            this.Address = new IpAddressViewModel(SCUAddress);
            this.Port = new PortViewModel(SCUPort);
            // Only this group marks its address field active; the print, storage and worklist
            // groups leave theirs unchanged.
            this.Address.IsActive = true;
        }
    }
}
