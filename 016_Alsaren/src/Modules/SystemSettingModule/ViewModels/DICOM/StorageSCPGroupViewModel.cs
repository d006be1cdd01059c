/*
 * Represents the DICOM storage server in the settings with title, address and port fields plus a
 * Test button. Its connection test copies two sets of values into the setting manager's "Test"
 * parameters: the local node's values, reached through the parent page, and this group's own
 * values. It then sets the storage enable test flag to true and restores it to false. The result
 * is true only when the flag reads true and nothing throws.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;
using Alsaren.Models.Base.Parameters;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.DICOM;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels;
using Alsaren.Services.SystemServices;
using Alsaren.Infrastructure.DataTypes;


namespace Alsaren.Modules.SystemSettingModule.ViewModels.DICOM
{
	public class StorageSCPGroupViewModel : DicomServiceGroupViewModel
	{
		/// <summary>
		/// Page that owns this group; TestConnection requires it to be a DicomSettingsViewModel.
		/// </summary>
		private readonly ListPageViewModel _parent;

        public const string GroupTitle = "StorageSCPSetting";
		public const string StorageSCPTitle="DICOMStorageSCPTitle";
		public const string StorageSCPAddress="DICOMStorageSCPAddress";
		public const string StorageSCPPort = "DICOMStorageSCPPort";
		public const string EnableStorage = "DICOMEnableStorage";

		public StorageSCPGroupViewModel(ListPageViewModel parent)
			: base(GroupTitle)
		{
			_parent = parent;
			Parameters.Add(this.TestCommand);
		}

		protected override void Initialize()
		{
			Title = new SingleStringViewModel(StorageSCPTitle);
		    Address = new IpAddressViewModel(StorageSCPAddress);
		    Port = new PortViewModel(StorageSCPPort);
		    TestCommand = new SingleButtonViewModel("TestAttention", "Test", OnTestCommandExecute);
		}

		protected override bool TestConnection()
		{
			// All seven parameters are dereferenced without null checks, so each key must exist.
			// Otherwise the assignments throw before the try block.
			var _systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
			var titeParamtest = _systemSettingManager.Parameters.GetItem<StringParameter>("DICOMLocalTitleTest");
			var localIPParamtest = _systemSettingManager.Parameters.GetItem<StringParameter>("DICOMLocalAddressTest");
			var localPortParamtest = _systemSettingManager.Parameters.GetItem<StringParameter>("DICOMLocalPortTest");
			var isEnableStorageTest = _systemSettingManager.Parameters.GetItem<BoolParameter>("DICOMEnableStorageTest");
			var svrTitileParamtest = _systemSettingManager.Parameters.GetItem<StringParameter>("DICOMStorageSCPTitleTest");
			var svrIPParamtest = _systemSettingManager.Parameters.GetItem<StringParameter>("DICOMStorageSCPAddressTest");
			var svrPortParamtest = _systemSettingManager.Parameters.GetItem<StringParameter>("DICOMStorageSCPPortTest");
			//将本地服务器这个视图中存储的参数赋值给存储服务器的测试参数
			var local = ((DicomSettingsViewModel)_parent).LocalGroupViewModel;
			if (local != null)
			{
				titeParamtest.Value = local.Title.Value;
				localIPParamtest.Value = local.Address.Value;
				localPortParamtest.Value = local.Port.Value;
			}
			// The flag stays false while the server title, address and port are written, and it
			// turns true only after all three are set.
			isEnableStorageTest.Value = false;
			svrTitileParamtest.Value = Title.Value;
			svrIPParamtest.Value = Address.Value;
			svrPortParamtest.Value = Port.Value;
			try
			{
				// The only step inside the try. An exception from it, or a flag that reads false
				// afterwards, gives false.
				isEnableStorageTest.Value = true;
				if (!isEnableStorageTest.Value)
					return false;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				// Every exit path resets the flag to false, including the return true.
				isEnableStorageTest.Value = false;
			}
			return true;
		}
	}
}
