/*
 * Builds the MPPS tab of the DICOM settings page: an enable toggle plus one MPPS SCP group whose
 * visibility follows that toggle.
 */
using System;
using System.Linq;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.DICOM;
using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;

namespace Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.DICOM
{
    public class MppsOptionViewModel : DicomFeatureTabViewModelBase
    {
        public MppsOptionViewModel(string name, DicomSettingsViewModel parent)
            : base(name, parent)
        {
        }

        /// <summary>
        /// The group is given Owner as its parent, and MppsSCPGroupViewModel later casts that
        /// parent to DicomSettingsViewModel.
        /// </summary>
        protected override void CreateParameters()
        {
            CreateEnableUiParameter(SysSettingParamKeys.DICOMEnableMpps);
            AddGroupViewModelItem(new MppsSCPGroupViewModel(Owner));
        }

        /// <summary>
        /// The group is hidden when the toggle is cleared and shown when it is checked. A sender
        /// that is not a BoolViewModel, or a missing MPPS group, leaves visibility unchanged.
        /// </summary>
        protected override void EnableOnIsCheckedChanged(object sender, EventArgs eventArgs)
        {
            var enableUi = sender as BoolViewModel;
            if (enableUi != null)
            {
                var mpps = GroupViewModelItems.FirstOrDefault(x=>x is MppsSCPGroupViewModel);
                if (mpps != null)
                {
                    mpps.IsVisible = enableUi.IsChecked;
                }
            }
        }
    }
}
