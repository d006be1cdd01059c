/*
 * Runs a modal form over the probe slots in which the user picks, edits, renames, deletes, marks
 * as preferred or resets applications and chooses the boot scan mode. The constructor builds the
 * named button commands. Initialize must then run once to create ProbeApplication and store the
 * probe manager, since nearly every member dereferences both. OnActive subscribes to slot events
 * and captures the active slot's connection id, application ids, category and boot mode, and
 * OnDeActive removes those handlers. Edits live on the slot's view models until Save gathers
 * changed ApplicationInfo entries per category and passes them to
 * ProbeApplicationConfigurationManager; Delete and Reset also write through that manager and then
 * resync the view models.
 */
#region Using

using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Data.Common;
using System.Windows.Threading;
using System.Collections.Generic;

using Alsaren.Models.Base;
using Alsaren.Mode.Interfaces;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using  Alsaren.Modules.ProbApplicationModule.View;
using Alsaren.Models.Base.ProbeAndApplications;

using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;

using Logger = Alsaren.Infrastructure.Logger;
#pragma warning disable 1591

#endregion

namespace Alsaren.Modules.ProbApplicationModule.View
{
    public class ProbAppFormViewModel : ModalUiViewModel
    {
        #region Commands Implementation
        /// <summary>
        /// Holds every command under the name given to its ButtonCommand. The typed getters below
        /// fetch entries by the same strings ("Edit", "Rename", "Reset", "Save", "SaveExit",
        /// "Delete", "SetAsDefApp"), so a name changed in GenerateCommands or in an override has to
        /// change in its getter too.
        /// </summary>
        private readonly NamedList<Infrastructure.Commands.CommandBase> _commands = new NamedList<Infrastructure.Commands.CommandBase>(null, 4);

        public Infrastructure.Collections.INamedList<Infrastructure.Commands.CommandBase> Commands
        {
            get
            {
                return _commands;
            }
        }

        public Infrastructure.Commands.ButtonCommand Edit
        {
            get { return (Infrastructure.Commands.ButtonCommand)_commands["Edit"]; }
        }

        /// <summary>
        /// The getter walks the selected slot's categories in order and returns the first
        /// application flagged IsPreferred, or null when no slot is selected or nothing is flagged.
        /// The setter clears every flag in the slot first and then flags each application whose
        /// ApplicationInfo.Id equals the given one, in every category. An id listed in two
        /// categories therefore ends up flagged in both, while the getter returns the one in the
        /// earliest category.
        /// </summary>
        public ApplicationViewModel PreferredApplication
        {
            get
            {
                ApplicationViewModel preferredAppliactionViewModel = null;
                if (ProbeApplication.SelectedSlot == null)
                {
                    Logger.WriteLineVerbose("Get PreferredApplication: SelectedSlot is null.");
                }
                else
                {
                    foreach (var applicationCategoryViewModel in ProbeApplication.SelectedSlot.ApplicationCategories)
                    {
                        preferredAppliactionViewModel =
                            applicationCategoryViewModel.Applications.FirstOrDefault(x => x.IsPreferred);

                        // Stops at the first category holding a preferred application; later
                        // categories are not inspected.
                        if (preferredAppliactionViewModel != null) break;
                    }
                }

                return preferredAppliactionViewModel;
            }
            set
            {
                // A null value is ignored, so assigning null never clears the existing preference.
                if (value != null)
                {
                    if (ProbeApplication.SelectedSlot != null)
                    {
                        CleanMarks();

                        foreach (var applicationCategoryViewModel in ProbeApplication.SelectedSlot.ApplicationCategories)
                        {
                            // Matches by id rather than by instance, so the value may be any view
                            // model carrying the wanted ApplicationInfo.Id.
                            var selectedApplication =
                                applicationCategoryViewModel.Applications.FirstOrDefault(x => x.ApplicationInfo.Id == value.ApplicationInfo.Id);

                            if (selectedApplication != null)
                            {
                                selectedApplication.IsPreferred = true;
                            }
                        }
                    }
                    else
                    {
                        Logger.WriteLineVerbose("Set PreferredApplication: SelectedSlot is null.");
                    }
                }
            }          
        }

        /// <summary>
        /// Created by the first Initialize call and null before it; OnActive, UpdateCommandsState
        /// and the command handlers all dereference it.
        /// </summary>
        public ProbeApplicationViewModel ProbeApplication { get; protected set; }

        /// <summary>
        /// Captured in OnActive from the active slot's application and reassigned by a factory
        /// reset. These three fields are the reference point for linking reserved applications and
        /// for saving parameters.
        /// </summary>
        protected string CurrentApplicationCategory;
        /// <summary>
        /// Holds the application's own Id. UpdateCommandsState and OnSelectApplicationExecuted
        /// compare against it to decide whether the boot-mode selector is shown.
        /// </summary>
        protected string CurrentApplicationUniqueId;
        /// <summary>
        /// Holds OriginalId when it is non-empty and Id otherwise. Example: an application with Id
        /// "U1" and OriginalId "A" gives CurrentApplicationUniqueId "U1" and CurrentApplicationId
        /// "A"; with no OriginalId both are "U1".
        /// </summary>
        protected string CurrentApplicationId;

        /// <summary>
        /// Set by DoSave when the form's boot mode differs from the live visual's, and cleared on
        /// activation. OnExitToScan reads it to choose between re-applying the probe and forcing an
        /// application change.
        /// </summary>
        protected bool ApplicationBootModeChanged { get; set; }

        protected IProbeManager ProbeManager;

        /// <summary>
        /// Probe type list taken from the configuration manager when the form is built;
        /// SaveProbeApplications looks up the selected slot's probe in it by name.
        /// </summary>
        private readonly List<ProbeTypeInfo> _probes;
        /// <summary>
        /// Connection id of the slot that was active when the form opened. UpdateCommandsState
        /// enables Edit only for a selected slot with this same id. It keeps its previous value
        /// when activation finds no active slot.
        /// </summary>
        private int _currentProbConnectionId;
        /// <summary>
        /// Boot mode in effect when the form was activated. It comes from the live visual or, when
        /// that is Empty, from the default parameter.
        /// </summary>
        private SystemBootupScanMode _applicationBootScanMode;
        private SystemBootupScanMode _bootupScanMode;
        /// <summary>
        /// The boot-mode selector offers exactly these two modes.
        /// </summary>
        private readonly List<SystemBootupScanMode> _bootupScanModes = new List<SystemBootupScanMode>
        {
            SystemBootupScanModes.B,
            SystemBootupScanModes.Har
        };
        public List<SystemBootupScanMode> BootupScanModes
        {
            get { return _bootupScanModes; }
        }

        /// <summary>
        /// The mode picked in the form. It reaches the live visual only through DoSave, and only
        /// while the selector is visible.
        /// </summary>
        public SystemBootupScanMode BootupScanMode
        {
            get { return _bootupScanMode; }
            set
            {
                if (_bootupScanMode != value)
                {
                    _bootupScanMode = value;
                    RaisePropertyChanged(() => BootupScanMode);
                }
            }
        }
        
     

