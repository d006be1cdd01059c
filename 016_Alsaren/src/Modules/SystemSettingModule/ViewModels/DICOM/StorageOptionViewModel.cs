/*
 * Builds the DICOM storage tab from an enable toggle bound to the DICOMEnableStorage key and one
 * storage server group, and the group's visibility follows the toggle. CreateParameters is sealed
 * here, so subclasses cannot change this layout.
 */
using System;
using System.Linq;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.DICOM
{
    public class StorageOptionViewModel : DicomFeatureTabViewModelBase
    {
        public StorageOptionViewModel(string name, DicomSettingsViewModel owner)
            : base(name, owner)
        {
        }

        protected override sealed void CreateParameters()
        {
            CreateEnableUiParameter(SysSettingParamKeys.DICOMEnableStorage);
            // Owner becomes the group's parent. The group casts it back to DicomSettingsViewModel
            // to find the local settings during a test.
            AddGroupViewModelItem(new StorageSCPGroupViewModel(Owner));
        }

        protected override void EnableOnIsCheckedChanged(object sender, EventArgs eventArgs)
        {
            BoolViewModel boolSetting = sender as BoolViewModel;
            // A sender that is not a BoolViewModel and a missing storage group both leave
            // visibility unchanged; otherwise the first storage group shows or hides with the
            // toggle.
            if (boolSetting != null)
            {
                var printViewModel =
                    GroupViewModelItems.FirstOrDefault(x => x is StorageSCPGroupViewModel);
                if (printViewModel != null)
                {
                    printViewModel.IsVisible = boolSetting.IsChecked;
                }
            }
        }


    }
}
