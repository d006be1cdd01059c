/*
 * Keeps the simple UI's slot and application selection in step with the probe, and switches the
 * connected probe's application when the user picks one. Selection commands run through the
 * message box service's DoModalAction. ChangeApplication then freezes the live image, forces the
 * new application, reactivates the slot and restores a single display, raising events before and
 * after. Live probe changes reported by the scan image update the selection in the other
 * direction, except while an UpdateSelectionBreaker scope is open. That keeps this view model's
 * own changes from being echoed back. Switching to a slot that is not being edited also selects
 * that probe's preferred application.
 */
namespace Alsaren.Modules.SimpleUIModule.View.V2
{
    using System;
    using System.Linq;

    using Alsaren.Infrastructure;
    using Alsaren.Modules.ProbApplicationModule;
    using Alsaren.Modules.ProbApplicationModule.View;
    using Alsaren.Models.Base;

    using Alsaren.Models.Base.ProbeAndApplications;
    using Alsaren.Models.Base.Visuals;
    using Alsaren.Services.MessageService;
    using Alsaren.Infrastructure.Enums;

    public class SimpleUIProbeApplicationViewModel : ProbeApplicationViewModel
    {
        #region Construction

        /// <summary>
        /// Count of open UpdateSelectionBreaker scopes; OnLiveVisualProbeChanged acts only at 0.
        /// Nested scopes give 2, and closing the inner one leaves 1, which still blocks.
        /// </summary>
        private int _updateSelectionBreakerLevel;

        public SimpleUIProbeApplicationViewModel()
            : base()
        {
            // Initializes itself from the service manager's probe manager, then listens to live
            // probe changes.
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            this.Initialize(probeManager, true);

            if (this.ProbeManager != null)
            {
                this.ProbeManager.ScanImage.LiveVisual.ProbeChanged += this.OnLiveVisualProbeChanged;
            }
            this.IsActive = true;
        }

        #endregion

        #region Public Overrides

        protected override void OnSelectApplicationCommandExecute(object parameter)
        {
            var application = parameter as ApplicationViewModel;


            if (application != null)
            {
                // In rename-in-edit state, a tap starts renaming the item and selects it instead
                // of switching the probe.
                if (this.State == WindowStateEnum.RenameInEdit)
                {
                    application.IsRenaming = true;
                    this.SelectedSlot.SelectedApplication = application;
                }
                else
                {
                    IMessageBoxService service = ServiceManager.Instance.GetService<IMessageBoxService>();
                    // The switch runs as a modal action of the message box service, and
                    // OnSelectApplicationExecuted follows the call.
                    service.DoModalAction(() => this.ChangeApplication(application));

                    this.OnSelectApplicationExecuted();
                }
            }
        }

        protected override void OnSelectSlotCommandExecute(object parameter)
        {
            var probeSlot = parameter as ProbeSlotViewModel;
            // The argument is cast with as, so a value that is not a slot reaches ChangeProbeSlot
            // as null.
            IMessageBoxService service = ServiceManager.Instance.GetService<IMessageBoxService>();
            service.DoModalAction(() => this.ChangeProbeSlot(probeSlot));
        }

        #endregion

        #region Private Methods

        /// <summary>
        ///     Updates the selected probe slot and application.
        /// </summary>
        /// <param name="probeSlot">
        ///     The probe.
        /// </param>
        /// <param name="application"></param>
        private void UpdateSelection(IProbeSlot probeSlot, ApplicationInfo application)
        {
            // Slots are matched by probe name, and SelectedSlot becomes null when none matches.
            this.SelectedSlot = this.ProbeSlots.FirstOrDefault(x => x.ProbeSlot.ProbeName == probeSlot.ProbeName);

            if (this.SelectedSlot != null)
            {
                var applicationCategoryViewModel = this.SelectedSlot.ApplicationCategories.FirstOrDefault();
                if (applicationCategoryViewModel != null)
                {
                    // Only the slot's first category is searched by Id; if no item matches, the
                    // previously selected application stays.
                    var applicationViewModel = applicationCategoryViewModel.Applications.FirstOrDefault(x => x.ApplicationInfo.Id == application.Id);
                    if (applicationViewModel != null)
                    {
                        this.SelectedSlot.SelectedApplication = applicationViewModel;
                    }
                }
            }

            Logger.WriteLineInfo("ProbeApplication selection updated.");
        }

        private void OnLiveVisualProbeChanged(object sender, EventArgs e)
        {
            // Ignored while a breaker scope is open, so probe changes caused by ChangeApplication
            // or ChangeProbeSlot do not reselect.
            if (this._updateSelectionBreakerLevel == 0)
            {
                // The sender is cast to IVisual directly. The selection is updated only when both
                // the active slot and the probe's application are known.
                var liveVisual = (IVisual)sender;
                var currSlot = liveVisual.Manager.ActiveSlot;
                var currApp = liveVisual.Probe.Application;
                if (currSlot != null && currApp != null)
                {
                    this.UpdateSelection(currSlot, currApp);
                }
            }
        }