        private string _applicationBootupScanMode;
        public string ApplicationBootupScanMode
        {
            get { return _applicationBootupScanMode; }
            set
            {
                if (_applicationBootupScanMode != value)
                {
                    _applicationBootupScanMode = value;
                    RaisePropertyChanged(() => ApplicationBootupScanMode);
                }
            }
        }

        public Infrastructure.Commands.ButtonCommand Rename
        {
            get { return (Infrastructure.Commands.ButtonCommand)_commands["Rename"]; }
        }

        public Infrastructure.Commands.ButtonCommand Reset
        {
            get { return (Infrastructure.Commands.ButtonCommand)_commands["Reset"]; }
        }

        public Infrastructure.Commands.ButtonCommand Save
        {
            get { return (Infrastructure.Commands.ButtonCommand)_commands["Save"]; }
        }

        public Infrastructure.Commands.ButtonCommand SaveAndExit
        {
            get { return (Infrastructure.Commands.ButtonCommand)_commands["SaveExit"]; }
        }

        public Infrastructure.Commands.ButtonCommand Delete
        {
            get { return (Infrastructure.Commands.ButtonCommand)_commands["Delete"]; }
        }

        /// <summary>
        /// Reads and writes go through the selected slot; with no slot the getter returns null and
        /// the setter does nothing. Assigning the value already selected also does nothing, so
        /// OnSelectedApplicationChanged runs only on a real change.
        /// </summary>
        protected ApplicationViewModel SelectedApplication
        {
            get
            {
                if (ProbeApplication.SelectedSlot != null)
                    return ProbeApplication.SelectedSlot.SelectedApplication;

                return null;
            }
            set
            {
                if (ProbeApplication.SelectedSlot != null &&
                    ProbeApplication.SelectedSlot.SelectedApplication != value)
                {
                    ProbeApplication.SelectedSlot.SelectedApplication = value;

                    OnSelectedApplicationChanged(value);
                }
            }
        }

        public Infrastructure.Commands.ButtonCommand SetAsDefApp
        {
            get { return (Infrastructure.Commands.ButtonCommand)_commands["SetAsDefApp"]; }
        }

        #endregion
        #region Functions

        /// <summary>
        /// GenerateCommands is virtual and called here, so an override runs before the derived
        /// class's constructor body and cannot rely on fields that body sets.
        /// </summary>
        public ProbAppFormViewModel()
        {
            _probes = ProbeApplicationConfigurationManager.Instance.ProbeTypeInfos;

            _commands.AddRange(GenerateCommands());
        }

        /// <summary>
        /// Hook for derived forms, called by the SelectedApplication setter after a change; empty
        /// here.
        /// </summary>
        protected virtual void OnSelectedApplicationChanged(ApplicationViewModel application)
        {
        }

        /// <summary>
        /// Only the first call creates ProbeApplication and stores the manager. A later call logs
        /// an error and keeps the first manager, so the form stays bound to one probe manager.
        /// </summary>
        public virtual void Initialize(IProbeManager probeManager)
        {
            if (ProbeApplication == null)
            {
                Logger.WriteLineInfo("Initialize ProbAppFormViewModel.");

                ProbeApplication = new ProbeApplicationViewModel();

                ProbeApplication.Initialize(probeManager, true);

                ProbeManager = probeManager;
            }
            else
            {
                Logger.WriteLineError("ProbAppFormViewModel can  initialize only once.");
            }
        }

