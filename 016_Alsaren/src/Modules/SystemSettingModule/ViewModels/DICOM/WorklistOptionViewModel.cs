/*
 * Builds the DICOM worklist tab from three parts: an enable toggle bound to DICOMEnableWorklist,
 * the worklist server group, and a "WorklistSpecialConfig" group. That group holds five on/off
 * options and one name-format choice. The toggle shows or hides only the server group, and the
 * special options group stays as it is whatever the toggle's state.
 */
using System;
using System.Linq;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.DICOM
{
    public class WorklistOptionViewModel : DicomFeatureTabViewModelBase
    {
        public WorklistOptionViewModel(string name, DicomSettingsViewModel owner)
            : base(name, owner)
        {
        }

        protected override sealed void CreateParameters()
        {
            CreateEnableUiParameter(SysSettingParamKeys.DICOMEnableWorklist);
            AddGroupViewModelItem(new WorkListSCPGroupViewModel(Owner));
            // These options are plain settings bound to their keys, and nothing in this class
            // reacts to their changes.
            var specialConfig = new GroupViewModel("WorklistSpecialConfig");
            specialConfig.Parameters.Add(new BoolViewModel(SysSettingParamKeys.WorklistSpecifyUserStation));

            specialConfig.Parameters.Add(
                            new BoolViewModel(SysSettingParamKeys.WorklistForceDateFormat));

            specialConfig.Parameters.Add(
                new BoolViewModel(SysSettingParamKeys.WorklistAutoLoad));

            specialConfig.Parameters.Add(

              new BoolViewModel(SysSettingParamKeys.WorklistPatientNameSBC));

            specialConfig.Parameters.Add(
              new BoolViewModel(SysSettingParamKeys.AutoSuccessWhenEndOfSequence));

            specialConfig.Parameters.Add(
        new ChoicesViewModel(SysSettingParamKeys.WorklistNameFormat));
            // Added after the server group, so it follows it in GroupViewModelItems.
            AddGroupViewModelItem(specialConfig);
        }

        protected override void EnableOnIsCheckedChanged(object sender, EventArgs eventArgs)
        {
            BoolViewModel boolSetting = sender as BoolViewModel;
            // A sender that is not a BoolViewModel is ignored. Otherwise only the first
            // WorkListSCPGroupViewModel found is shown or hidden.
            if (boolSetting != null)
            {
                var printViewModel =
                    GroupViewModelItems.FirstOrDefault(x => x is WorkListSCPGroupViewModel);
                if (printViewModel != null)
                {
                    printViewModel.IsVisible = boolSetting.IsChecked;
                }
            }
        }
    }
}