        private void ChangeApplication(ApplicationViewModel application)
        {
            // The breaker is disposed by using, so the level drops again on every exit, including
            // the early return and exceptions.
            using (new UpdateSelectionBreaker(this))
            {
                // Nothing happens unless the selected slot has a connected probe.
                if (application != null && this.SelectedSlot.ProbeSlot.ConnectedProbe != null)
                {
                    // Captured before SelectedApplication is set, for the audit text.
                    var selectedSlotHolder = this.SelectedSlot;

                    this.SelectedSlot.SelectedApplication = application;

                    // In edit state only the selection changes; the probe keeps its application.
                    if (this.State == WindowStateEnum.Edit)
                    {
                        // Re - enter edit not switch probe
                        return;
                    }

                    using (AuditTrial audit = new AuditTrial("Select application {0}.{1}", selectedSlotHolder.Description, application.Description))
                    {
                        this.OnPreConnectedProbeApplicationChanged();
                        try
                        {
                            // The live image is frozen while the probe application and slot are
                            // switched, then unfrozen and reset to a single display of area A.
                            this.ProbeManager.ScanImage.LiveVisual.Freezed = true;

                            this.SelectedSlot.ProbeSlot.ConnectedProbe.ForceChangeApplication(application.ApplicationInfo);

                            var probeService = ServiceManager.Instance.GetService<IProbeService>();
                            // The paired toggles bracket ForceActive, so the user-operated state
                            // is flipped only for the slot activation.
                            probeService.ToggleUserOperated();

                            this.SelectedSlot.ProbeSlot.ForceActive();

                            probeService.ToggleUserOperated();
                            this.ProbeManager.ScanImage.LiveVisual.Freezed = false;
                            this.ProbeManager.ScanImage.UpdateMultiDisplayFormat(
                                MultiDisplayFormatEnum.Single, ReferenceAreaEnum.A, false, false);
                        }
                        finally
                        {
                            // Raised in finally, so listeners of the pre-change event always get
                            // the matching post-change event, even when the switch throws.
                            this.OnConnectedProbeApplicationChanged();
                        }
                    }
                }
            }
        }

        private void ChangeProbeSlot(ProbeSlotViewModel probeSlot)
        {
            using (new UpdateSelectionBreaker(this))
            {
                // Need to check if we have made changes to the applciation parameters and keep current probe selection.
                bool isProbeSelectionChange = this.SelectedSlot != null && !this.SelectedSlot.IsEditing;

                base.OnSelectSlotCommandExecute(probeSlot);

                // If isProbeSelectionChange is not changed previously and probeSlot is activated, we will switch to apply the default preset.
                if (isProbeSelectionChange)
                {
                    // For an enabled slot, the connected probe type's preferred application is
                    // looked up by Id in the first category. It is then selected through the
                    // normal command path, which runs ChangeApplication as another modal action.
                    if (probeSlot != null && probeSlot.IsEnabled)
                    {
                        string probePreferredApplicationId = probeSlot.ProbeSlot.ConnectedProbe.TypeInfo.PreferredApplication;
                        var applicationCategoryViewModel = probeSlot.ApplicationCategories.FirstOrDefault();
                        if (applicationCategoryViewModel != null)
                        {
                            var application = applicationCategoryViewModel.Applications.FirstOrDefault(x => x.ApplicationInfo.Id == probePreferredApplicationId);
                            if (application != null)
                            {
                                OnSelectApplicationCommandExecute(application);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised before and after ChangeApplication switches the probe's application.
        /// </summary>
        public event EventHandler PreConnectedProbeApplicationChanged;
        public event EventHandler ConnectedProbeApplicationChanged;
        private void OnPreConnectedProbeApplicationChanged()
        {
            EventHandler handler = this.PreConnectedProbeApplicationChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnConnectedProbeApplicationChanged()
        {
            EventHandler handler = this.ConnectedProbeApplicationChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region UpdateSelectionBreaker

        /// <summary>
        /// Helping break UpdateSelection when ChangeApplication.
        /// </summary>
        private class UpdateSelectionBreaker : IDisposable
        {
            private readonly SimpleUIProbeApplicationViewModel _owner;

            /// <summary>
            /// Increments the owner's level on creation and decrements it on Dispose, so it must be
            /// disposed exactly once, as the using statements here do.
            /// </summary>
            public UpdateSelectionBreaker(SimpleUIProbeApplicationViewModel owner)
            {
                this._owner = owner;
                this._owner._updateSelectionBreakerLevel++;
            }

            public void Dispose()
            {
                this._owner._updateSelectionBreakerLevel--;
            }
        }

        #endregion
    }
}
