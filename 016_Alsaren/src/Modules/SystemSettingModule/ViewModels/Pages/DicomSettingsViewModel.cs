/*
 * DICOM settings page holding one DicomFeaturesGroupViewModel, created with this page as its
 * owner. That group exposes general, storage, worklist, MPPS and print option view models, each
 * with its own list of groups. InitializeParameters walks every one of those lists and initializes
 * each group's parameters. It then refreshes group status for every option set except the general
 * options.
 */
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;
using Alsaren.Modules.SystemSettingModule.ViewModels.DICOM;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Pages
{
    public class DicomSettingsViewModel : ListPageViewModel
    {
        /// <summary>
        /// Looks up the group named "DicomFeatures" and returns the first LocalGroupViewModel among
        /// its general option groups; returns null when either one is missing.
        /// </summary>
        internal LocalGroupViewModel LocalGroupViewModel
        {
            get
            {
                DicomFeaturesGroupViewModel dicomFeaturesGroupViewModel=GroupViewModels.FirstOrDefault(x => x.Name == "DicomFeatures") as DicomFeaturesGroupViewModel;
                if(dicomFeaturesGroupViewModel != null)
                {
                    return dicomFeaturesGroupViewModel.GeneralOptionVm.GroupViewModelItems.FirstOrDefault(x => x is LocalGroupViewModel) as LocalGroupViewModel;
                }
                return null;
            }   
        }

        public DicomSettingsViewModel(string name, SystemSettingWindowViewModel parent)
            : base(name, parent)
        {
            // CreateParameters adds the features group and then calls InitializeParameters, so
            // values are filled during construction.
            CreateParameters();
        }
        
        protected override void CreateParameters()
        {
            var dfGvm = new DicomFeaturesGroupViewModel(this);
            GroupViewModels.Add(dfGvm);

            InitializeParameters();
        }

        public override void InitializeParameters()
        {
            // Returns without doing anything when there is no group or the first group is not a
            // DicomFeaturesGroupViewModel.
            var firstOrDefault = GroupViewModels.FirstOrDefault();
            if (firstOrDefault == null) return;
            var dfGvm = (firstOrDefault as DicomFeaturesGroupViewModel);
            if (dfGvm == null)
                return;

            // General options get their parameters initialized but no UpdateGroupStatus call,
            // unlike the four option sets that follow.
            var vms = dfGvm.GeneralOptionVm.GroupViewModelItems;
            foreach (var gvm in vms)
            {
                InitializeGroupViewModelParameters(gvm);
            }

            vms = dfGvm.StorageOptionVm.GroupViewModelItems;
            foreach (var gvm in vms)
            {
                InitializeGroupViewModelParameters(gvm);
            }
            dfGvm.StorageOptionVm.UpdateGroupStatus();

            vms = dfGvm.WorklistOptionVm.GroupViewModelItems;
            foreach (var gvm in vms)
            {
                InitializeGroupViewModelParameters(gvm);
            }
            dfGvm.WorklistOptionVm.UpdateGroupStatus();

            vms = dfGvm.MppsOptionVm.GroupViewModelItems;
            foreach (var gvm in vms)
            {
                InitializeGroupViewModelParameters(gvm);
            }
            dfGvm.MppsOptionVm.UpdateGroupStatus();

            vms = dfGvm.PrintOptionVm.GroupViewModelItems;
            foreach (var gvm in vms)
            {
                InitializeGroupViewModelParameters(gvm);
            }
            dfGvm.PrintOptionVm.UpdateGroupStatus();
        }
    }
}
