/*
 * Represents the DICOM worklist server in the settings with title, address and port fields, bound
 * to SysSettingParamKeys entries, plus a Test button. A connection test copies two sets of values
 * into the setting manager's worklist "Test" parameters: the local node's title, address and port,
 * found through the parent page, and this group's own values. It then sets the worklist enable
 * test flag to true and back to false. The result is true only if the flag reads true and no
 * exception occurs.
 */
using System;
using System.Net.Mime;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.DICOM;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels;
using Alsaren.Services.SystemServices;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.DICOM
{
	public class WorkListSCPGroupViewModel : DicomServiceGroupViewModel
	{
		private readonly ListPageViewModel _parent;
        /// <summary>
        /// Name passed to the base constructor for this group.
        /// </summary>
        public const string WorklistGroupTitle = "DICOMWorklistSCPSetting";
		public WorkListSCPGroupViewModel(ListPageViewModel parent):
            base(WorklistGroupTitle)
		{
			_parent = parent;
            Parameters.Add(this.TestCommand);
		}

		protected override void Initialize()
		{
			this.Title = new SingleStringViewModel(SysSettingParamKeys.DICOMWorklistSCPTitle);
			this.Address = new IpAddressViewModel(SysSettingParamKeys.DICOMWorklistSCPAddress);
			this.Port = new PortViewModel(SysSettingParamKeys.DICOMWorklistSCPPort);
			this.TestCommand = new SingleButtonViewModel("TestAttention", "Test", OnTestCommandExecute);
		}

		protected override bool TestConnection()
		{
			// The seven looked-up parameters are used without null checks, so every key must exist
			// or an assignment throws outside the try.
			var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
			var titeParamtest = systemSettingManager.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMLocalTitleTest);
			var localIPParamtest = systemSettingManager.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMLocalAddressTest);
			var localPortParamtest = systemSettingManager.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMLocalPortTest);
			var isEnableWorklistTest = systemSettingManager.Parameters.GetItem<BoolParameter>(SysSettingParamKeys.DICOMEnableWorklistTest);
			var svrTitileParamtest = systemSettingManager.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMWorklistSCPTitleTest);
			var svrIPParamtest = systemSettingManager.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMWorklistSCPAddressTest);
			var svrPortParamtest = systemSettingManager.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMWorklistSCPPortTest);

			//将本地服务器这个视图中存储的参数赋值给Worklist服务器的测试参数
			var local = ((DicomSettingsViewModel)_parent).LocalGroupViewModel;
			if (local != null)
			{
				titeParamtest.Value = local.Title.Value;
				localIPParamtest.Value = local.Address.Value;
				localPortParamtest.Value = local.Port.Value;
			}
			// The flag is held false while the three server values are written, and it turns true
			// only after they are all in place.
			isEnableWorklistTest.Value = false;
			svrTitileParamtest.Value = this.Title.Value;
			svrIPParamtest.Value = this.Address.Value;
			svrPortParamtest.Value = this.Port.Value;
			try
			{
				// Only this assignment is guarded. If it throws, or if the flag reads false
				// afterwards, the method returns false.
				isEnableWorklistTest.Value = true;
				if (!isEnableWorklistTest.Value)
					return false;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				// Restores the flag to false on every way out of the try block.
				isEnableWorklistTest.Value = false;
			}
			return true;
		}
	}
}
