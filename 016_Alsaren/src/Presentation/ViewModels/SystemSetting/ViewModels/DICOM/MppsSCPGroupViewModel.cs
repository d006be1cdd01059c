/*
 * Holds the MPPS SCP title, address and port fields and a test button. The test copies the local
 * node settings from the parent DicomSettingsViewModel and these SCP values into the system
 * setting manager's test parameters. It then raises the MPPS test flag, reads it back, and clears
 * it again on every path.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.SystemSettingModule.ViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.DICOM;
using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;
using Alsaren.Services.SystemServices;

namespace Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.DICOM
{
    public class MppsSCPGroupViewModel : DicomServiceGroupViewModel
    {
        private readonly ListPageViewModel _parent;
        /// <summary>
        /// Resource key passed to the base as the group name.
        /// </summary>
        public const string MppsGroupTitle = "DICOMMppsSCPSetting";

        /// <summary>
        /// The test button is added to the group's parameter list so it is shown with the other
        /// fields.
        /// </summary>
        public MppsSCPGroupViewModel(ListPageViewModel parent)
            : base(MppsGroupTitle)
        {
            _parent = parent;
            Parameters.Add(TestCommand);
        }

        protected override void Initialize()
        {
            // Title accepts up to 1024 characters; the address field is capped at 15, which fits a
            // dotted IPv4 address such as 255.255.255.255.
            Title = new SingleStringViewModel(
                   SysSettingParamKeys.DICOMMppsSCPTitle, 1024, false);

            Address = new IpAddressViewModel(
                SysSettingParamKeys.DICOMMppsSCPAddress, 15);

            Port = new PortViewModel(SysSettingParamKeys.DICOMMppsSCPPort);

            // Pressing the button runs OnTestCommandExecute, which is expected to reach
            // TestConnection.
            TestCommand = new SingleButtonViewModel("TestAttention", "Test", OnTestCommandExecute);
        }

        /// <summary>
        /// Every parameter is fetched by its "...Test" key, so these writes touch the test
        /// parameters rather than the saved settings keyed without that suffix.
        /// </summary>
        protected override bool TestConnection()
        {
            //  Set parameter before test.
            var service = ServiceManager.Instance.GetService<ISystemSettingManager>();
            var localTitleParam = service.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMLocalTitleTest);
            var localIpParam = service.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMLocalAddressTest);
            var localPortParam = service.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMLocalPortTest);
            var isMppsMeasureEnable = service.Parameters.GetItem<BoolParameter>(SysSettingParamKeys.DICOMEnableMppsTest);

            var scpTitleParam = service.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMMppsSCPTitleTest);
            var scpIpParam = service.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMMppsSCPAddressTest);
            var scpPortParam = service.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMMppsSCPPortTest);

            // This is a direct cast, so a parent that is not a DicomSettingsViewModel throws
            // InvalidCastException. When there is no local group, the local test parameters keep
            // their previous values.
            var localOption = ((DicomSettingsViewModel)_parent).LocalGroupViewModel;
            if (localOption != null)
            {
                localTitleParam.Value = localOption.Title.Value;
                localIpParam.Value = localOption.Address.Value;
                localPortParam.Value = localOption.Port.Value;
            }
            // The flag is cleared before the SCP values are written, so setting it true below is
            // always a change from false.
            isMppsMeasureEnable.Value = false;

            scpTitleParam.Value = Title.Value;
            scpIpParam.Value = Address.Value;
            scpPortParam.Value = Port.Value;
            try
            {
                // The result is false if the flag does not read back true or if setting it throws.
                // The finally block resets the flag in all three outcomes, including the early
                // return.
                isMppsMeasureEnable.Value = true;
                if (!isMppsMeasureEnable.Value) return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                isMppsMeasureEnable.Value = false;
            }
            return true;
        }
    }
}
