/*
 * Adapts the probe and application form for the simple UI, driving a
 * SimpleUIProbeApplicationViewModel that it creates on the first Initialize call. Activation puts
 * the form straight into edit state, marks the selected slot as editing and shows each category's
 * first reserved entry that is not user defined. The same display step is repeated when the slot
 * changes or factory defaults are restored. The remaining overrides decide which applications
 * count as modified when saved and how obsolete ones are removed. They also skip saving parameters
 * when the selected slot's probe differs from the live probe.
 */
namespace Alsaren.Modules.SimpleUIModule.View.V2
{
    using System.Linq;
    using System.Windows;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.CustomEventArgs;
    using Alsaren.Modules.ProbApplicationModule.View;

    using Alsaren.Infrastructure.Enums;
    using Alsaren.Models.Base;
    using Alsaren.Models.Base.ProbeAndApplications;

    public class SimpleUIProbAppFormViewModel : ProbAppFormViewModel
    {
        /// <summary>
        /// Creates and initializes the probe application view model once; a second call only logs
        /// an error and leaves the first instance in place.
        /// </summary>
        public override void Initialize(IProbeManager probeManager)
        {
            if (this.ProbeApplication == null)
            {
                Logger.WriteLineInfo("Initialize SimpleUIProbAppFormViewModel.");

                this.ProbeApplication = new SimpleUIProbeApplicationViewModel();
                this.ProbeApplication.Initialize(probeManager, true);
                this.ProbeManager = probeManager;
            }
            else
            {
                Logger.WriteLineError("SimpleUIProbAppFormViewModel can  initialize only once.");
            }
        }

        public override void OnActive()
        {
            base.OnActive();
            // The Edit command is hidden because the form is in edit state from here on.
            this.Edit.IsVisible = false;
            this.ProbeApplication.State = WindowStateEnum.Edit;

            if (this.ProbeApplication.SelectedSlot != null)
            {
                // SimpleUIProbeApplicationViewModel.ChangeProbeSlot reads this flag to decide
                // whether switching slots applies the probe's preferred application.
                this.ProbeApplication.SelectedSlot.IsEditing = true;
                this.DisplayAvailableApplications();
                this.UpdateCommandsState();
            }
        }

        protected override void OnSelectedSlotChanged(object sender, System.EventArgs e)
        {
            this.DisplayAvailableApplications();
            this.UpdateCommandsState();
        }

        protected override void UpdateCommandsStateIfSelectedSlotIsNull()
        {
            // Hides all seven commands when no slot is selected.
            Reset.IsVisible = Delete.IsVisible = SetAsDefApp.IsVisible = SaveAndExit.IsVisible = this.Save.IsVisible = this.Rename.IsVisible = this.Edit.IsVisible = false;
        }

        protected override bool CheackApplicationCanRename(ApplicationInfo applicationInfo)
        {
            // Any non-null application may be renamed, reserved ones included.
            return applicationInfo != null;
        }

        protected override void DisplayAvailableApplications()
        {
            if (this.ProbeApplication.SelectedSlot == null)
            {
                return;
            }

            var applicationCategories = this.ProbeApplication.SelectedSlot.ApplicationCategories;

            // In edit state, which this screen keeps while active, the first reserved,
            // non-user-defined application of each category is made visible again.
            if (this.ProbeApplication.State == WindowStateEnum.Edit)
            {
                foreach (ApplicationCategoryViewModel applicationCategoryViewModel in applicationCategories)
                {
                    var applicationViewModels = applicationCategoryViewModel.Applications;

                    // Only the first match in each category is changed; categories without such an
                    // entry are left as they are.
                    var unChackedaApplicationViewModel = applicationViewModels.FirstOrDefault(t => t.ApplicationInfo.IsReserved && !t.ApplicationInfo.IsUserDefined);
                    if (unChackedaApplicationViewModel != null)
                    {
                        unChackedaApplicationViewModel.IsVisible = true;
                    }
                }
            }
        }

        protected override bool IsRelinkUserApplication(ApplicationInfo applicationInfo)
        {
            // True when a current application Id is set and differs from the entry's OriginalId;
            // an empty or null current Id never relinks.
            return !string.IsNullOrEmpty(this.CurrentApplicationId) && applicationInfo.OriginalId != this.CurrentApplicationId;
        }

        protected override void AddModifiedApplication(ProbeTypeInfo probeTypeInfo, ApplicationCategoryInfo modifiedCategoryInfo, ApplicationViewModel application)
        {
            var appInfo = application.ApplicationInfo;

            //// Detect reserved applciation is preferred
            if ((appInfo.IsPreferred && appInfo.Id != probeTypeInfo.Application) || appInfo.IsRenamed)
            {
                // Added when preferred and not the probe type's default application, or when
                // renamed; other entries are not written to the modified category.
                modifiedCategoryInfo.Applications.Add(application.ApplicationInfo);
            }
        }

        protected override bool CheckApplicationIsModified(ApplicationViewModel application, string probeApplicationId)
        {
            // Any one condition marks the entry as modified: user defined; visible and preferred
            // while not the probe's current application; or renamed.
            return (application.ApplicationInfo.IsUserDefined)
                   || (application.IsVisible && application.IsPreferred && application.ApplicationInfo.Id != probeApplicationId)
                   || application.ApplicationInfo.IsRenamed;
        }

        protected override void SelectedApplicationParametersSaved(string originalId)
        {
            var liveProbe = this.ProbeManager.ScanImage.LiveVisual.Probe;
            var selectedProbeSlot = this.ProbeApplication.SelectedSlot.ProbeSlot;
            // Saving is skipped only when both probes are known and their names differ; when
            // either is null, the base save runs.
            if (selectedProbeSlot != null && liveProbe != null && selectedProbeSlot.ProbeName != liveProbe.Name)
            {
                Logger.WriteLineInfo("Not execute saving preset. Selected Probe and LiveVisual Probe not match.");
            }
            else
            {
                base.SelectedApplicationParametersSaved(originalId);
            }
        }

        protected override void OnBackToFactoryDefault(object arg)
        {
            base.OnBackToFactoryDefault(arg);
            // Reapplies the edit-state visibility after the base restores factory defaults.
            this.DisplayAvailableApplications();
        }

        protected override void ProcessObsoleteApplication(ApplicationCategoryViewModel categoryViewModel, ApplicationViewModel application)
        {
            // Removes the entry from both the displayed list and the category model so the two
            // stay in step.
            categoryViewModel.Applications.Remove(application);
            categoryViewModel.CategoryInfo.Applications.Remove(application.ApplicationInfo);
        }

        /// <summary>
        /// Has no body and does not call the base, so this class leaves State unchanged here.
        /// </summary>
        protected override void ResetWindowState()
        {
        }

        protected override void OnExitToScan(object arg)
        {
            var slot = this.ProbeApplication.SelectedSlot;
            if (slot != null)
            {
                // Only the slot's first category raises the static refresh event, which reaches
                // every subscriber; this happens before the base exit runs.
                var firstDefaultApplicationCategroy = slot.ApplicationCategories.FirstOrDefault();
                if (firstDefaultApplicationCategroy != null)
                {
                    firstDefaultApplicationCategroy.RefreshApplications();
                }
            }
            base.OnExitToScan(arg);
        }
    }
}