        /// <summary>
        /// Asks for confirmation before the selection leaves a slot that has unsaved edits. A No
        /// answer is reported back to ProbeApplicationViewModel through e.Handled; Yes, or a
        /// missing message box service, leaves e untouched.
        /// </summary>
        private void OnSelectedSlotChanging(object sender, ProbeApplicationViewModel.SelectedSlotChangingEventArgs e)
        {
            if (PopSlotChangedMessage())
            {
                var messageService = ServiceManager.Instance.GetService<IMessageBoxService>();
                if (messageService != null)
                {
                    var title = TranslateHelper.Translate("Warning");
                    var message = TranslateHelper.Translate("ChangeSlotNeedSaveTip");

                    var result = messageService.ShowMessageBox(title, message, MessageBoxButtonEnum.YesNo);
                    if (result == MessageBoxResultExtend.No)
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// True only when a slot is selected, that slot has a connected probe, and it is in editing
        /// mode. Derived forms may widen or narrow this.
        /// </summary>
        protected virtual bool PopSlotChangedMessage()
        {
            var selectedSlot = ProbeApplication.SelectedSlot;
            return selectedSlot != null 
                && selectedSlot.ProbeSlot.ConnectedProbe != null
                && ProbeApplication.SelectedSlot.IsEditing;
        }
        
        /// <summary>
        /// Each handler added here is removed in OnDeActive, and the two calls must stay paired.
        /// Every += adds one more subscription, so a second activation without a deactivation in
        /// between would run each handler twice.
        /// </summary>
        public override void OnActive()
        {
            base.OnActive();

            ProbeApplication.IsActive = true;

            ProbeApplication.SelectedSlotChanging += OnSelectedSlotChanging;
            ProbeApplication.SelectedSlotChanged += OnSelectedSlotChanged;
            ProbeApplication.SelectApplicationExecuted += OnSelectApplicationExecuted;

            // With no active slot, the connection id and current application fields keep the
            // values from the previous activation.
            var slot = ProbeManager.ActiveSlot;

            if (slot != null)
            {
                _currentProbConnectionId = ProbeManager.ActiveSlot.ConnectionId;

                if (slot.Application != null)
                {
                    CurrentApplicationUniqueId = slot.Application.Id;
                    // Prefers the linked OriginalId, so a user application linked to another one
                    // is represented by the linked id when relinking and saving parameters.
                    CurrentApplicationId = !string.IsNullOrEmpty(slot.Application.OriginalId) ? slot.Application.OriginalId : slot.Application.Id;
                    CurrentApplicationCategory = slot.Application.CategoryName;   
                }
                else
                {
                  Logger.WriteLineInfo("Dana debug: ProbeManager.ActiveSlot(IProbeSlot) ConnectedProbe is null.");
                }
            }

            // Opens the form in Normal state regardless of how it was left, with the visible
            // applications and command states recomputed.
            ResetEditState();

          
            // Syncs the selector with the live visual and clears ApplicationBootModeChanged.
            SetCurrentApplicationBootupScanMode();
        }

        /// <summary>
        /// Reads the boot mode string from the live visual's parameters and maps it through
        /// GetBootupScanMode. A missing parameter, a parameter of another type, or an empty value
        /// all fall back to "B".
        /// </summary>
        private SystemBootupScanMode GetApplicationDefaultBootScanMode()
        {
            string value;
            var bootupScanModeParam = ProbeManager.ScanImage.LiveVisual.Params.TryGetItem(RecordParams.SystemBootupScanMode) as StringParameter;
            if (bootupScanModeParam != null && !String.IsNullOrEmpty(bootupScanModeParam.Value))
                value = bootupScanModeParam.Value;
            else
                value = "B";

            return SystemBootupScanModes.GetBootupScanMode(value);
        }

        /// <summary>
        /// Uses the live visual's own boot mode unless it is Empty, in which case the parameter
        /// default applies. The result seeds the selector, and ApplicationBootModeChanged is
        /// cleared because nothing has been saved yet.
        /// </summary>
        private void SetCurrentApplicationBootupScanMode()
        {
            _applicationBootScanMode = ProbeManager.ScanImage.LiveVisual.BootupScanMode;

            if (_applicationBootScanMode == SystemBootupScanModes.Empty)
            {
                 _applicationBootScanMode = GetApplicationDefaultBootScanMode();
            }

            BootupScanMode = _applicationBootScanMode;
            ApplicationBootModeChanged = false;
        }

        /// <summary>
        /// Hides the slot's last category when its name is "User Defined", then resets edit state
        /// so the new slot opens in Normal mode. Only the last category is checked, so a "User
        /// Defined" category elsewhere in the list stays as it is.
        /// </summary>
        protected virtual void OnSelectedSlotChanged(object sender, EventArgs e)
        {
            if (ProbeApplication.SelectedSlot!=null)
            {
               var category = ProbeApplication.SelectedSlot.ApplicationCategories;

                ApplicationCategoryViewModel categoryViewModel = category.LastOrDefault();

                bool isUserDefined = categoryViewModel != null &&
                                 (categoryViewModel.CategoryInfo.Name == "User Defined");

                if (category != null && categoryViewModel != null && isUserDefined)
                {
                    categoryViewModel.IsVisible = false;
                }
            }
            
            ResetEditState();
        }

        /// <summary>
        /// Returns the form to Normal state, removes the handlers added in OnActive and unfreezes
        /// the live visual when a slot is selected.
        /// </summary>
        public override void OnDeActive()
        {
            base.OnDeActive();

            ProbeApplication.State = WindowStateEnum.Normal;
            ProbeApplication.IsActive = false;

            ProbeApplication.SelectedSlotChanging -= OnSelectedSlotChanging;
            ProbeApplication.SelectedSlotChanged -= OnSelectedSlotChanged;
            ProbeApplication.SelectApplicationExecuted -= OnSelectApplicationExecuted;


            if (ProbeApplication.SelectedSlot != null)
                ProbeManager.ScanImage.LiveVisual.Freezed = false;
        }

        /// <summary>
        /// In Normal state, choosing an application leaves the form at once through OnExitToScan.
        /// In any other state the form stays open. The boot-mode selector is then shown only when
        /// the chosen application's Id equals CurrentApplicationUniqueId, the application that was
        /// scanning on activation.
        /// </summary>
        private void OnSelectApplicationExecuted(object sender, EventArgs e)
        {
            if (ProbeApplication.State == WindowStateEnum.Normal)
            {
                OnExitToScan(null);
            }
            else
            {
                var aps = sender as ProbeApplicationViewModel;
                if (aps != null)
                {
                    if (aps.SelectedSlot != null)
                        BootupScanModeSelectorVisible = aps.SelectedSlot.SelectedApplication.ApplicationInfo.Id == CurrentApplicationUniqueId;
                }
            }
        }

        /// <summary>
        /// Works only on categories described as CurrentApplicationCategory or "User Defined";
        /// other categories keep their visibility. Each processed category ends up visible exactly
        /// when at least one of its applications is visible.
        /// </summary>
        protected virtual void DisplayAvailableApplications()
        {
            if (ProbeApplication.SelectedSlot == null)
            {
                Logger.WriteLineError("ProbeAppViewModel.SelectedSlot is NULL when execute 'DisplayAvailableApplications'.");
            }
            else
            {
                var moded = ProbeApplication.SelectedSlot.ApplicationCategories.Where(x => x.Description == CurrentApplicationCategory || x.Description == "User Defined");

                foreach (var category in moded)
                {
                    var application = category.Applications;

                    // The reserved placeholder is considered only in Edit state. otherApp is the
                    // first reserved, non-user-defined application, while reservedApplicationInfo
                    // is the first reserved one of any kind, so the two may differ.
                    if (ProbeApplication.State == WindowStateEnum.Edit)
                    {
                        var otherApp = application.FirstOrDefault(t =>
                            t.ApplicationInfo.IsReserved && !t.ApplicationInfo.IsUserDefined);

                        if (otherApp != null)
                        {
                            var reservedApplicationInfo =
                                application.First(t => t.ApplicationInfo.IsReserved)
                                    .ApplicationInfo;

                            var count = application.Count(t => t.ApplicationInfo.IsUserDefined);
                            
                            // Shows the placeholder unless the first reserved entry is named
                            // "Others" and the category already has user-defined applications.
                            // Example: a first reserved "Others" with two user-defined entries
                            // gives count 2, so the placeholder keeps its current visibility; with
                            // none, count is 0 and it is shown. This method only ever turns it on.
                            if (reservedApplicationInfo.Name != "Others" || count == 0)
                            {
                                otherApp.IsVisible = true;
                            }
                        }
                    }

                    category.IsVisible = category.Applications.Any(x => x.IsVisible);
                }
            }
        }

        /// <summary>
        /// Builds the seven form commands plus the inherited ExitToScan, and the order of the list
        /// here becomes the order of the Commands list. Overrides must keep the names that the
        /// typed getters look up.
        /// </summary>
        protected virtual List<Infrastructure.Commands.ButtonCommand> GenerateCommands()
        {
            var commands = new List<Infrastructure.Commands.ButtonCommand>();

            var save = new Infrastructure.Commands.ButtonCommand("Save", OnSave)
            {
                Icon = IconEnum.SAVE
            };

            var saveExit =
                new Infrastructure.Commands.ButtonCommand("SaveExit", OnSaveAndExit)
                {
                    Icon = IconEnum.SAVE_AND_EXIT
                };

            var edit = new Infrastructure.Commands.ButtonCommand("Edit", OnEdit)
            {
                Icon = IconEnum.EDIT
            };

            var rename = new Infrastructure.Commands.ButtonCommand("Rename", OnRename)
            {
                Icon = IconEnum.RENAME_PROBE
            };

            var setAsDefApp = new Infrastructure.Commands.ButtonCommand("SetAsDefApp", OnSetAsDefApp)
            {
                Icon = IconEnum.EDIT
            };

            var delete = new Infrastructure.Commands.ButtonCommand("Delete", OnDelete)
            {
                Icon = IconEnum.DELETE_CATEGORY_DIALOG
            };

            var reset = new Infrastructure.Commands.ButtonCommand("Reset", OnBackToFactoryDefault)
            {
                Icon = IconEnum.RESET
            };

            commands.Add(save);
            commands.Add(saveExit);
            commands.Add(ExitToScan);
            commands.Add(edit);
            commands.Add(rename);
            commands.Add(setAsDefApp);
            commands.Add(delete);
            commands.Add(reset);

            return commands;
        }

        /// <summary>
        /// Produces the ApplicationCategoryInfo saved for one category, holding only the entries
        /// chosen below. With no selected slot it returns an empty category, which
        /// SaveProbeApplications drops. The category Id comes from the probe slot's CategoryInfos
        /// matched on name, so each category description must appear there.
        /// </summary>
        private ApplicationCategoryInfo GetModifiedCategory(ProbeTypeInfo probeTypeInfo, ApplicationCategoryViewModel category)
        {


            if(ProbeApplication.SelectedSlot == null)
            {
                Logger.WriteLineVerbose("GetModifiedCategory: SelectedSlot is null.");

                return new ApplicationCategoryInfo() {Applications = new List<ApplicationInfo>()};
            }

            var modifiedCategoryInfo = new ApplicationCategoryInfo
            {
                Name = category.Description,
                Id = ProbeApplication.SelectedSlot.ProbeSlot.CategoryInfos.Find(t => t.Name == category.Description).Id,
                IsUserDefined = category.Description == "User Defined",
                Applications = new List<ApplicationInfo>()
            };

            foreach (var application in category.Applications)
            {
                // Copies pending UI edits into ApplicationInfo before any of its fields are
                // inspected.
                application.SyncUIToApplication();

                // A non-reserved application is saved only for a changed preference. A reserved
                // one is saved only when it is user-defined and, after GetModifiedApplication,
                // linked. Reserved entries that are not user-defined are never written.
                if (!application.ApplicationInfo.IsReserved)
                {
                    AddModifiedApplication(probeTypeInfo,modifiedCategoryInfo, application);
                }
                else  // is reserved 
                {
                    if (application.ApplicationInfo.IsUserDefined)      // user  defined | Others ...
                    {
                        var modifiedApplication = GetModifiedApplication(application.ApplicationInfo);
                      
                        // Read after GetModifiedApplication, which may have just filled OriginalId
                        // with CurrentApplicationId, so an entry that was unlinked can count as
                        // linked here.
                        var isLinked = !String.IsNullOrEmpty(application.ApplicationInfo.OriginalId);

                        // Rewrites IsUserDefined from the link, so a reserved entry left without
                        // an OriginalId no longer counts as user-defined. A null result from
                        // GetModifiedApplication, meaning the user declined an overwrite, drops
                        // the entry from the save.
                        application.ApplicationInfo.IsUserDefined = isLinked;

                        if (modifiedApplication != null && isLinked)                         
                        {
                            modifiedCategoryInfo.Applications.Add(modifiedApplication);
                        }
                    }
                }
            }
            return modifiedCategoryInfo;
        }

     /// <summary>
     /// Saves a non-reserved application only when it is preferred and is not already the probe
     /// type's default. Example: with default "A", marking "B" preferred adds B, while marking "A"
     /// adds nothing.
     /// </summary>
     protected virtual void AddModifiedApplication(ProbeTypeInfo probeTypeInfo, 
                                                ApplicationCategoryInfo modifiedCategoryInfo, ApplicationViewModel application)
        {
            var applicationInfo = application.ApplicationInfo;
          
            if (applicationInfo.IsPreferred && applicationInfo.Id != probeTypeInfo.Application)
            {
                modifiedCategoryInfo.Applications.Add(application.ApplicationInfo);
            }
        }

        /// <summary>
        /// Asks whether to replace the link, formatting the translated message with the translated
        /// OriginalId as {0}. Only an explicit No returns false; Yes or a missing message box
        /// service returns true.
        /// </summary>
        private bool IsOverwriteUserApplication(ApplicationInfo applicationInfo)
        {
            var messageService = ServiceManager.Instance.GetService<IMessageBoxService>();
            if (messageService != null)
            {
                var message = TranslateHelper.Translate("OverrideApplicationSetting");
                var param = TranslateHelper.Translate(applicationInfo.OriginalId);
                var ret = messageService.ShowMessageBox("Save", String.Format(message, param), MessageBoxButtonEnum.YesNo);
                if (ret == MessageBoxResultExtend.No)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Reconciles a reserved user-defined entry with the current application before saving, and
        /// may rewrite OriginalId and CategoryName on the passed object in place. A linked entry
        /// other than the selected one is returned unchanged. Requires SelectedApplication to be
        /// non-null, which DoSave checks.
        /// </summary>
        private ApplicationInfo GetModifiedApplication(ApplicationInfo applicationInfo)
        {
            var sameId = applicationInfo.Id == SelectedApplication.ApplicationInfo.Id;

            var isUserDefiendChanged = applicationInfo.CategoryName == "User Defined";
            var relinkUserApplication = IsRelinkUserApplication(applicationInfo);

            // 回退applicationInfo对CurrentApplication的修改，该是链接的应用链接，该是User应用User
            if (!String.IsNullOrEmpty(applicationInfo.OriginalId))
            {
                // For the selected, linked entry, a "User Defined" category always relinks to the
                // current application, with a prompt first when the old link points elsewhere; a
                // refused prompt returns null. In any other category it relinks only when the old
                // link points elsewhere and the user agrees, and otherwise keeps the old link.
                // Example: OriginalId "A", CurrentApplicationId "B", category "User Defined": the
                // prompt appears, No gives null, and Yes gives OriginalId "B" with
                // CurrentApplicationCategory.
                if (sameId)
                {
                    if (isUserDefiendChanged)
                    {
                        if (relinkUserApplication && !IsOverwriteUserApplication(applicationInfo))
                            return null;

                        applicationInfo.OriginalId = CurrentApplicationId;
                        applicationInfo.CategoryName = CurrentApplicationCategory;
                    }
                    else
                    {
                        if (relinkUserApplication)
                        {
                            if (IsOverwriteUserApplication(applicationInfo))
                            {
                                applicationInfo.OriginalId = CurrentApplicationId;
                                applicationInfo.CategoryName = CurrentApplicationCategory;
                            }
                        }
                    }
                }
            }
            else   // 从Others 链接
            {
                // 1. 未修改applicaiton 链接
                applicationInfo.OriginalId = CurrentApplicationId;

                // 2. 修改了 click box 的checked状态或修改了 Name 
                // userdefined => originalId == application && CategoryName
                if (isUserDefiendChanged)
                {
                    // Only a "User Defined" entry moves into the current category; an entry
                    // already in another category keeps it while taking the new link.
                    applicationInfo.CategoryName = CurrentApplicationCategory;
                }
            }

            return applicationInfo;
        }

        /// <summary>
        /// True when the stored link points to an application other than CurrentApplicationId.
        /// Derived forms may change when a relink prompt is needed.
        /// </summary>
        protected virtual bool IsRelinkUserApplication(ApplicationInfo applicationInfo)
        {
            return applicationInfo.OriginalId != CurrentApplicationId;
        }

        /// <summary>
        /// Blocks leaving the form when the selected application is reserved but has no OriginalId,
        /// showing a warning and returning false. With no slot or no selection it returns true.
        /// </summary>
        private bool CheckSelectedApplicationIsLinked()
        {
            if (ProbeApplication.SelectedSlot != null)
            {
                var application = SelectedApplication;
                if (application != null && application.ApplicationInfo.IsReserved &&
                    string.IsNullOrEmpty(application.ApplicationInfo.OriginalId))
                {
                    ServiceManager.Instance.GetService<IMessageBoxService>().ShowMessageBox("Warning", "NotLinkRefApplicaitonTip");

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Moves the preferred mark to the selected application through the PreferredApplication
        /// setter. A null selection changes nothing, and nothing is written to configuration here.
        /// </summary>
        protected virtual void OnSetAsDefApp(object arg)
        {
            PreferredApplication = SelectedApplication;
        }

        /// <summary>
        /// Restores the selected slot's applications to the factory set. It needs a selected slot
        /// with a connected probe and, when a message box service exists, a Yes answer; without the
        /// service it proceeds without asking. Saved applications for the probe are deleted first.
        /// A fresh configuration instance then supplies the category and application data that are
        /// copied back onto the existing view models.
        /// </summary>
        protected virtual void OnBackToFactoryDefault(object arg)
        {
            if (ProbeApplication.SelectedSlot == null) return;

            var connectedProbe = ProbeApplication.SelectedSlot.ProbeSlot.ConnectedProbe;
            if (connectedProbe == null) return;

            var service = ServiceManager.Instance.GetService<IMessageBoxService>();
            if (service != null)
            {
                var result = service.ShowMessageBox("Reset", "ConfirmTheRestoreToFactoryDefault", MessageBoxButtonEnum.YesNo);
                if (result != MessageBoxResultExtend.Yes)
                    return;
            }

            // 先删除自营应用
            ProbeApplicationConfigurationManager.Instance.DeleteApplications(
                connectedProbe.Name, null);

            // 从应用程序重载表中恢复
            var newProbeApplicationConfiguration = ProbeApplicationConfigurationManager.NewInstance;
            var ProbeTypeInfo = ProbeApplication.SelectedSlot.ProbeSlot.ConnectedProbe.TypeInfo;

            // Categories shipped for this probe type. The list is empty when the type has no
            // entry, and then every category is skipped below.
            List<ApplicationCategoryInfo> categoryInfos = new List<ApplicationCategoryInfo>();

            if (newProbeApplicationConfiguration.ProbeAppCategories.ContainsKey(ProbeTypeInfo.Name))
            {
                categoryInfos.AddRange(newProbeApplicationConfiguration.ProbeAppCategories[ProbeTypeInfo.Name]);
            }

            // Id of the probe's default application in the reloaded configuration; it stays empty
            // when the slot's probe name is not listed there.
            string preferredAppId = string.Empty;

            var foundPreferredApplication =
                newProbeApplicationConfiguration.ProbeTypeInfos.FirstOrDefault(t => t.Name == ProbeApplication.SelectedSlot.ProbeSlot.ProbeName);

            if (foundPreferredApplication != null)
            {
                preferredAppId = foundPreferredApplication.ApplicationInfo.Id;
            }

            foreach (ApplicationCategoryViewModel category in ProbeApplication.SelectedSlot.ApplicationCategories)
            {
                // Every category is shown again except the one whose CategoryInfo.Id is "User
                // Defined".
                category.IsVisible = category.CategoryInfo.Id != "User Defined";

                var matchs = categoryInfos.FirstOrDefault(
                    t => t.Id == category.CategoryInfo.Id);

                if (matchs == null)
                {
                    continue;
                }

                var loadApplications = matchs.Applications;

                // Iterates over a snapshot, so ProcessObsoleteApplication overrides can remove the
                // application from category.Applications without breaking the enumeration.
                foreach (ApplicationViewModel application in category.Applications.ToList())
                {
                    var match = loadApplications.FirstOrDefault(t => t.Id == application.ApplicationInfo.Id);

                    if (match != null)
                    {
                        // Reserved entries are hidden and every restored entry loses its
                        // user-defined flag, so user links made in the form are dropped from the
                        // view models too.
                        application.IsVisible = !match.IsReserved;
              

                        application.Description = (String.IsNullOrEmpty(match.Name) ? match.Id : match.Name);
                        application.ApplicationInfo.Name = match.Name;
                        application.ApplicationInfo.CategoryName = match.CategoryName;
                        application.ApplicationInfo.OriginalId = match.OriginalId;
                        application.ApplicationInfo.IsPreferred = match.IsPreferred;
                        application.ApplicationInfo.IsUserDefined = false;

                        // The factory default becomes the selected and preferred application and
                        // the new reference for CurrentApplicationId and
                        // CurrentApplicationCategory. It is also stored as the Application of the
                        // matching entry in ProbeManager.SupportedProbes; First throws there when
                        // no supported probe has the slot's probe name.
                        if (application.ApplicationInfo.Id == preferredAppId)
                        {
                            SelectedApplication = application;

                            PreferredApplication = application;
                            PreferredApplication.ApplicationInfo.IsPreferred = true;

                            CurrentApplicationId = application.ApplicationInfo.Id;
                            CurrentApplicationCategory = application.ApplicationInfo.CategoryName;

                            var probeTypeInfo = ProbeManager.SupportedProbes.First( x=> x.Name == ProbeApplication.SelectedSlot.ProbeSlot.ProbeName);
                            probeTypeInfo.Application = application.ApplicationInfo.Id;


                        }
                    }
                    else
                    {
                        // Applications absent from the factory set go to a hook that does nothing
                        // here.
                        ProcessObsoleteApplication(category, application);
                    }
                }
            }
            // The selection is then applied through ClickSelectedApplication, the selector reverts
            // to the parameter default, and the window returns to its reset state.
            ProbeApplication.ClickSelectedApplication(SelectedApplication);

            ResetBootScanMode();
            ResetWindowState();
        }

        /// <summary>
        /// Hook for applications that the factory configuration no longer lists; empty here.
        /// </summary>
        protected virtual void ProcessObsoleteApplication(ApplicationCategoryViewModel categoryViewModel, ApplicationViewModel application)
        {

        }

        /// <summary>
        /// Virtual, so derived forms can change what a factory reset leaves on screen; here it only
        /// resets edit state.
        /// </summary>
        protected virtual void ResetWindowState()
        {
            ResetEditState();
        }

        /// <summary>
        /// Uses the parameter default, not the live visual's current mode. The live visual changes
        /// only when DoSave applies the selector.
        /// </summary>
        private void ResetBootScanMode()
        {
            BootupScanMode = GetApplicationDefaultBootScanMode();
        }

        private void OnEdit(object arg)
        {
            EnterEditState();
        }

        /// <summary>
        /// Clears IsPreferred on every application of the selected slot; callers must make sure a
        /// slot is selected.
        /// </summary>
        private void CleanMarks()
        {
            var categoryViewModels = ProbeApplication.SelectedSlot.ApplicationCategories;
            foreach (var applicationCategoryViewModel in categoryViewModels)
            {
                foreach (var applicationViewModel in applicationCategoryViewModel.Applications)
                {
                    applicationViewModel.IsPreferred = false;
                }
            }
        }

        /// <summary>
        /// Leaves the form only when CheckSelectedApplicationIsLinked passes; otherwise the base
        /// exit is not called and the form stays open. After a save that changed the boot mode, the
        /// active slot's probe is re-applied to the live visual. Otherwise the selected slot's
        /// probe is forced onto the selected application, or onto the first application of its
        /// first category when nothing is selected.
        /// </summary>
        protected override void OnExitToScan(object arg)
        {
            if (CheckSelectedApplicationIsLinked())
            {

            if (ApplicationBootModeChanged)
            {
                var slot = ProbeManager.ActiveSlot;
                if (slot != null){
                    ProbeManager.ScanImage.LiveVisual.SetProbe(slot.ConnectedProbe,true);
                }
            }
            else
            {
                var probeSlot = ProbeApplication.SelectedSlot;

                if (probeSlot != null && probeSlot.ProbeSlot != null)
                {
                    ApplicationInfo application = null;

                    if (SelectedApplication == null)
                    {
                        var category = probeSlot.ProbeSlot.CategoryInfos.FirstOrDefault();
                        if (category != null)
                        {
                            application = category.Applications.FirstOrDefault();
                        }
                    }
                    else
                    {
                        application = SelectedApplication.ApplicationInfo;
                    }

                    if (probeSlot.ProbeSlot.ConnectedProbe != null && application != null)
                    {
                        // 当用户设置应用切换时，触发探头进行设置
                        // 与boot mode 不冲突

                        probeSlot.ProbeSlot.ConnectedProbe.ForceChangeApplication(application);
                    }
                }
            }
            base.OnExitToScan(arg);
            }
        }

        /// <summary>
        /// Renaming needs a selected application that CheackApplicationCanRename accepts, which
        /// here means a reserved one. It switches to RenameInEdit and flags the application; any
        /// other case shows the rename tip instead.
        /// </summary>
        private void OnRename(object arg)
        {
            var application = ProbeApplication.SelectedSlot == null ? null : SelectedApplication;

            if (application != null && CheackApplicationCanRename(application.ApplicationInfo))
            {
                ProbeApplication.State = WindowStateEnum.RenameInEdit;

                application.IsRenaming = true;
            }
            else
            {
                var service = ServiceManager.Instance.GetService<IMessageBoxService>();
                if(service != null)
                {
                    service.ShowMessageBox("Rename", "RenameApplicationTip");
                }
            }
        }

        /// <summary>
        /// Virtual rename rule: only non-null reserved applications qualify.
        /// </summary>
        protected virtual bool CheackApplicationCanRename(Alsaren.Models.Base.ProbeAndApplications.ApplicationInfo applicationInfo)
        {
            return applicationInfo != null && applicationInfo.IsReserved;
        }

        /// <summary>
        /// Saves only when the device manager reports free space under UserDefinedPath. A missing
        /// device manager also skips the save, with no message.
        /// </summary>
        private void OnSave(object arg)
        {
            if (IsDiskAvailable())
            {
                DoSave();
            }

        }

        /// <summary>
        /// Order matters here. Rename mode is left before the prompt, so a No still ends renaming.
        /// The boot mode is compared before saving so OnExitToScan knows whether to re-apply the
        /// probe. The old OriginalId is read before SaveProbeApplications because
        /// GetModifiedApplication may rewrite it.
        /// </summary>
        protected virtual void DoSave()
        {
            if ((ProbeApplication.SelectedSlot != null) && (SelectedApplication != null))
            {
                if (ProbeApplication.State == WindowStateEnum.RenameInEdit) ProbeApplication.State = WindowStateEnum.Edit;

                var messageService = ServiceManager.Instance.GetService<IMessageBoxService>();
                if (messageService == null) return;

                var caption = TranslateHelper.Translate("Warning");
                var description = TranslateHelper.Translate("ConfirmSave");
                var buttonResult = messageService.ShowMessageBox(caption, description, MessageBoxButtonEnum.YesNo);
                if (buttonResult != MessageBoxResultExtend.Yes)
                    return;

                // The flag is set even when the selector is hidden; the live visual then keeps its
                // mode, but a later OnExitToScan still re-applies the probe instead of forcing the
                // application.
                ApplicationBootModeChanged = BootupScanMode != ProbeManager.ScanImage.LiveVisual.BootupScanMode;
                if (BootupScanModeSelectorVisible && ApplicationBootModeChanged)
                {
                    ProbeManager.ScanImage.LiveVisual.BootupScanMode = BootupScanMode;
                }
                
                string oldOriginalId = SelectedApplication.ApplicationInfo.OriginalId;
                SaveProbeApplications();
                // Parameters are saved only from Edit state, and the editing flag is cleared
                // afterwards so that leaving the slot no longer prompts.
                if (ProbeApplication.State == WindowStateEnum.Edit)
                {
                    SelectedApplicationParametersSaved(oldOriginalId);
                }
                ProbeApplication.SelectedSlot.IsEditing = false;

                DisplayAvailableApplications();
            }
        }

        /// <summary>
        /// A reserved application saves with isGeneric false, and the third argument is true when
        /// OriginalId was not changed by the save. A non-reserved one saves generic parameters only
        /// when it is the current application; otherwise nothing is saved.
        /// </summary>
        protected virtual void SelectedApplicationParametersSaved(string originalId)
        {
            var selectedApplicationInfo = SelectedApplication.ApplicationInfo;

            if (selectedApplicationInfo.IsReserved)
            {
                SaveParameters(selectedApplicationInfo, false, selectedApplicationInfo.OriginalId == originalId);
            }
            else if (CurrentApplicationId == selectedApplicationInfo.Id)
            {
                SaveParameters(selectedApplicationInfo, true);
            }
        }

        /// <summary>
        /// Exits even when the save was skipped for lack of disk space or declined at the prompt.
        /// </summary>
        private void OnSaveAndExit(object arg)
        {
            OnSave(null);
            OnExitToScan(null);
        }

        /// <summary>
        /// Only reserved, linked applications can be deleted; a system application and an unlinked
        /// placeholder each show their own warning. Any answer other than No to the final prompt
        /// counts as consent. A missing selection or message box service returns false silently.
        /// </summary>
        protected bool CanDeleteCheck()
        {
            if (SelectedApplication == null)
                return false;

            var service = ServiceManager.Instance.GetService<IMessageBoxService>();
            if (service == null)
                return false;

            if (!SelectedApplication.ApplicationInfo.IsReserved)
            {
                service.ShowMessageBox("Warning", "CannotDeleteSystemApplicationTip");

                return false;
            }

            if (string.IsNullOrEmpty(SelectedApplication.ApplicationInfo.OriginalId))
            {
                service.ShowMessageBox("Warning", "NotLinkSystemApplicaitonTip");

                return false;
            }

            var response = service.ShowMessageBox("Delete", "DeleteApplicationTip", MessageBoxButtonEnum.YesNo);
            if (response == MessageBoxResultExtend.No)
                return false;

            return true;
        }

        /// <summary>
        /// Removes the selected application's preset file from the user parameter folder and from
        /// the measure folder, whose name comes from resources with "measure" as the fallback. The
        /// file name is built from the current CategoryName and Id, so this must run before
        /// GetUserDefinedApplications rewrites CategoryName. File.Delete does not throw when the
        /// file is absent, but both folders must exist.
        /// </summary>
        protected virtual void DeleteUserdefApplicationRelatedFiles(IProbe probe)
        {
            var applicationInfo = SelectedApplication.ApplicationInfo;
            //删除文件
            var parametersService = ServiceManager.Instance.GetService<IParametersService>();
            var filename = parametersService.GetPresetFileName(probe, applicationInfo.CategoryName, applicationInfo.Id,
                true);

            var userParameterPath = Path.Combine(ServiceManager.UserDefinedPath, "ModeParametersV3");
            if (Directory.Exists(userParameterPath))
            {
                var userFilename = Path.Combine(userParameterPath, filename);
                if (File.Exists(userFilename))
                    File.Delete(userFilename);
            }

            var measurePath = Path.Combine(ServiceManager.UserDefinedPath,
                ResourceManager.GetValue<string>("PathManager", "UserDefinedMeasureFolder", "measure"));

            if (Directory.Exists(measurePath))
                File.Delete(Path.Combine(measurePath, filename));
        }

        /// <summary>
        /// Builds the configuration to save after deleting the selected application. The deleted
        /// entry is reset to an unlinked, hidden reserved slot named after its id, and when it was
        /// preferred the preference returns to the probe type's default. The selection moves back
        /// to the application matching CurrentApplicationId. Categories with no entries left to
        /// store are dropped.
        /// </summary>
        private IEnumerable<ApplicationCategoryInfo> GetUserDefinedApplications(IProbe probe)
        {
            var applicationInfo = SelectedApplication.ApplicationInfo;

            var applicationId = applicationInfo.Id;

            var isPreffered = applicationInfo.IsPreferred;
            // Derived from the id text, not from ApplicationInfo.IsReserved: an id containing
            // "user" in any case counts as not reserved. Example: "User3" lowercases to "user3",
            // so isReserved is false and the entry is moved to "User Defined".
            var isReserved = !(applicationInfo.Id.ToLower().Contains("user"));

            var modifiedCategoriesInfo = new List<ApplicationCategoryInfo>();

            ApplicationCategoryInfo modifiedCategoryInfo;

            foreach (var category in ProbeApplication.SelectedSlot.ApplicationCategories)
            {

                modifiedCategoryInfo = new ApplicationCategoryInfo
                {
                    Name = category.Description,
                    Id = ProbeApplication.SelectedSlot.ProbeSlot.CategoryInfos.Find(t => t.Name == category.Description).Id,
                    IsUserDefined = category.Description == "User Defined",
                    Applications = new List<ApplicationInfo>()
                };
                foreach (var application in category.Applications)
                {
                    if (isPreffered)
                    {
                        if (application.ApplicationInfo.Id == probe.TypeInfo.Application)
                            application.IsPreferred = true;
                        else if (application.IsPreferred)
                            application.IsPreferred = false;
                    }

                    if (application.ApplicationInfo.Id == CurrentApplicationId)
                    {
                        SelectedApplication = application;
                    }

                    if (application.ApplicationInfo.Id == applicationId)
                    {
                        if (!isReserved)
                        {
                            application.ApplicationInfo.CategoryName = "User Defined";
                        }

                        application.ApplicationInfo.Name = application.ApplicationInfo.Id;
                        application.ApplicationInfo.IsUserDefined = false;
                        application.ApplicationInfo.OriginalId = String.Empty;
                        application.IsVisible = false;
                    }

                    if (CheckApplicationIsModified(application, probe.TypeInfo.Application))
                    {
                        modifiedCategoryInfo.Applications.Add(application.ApplicationInfo);
                    }
                }

                if (modifiedCategoryInfo.Applications.Count > 0)
                {
                 modifiedCategoriesInfo.Add(modifiedCategoryInfo);
                }
            }
            return modifiedCategoriesInfo;
        }

        /// <summary>
        /// An entry is stored when it is user-defined, or when it is visible, preferred and not the
        /// probe's default. The entry just deleted is neither user-defined nor visible, so it drops
        /// out of the saved list.
        /// </summary>
        protected virtual bool CheckApplicationIsModified(ApplicationViewModel application, string probeApplicationId)
        {
            return application.ApplicationInfo.IsUserDefined ||
                   (application.IsVisible && application.IsPreferred &&
                    application.ApplicationInfo.Id != probeApplicationId);
        }

        /// <summary>
        /// Re-reads a fresh configuration and copies names, links, preference and user-defined
        /// flags back onto the slot's view models after a delete. Reserved entries become visible
        /// only when the configuration marks them user-defined. The selected application is then
        /// forced visible so the current selection stays on screen.
        /// </summary>
        private void RefreshSelectedSlotCategories()
        {
            var newProbeApplicationConfiguration = ProbeApplicationConfigurationManager.NewInstance;
            var probeTypeInfo = ProbeApplication.SelectedSlot.ProbeSlot.ConnectedProbe.TypeInfo;

            List<ApplicationCategoryInfo> categoryInfos = new List<ApplicationCategoryInfo>();

            if (newProbeApplicationConfiguration.ProbeAppCategories.ContainsKey(probeTypeInfo.Name))
            {
                categoryInfos.AddRange(newProbeApplicationConfiguration.ProbeAppCategories[probeTypeInfo.Name]);
            }

            foreach (var category in ProbeApplication.SelectedSlot.ApplicationCategories)
            {
                var matchs = categoryInfos.FirstOrDefault(
                    t => t.Id == category.CategoryInfo.Id);

                if (matchs == null)
                {
                    continue;
                }

                var loadApplications = matchs.Applications;

                foreach (var application in category.Applications)
                {
                    var match = loadApplications.FirstOrDefault(t => t.Id == application.ApplicationInfo.Id);

                    if (match != null)
                    {
                        application.Description = (string.IsNullOrEmpty(match.Name) ? match.Id : match.Name);
                        application.ApplicationInfo.Name = match.Name;
                        application.ApplicationInfo.OriginalId = match.OriginalId;
                        application.ApplicationInfo.IsPreferred = match.IsPreferred;
                        application.ApplicationInfo.IsUserDefined = match.IsUserDefined;

                        if (application.ApplicationInfo.IsReserved)
                        {
                            application.IsVisible = match.IsUserDefined;
                        }
                    }
                }
            }
            if (SelectedApplication != null && !SelectedApplication.IsVisible)
            {
                SelectedApplication.IsVisible = true;
            }
        }

        /// <summary>
        /// Order matters here. The related files are removed while the entry still has its
        /// category, and the rewritten configuration is saved. Only then are the view models
        /// reloaded from a fresh configuration and filtered. A slot without a connected probe stops
        /// after the confirmation, with nothing deleted.
        /// </summary>
        private void OnDelete(object arg)
        {
            if (!CanDeleteCheck())
                return;

            var probe = ProbeApplication.SelectedSlot.ProbeSlot.ConnectedProbe;
            if (probe == null)
                return;

            // 删除Application 对应参数文件和measure
            DeleteUserdefApplicationRelatedFiles(probe);

            var modifiedCategoriesInfo = GetUserDefinedApplications(probe);

            ProbeApplicationConfigurationManager.Instance.SaveApplications(
                probe.Name, new List<ApplicationCategoryInfo>(modifiedCategoriesInfo));

            //删除application从菜单缓存中
            RefreshSelectedSlotCategories();

            DisplayAvailableApplications();
        }

        /// <summary>
        /// Edit must be hidden before UpdateCommandsState runs, because that method shows the
        /// editing commands exactly when Edit is hidden.
        /// </summary>
        private void EnterEditState()
        {
            if(ProbeApplication.SelectedSlot == null)
                return;

            ProbeApplication.SelectedSlot.IsEditing = true;

            Edit.IsVisible = false;
            ProbeApplication.State = WindowStateEnum.Edit;

            DisplayAvailableApplications();

            UpdateCommandsState();
        }

        /// <summary>
        /// Returns to Normal state, ends renaming and editing, and shows Edit again, which makes
        /// UpdateCommandsState hide the editing commands. DisplayAvailableApplications runs after
        /// the state change, so it skips the Edit-only placeholder logic.
        /// </summary>
        private void ResetEditState()
        {
            ProbeApplication.State = WindowStateEnum.Normal;

            Edit.IsVisible = true;

            if (SelectedApplication != null)
            {
                SelectedApplication.IsRenaming = false;
            }

            if (ProbeApplication.SelectedSlot != null)
            {
                ProbeApplication.SelectedSlot.IsEditing = false;
            }
            DisplayAvailableApplications();
            UpdateCommandsState();
        }

        /// <summary>
        /// Finds the slot's probe in _probes by name and saves nothing, without a message, when it
        /// is missing. Categories with no changed entries are left out of the list given to
        /// SaveApplications.
        /// </summary>
        private void SaveProbeApplications()
        {
            var matchingProbe = _probes.Find(t => t.Name == ProbeApplication.SelectedSlot.ProbeSlot.ProbeName);
            if (matchingProbe == null)
                return;

            var modifiedCategoriesInfo = new List<ApplicationCategoryInfo>();

            foreach (var category in ProbeApplication.SelectedSlot.ApplicationCategories)
            {
                var modifiedCategoryInfo = GetModifiedCategory(matchingProbe, category);

                if (modifiedCategoryInfo.Applications.Count != 0)
                {
                    modifiedCategoriesInfo.Add(modifiedCategoryInfo);
                }
            }

            ProbeApplicationConfigurationManager.Instance.SaveApplications(
                matchingProbe.Name, new List<ApplicationCategoryInfo>(modifiedCategoriesInfo));
        }

        /// <summary>
        /// Generic saves pass an empty second id, and other saves pass CurrentApplicationId. A
        /// non-generic save happens when the id has no "_others" part and the flag is false, or
        /// else when GetNativeIdentifier equals CurrentApplicationId. Example: id "x_others" fails
        /// the first test and saves only if its native identifier is the current application id.
        /// </summary>
        private void SaveParameters(ApplicationInfo selectedApplication, bool isGeneric, bool isOriginalIdChanged = false)
        {
            var service = ServiceManager.Instance.GetService<IParametersService>();
            if (isGeneric)
            {
                var paramsContext = 
                    new ParamsApplicationContext(selectedApplication.Id, String.Empty);

                service.SaveApplicationParameters(paramsContext);
            }
            else
            {
                var paramsContext =
                    new ParamsApplicationContext(selectedApplication.Id, CurrentApplicationId);

                if (!selectedApplication.Id.Contains("_others") && !isOriginalIdChanged)
                {
                    service.SaveApplicationParameters(paramsContext);
                }
                else if (selectedApplication.GetNativeIdentifier() == CurrentApplicationId)
                {
                    service.SaveApplicationParameters(paramsContext);
                }
            }
        }

        /// <summary>
        /// Used both with no selected slot and when the selected slot has no connected probe. Edit
        /// stays visible but disabled, and every other form command is hidden.
        /// </summary>
        protected virtual void UpdateCommandsStateIfSelectedSlotIsNull()
        {
            Edit.IsVisible = true;
            Edit.IsEnabled = false;

            Rename.IsVisible = SaveAndExit.IsVisible = Save.IsVisible = SetAsDefApp.IsVisible  =  Delete.IsVisible = Reset.IsVisible = false;
        }

        /// <summary>
        /// Edit is enabled only when the selected slot is the one captured as active on activation
        /// and has at least one category. When ServiceManager.Instance is null, Edit stays disabled
        /// and the slot checks are skipped. The editing commands are visible exactly while Edit is
        /// hidden, and Reset only in Edit or RenameInEdit state.
        /// </summary>
        protected virtual void UpdateCommandsState()
        {
            var enabled = false;

            if (ServiceManager.Instance != null)
            {
                if (ProbeApplication.SelectedSlot == null ||
                    (ProbeApplication.SelectedSlot.ProbeSlot != null &&
                     ProbeApplication.SelectedSlot.ProbeSlot.ConnectedProbe == null))
                {
                    UpdateCommandsStateIfSelectedSlotIsNull();
                    return;
                }

                enabled = _currentProbConnectionId == ProbeApplication.SelectedSlot.ProbeSlot.ConnectionId;

                if (ProbeApplication.SelectedSlot.ApplicationCategories.Count == 0)
                {
                    enabled = false;
                }
            }

            Edit.IsEnabled = enabled;

            var unedit = !Edit.IsVisible;

            Rename.IsVisible = Save.IsVisible = SaveAndExit.IsVisible = SetAsDefApp.IsVisible = Delete.IsVisible = unedit;
            Reset.IsVisible = ProbeApplication.State == WindowStateEnum.Edit ||
                              ProbeApplication.State == WindowStateEnum.RenameInEdit;


            // Only in edit mode: the boot-mode selector appears just for the application that is
            // actually scanning. It stays hidden while no application is selected.
            if (unedit) BootupScanModeSelectorVisible = (SelectedApplication != null && SelectedApplication.ApplicationInfo.Id == CurrentApplicationUniqueId);
            else BootupScanModeSelectorVisible = false;
        }

        /// <summary>
        /// Reports space as unavailable when no device manager is registered.
        /// </summary>
        private bool IsDiskAvailable()
        {
            var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();

            return deviceManager != null && !deviceManager.IsDiskFull(ServiceManager.UserDefinedPath, true);
        }

        #endregion

        /// <summary>
        /// Set by UpdateCommandsState and OnSelectApplicationExecuted. DoSave writes the picked
        /// boot mode to the live visual only while this is true.
        /// </summary>
        private bool _bootupScanModeSelectorVisible;
        public bool BootupScanModeSelectorVisible
        {
            get { return _bootupScanModeSelectorVisible; }
            set
            {
                if (_bootupScanModeSelectorVisible != value)
                {
                    _bootupScanModeSelectorVisible = value;
                    RaisePropertyChanged(() => BootupScanModeSelectorVisible);
                }
            }
        }
    }
}
