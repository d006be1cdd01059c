/*
 * Drives the probe-and-application selection panel. It mirrors the probe manager's slots as
 * ProbeSlotViewModel items, tracks the slot the user has selected, and pushes that choice back to
 * the probe manager on deactivation. Initialize must run once before anything else: it stores the
 * manager, builds the slot list and commands, and subscribes to slot-count and setting changes.
 * Each slot reports state changes through a callback that recomputes the selected slot. While
 * slots are rebuilt or reactivated, an UpdateSelectedSlotLocker collects those callbacks and
 * applies one final selection when the outermost lock is disposed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.Visuals;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.ProbApplicationModule.View
{
    public class ProbeApplicationViewModel : ActivableViewModel
    {
        #region Events

        /// <summary>
        ///     Occurs after calling <see cref="OnSelectApplicationExecuted" />.
        /// </summary>
        public event EventHandler SelectApplicationExecuted;

        /// <summary>
        ///     Occurs after calling <see cref="OnSelectedSlotChanged" />.
        /// </summary>
        public event EventHandler SelectedSlotChanged;

        /// <summary>
        ///     Occurs before calling <see cref="OnSelectedSlotChanging" />.
        /// </summary>
        public event EventHandler<SelectedSlotChangingEventArgs> SelectedSlotChanging;

        #endregion

        #region Fields

        /// <summary>
        /// The slot and application commands set this flag; activation and ReleaseProbeAppControl
        /// clear it. When set, it forces the probe change in ReleaseProbeAppControl even if the
        /// selected slot already equals the active one.
        /// </summary>
        private bool _isSelectionChanged;
        /// <summary>
        /// Non-null only while a lock from LockOnUpdateSelectedSlot is open; while it exists,
        /// OnProbeStateChanged defers selection updates to it.
        /// </summary>
        private UpdateSelectedSlotLocker _locker;
        private ProbeSlotViewModel _selectedSlot;

        /// <summary>
        /// When true, deactivating this view model calls ReleaseProbeAppControl itself.
        /// </summary>
        private bool _managedBySelf;
        private ObservableCollection<ProbeSlotViewModel> _probeSlots;

        protected IProbeManager ProbeManager;
        /// <summary>
        /// Holds the active slot's application captured on activation, or the application just
        /// applied in ReleaseProbeAppControl. A back operation restores this value.
        /// </summary>
        private ApplicationInfo _originalApplication;

        private bool _showAppIcon;

        private BoolParameter _showAppIconParam;

        #endregion

        #region Properties

        /// <summary>
        ///     Gets or sets a value indicating the state of this view model.
        /// </summary>
        public WindowStateEnum State { get; set; }

        /// <summary>
        ///     Gets the collection of <see cref="ProbeSlotViewModel" /> bound to this view model.
        /// </summary>
        public ReadOnlyObservableCollection<ProbeSlotViewModel> ProbeSlots { get; protected set; }

        /// <summary>
        /// when user double-clicks on the name of an user defined application, we enter the renaming state. 
        /// </summary>
        public bool RenameFlag { get; set; }

        /// <summary>
        ///     Gets the command that selects the supplied application.
        /// </summary>
        public Command SelectApplicationCommand { get; private set; }

        /// <summary>
        ///     Gets or sets the probe slotmodel seleted.
        /// </summary>
        public ProbeSlotViewModel SelectedSlot
        {
            get { return _selectedSlot; }
            protected set
            {
                // A SelectedSlotChanging handler can veto the change by setting Handled, in which
                // case nothing changes and no events fire. Otherwise the old slot leaves editing
                // mode and the new slot rebuilds its applications before the change events are
                // raised.
                if (_selectedSlot != value)
                {
                    if (OnSelectedSlotChanging())
                    {
                        if (_selectedSlot != null
                            && _selectedSlot.IsEditing)
                        {
                            _selectedSlot.IsEditing = false;
                        }

                        _selectedSlot = value;

                        if (_selectedSlot != null)
                        {
                            _selectedSlot.SynchApplications();
                        }

                        OnSelectedSlotChanged();
                        RaisePropertyChanged(() => SelectedSlot);
                    }
                }
            }
        }


        /// <summary>
        ///     Gets the common command that selects the supplied <see cref="ProbeSlotViewModel" />.
        /// </summary>
        public Command SelectSlotCommand { get; private set; }


        public bool ShowAppIcon
        {
            get { return _showAppIcon; }
            private set
            {
                if (_showAppIcon != value)
                {
                    _showAppIcon = value;
                    RaisePropertyChanged(() => ShowAppIcon);
                }
            }
        }

        #endregion

        #region Constructor

        public ProbeApplicationViewModel()
        {
            // This is only the default before Initialize runs; Initialize replaces it with the
            // setting's value, which is false when the setting is not found.
            ShowAppIcon = true;
        }

        #endregion

        #region public methods

        protected bool OnSelectedSlotChanging()
        {
            var e = new SelectedSlotChangingEventArgs();

            if (SelectedSlotChanging != null)
            {
                SelectedSlotChanging(this, e);
            }

            // True means the change may go ahead, because no handler marked the arguments as
            // handled.
            return !e.Handled;
        }

        protected void OnSelectedSlotChanged()
        {
            if (SelectedSlotChanged != null) SelectedSlotChanged(this, EventArgs.Empty);
        }

        protected void OnSelectApplicationExecuted()
        {
            if (SelectApplicationExecuted != null) SelectApplicationExecuted(this, EventArgs.Empty);
        }

        public void Initialize(IProbeManager probeManager, bool managedBySelf = true)
        {
            // A second call only logs a warning, so the manager, commands and subscriptions are
            // set up exactly once.
            if (ProbeManager == null)
            {
                if (probeManager == null)
                {
                    throw new ArgumentNullException("probeManager", string.Format("An ArgumentNullException is thrown if IProbeManager is null."));
                }

                ProbeManager = probeManager;
                _managedBySelf = managedBySelf;
                // Create ProbeSlot.
                _probeSlots = new ObservableCollection<ProbeSlotViewModel>();
                ProbeSlots = _probeSlots.AsReadOnly();


                // Initialize commands.
                SelectSlotCommand = new Command("SelectSlot", OnSelectSlotCommandExecute);
                SelectApplicationCommand = new Command("SelectApplication", OnSelectApplicationCommandExecute);

                probeManager.ProbeSlotCountChanged += OnProbeSlotCountChanged;

                for (int i = 0; i < ProbeManager.ProbeSlots.Count; i++)
                {
                    // Constructing a slot view model calls back into OnProbeStateChanged at once.
                    // No lock is open here, so a new slot becomes SelectedSlot immediately if it
                    // is enabled and either its probe slot is active or nothing is selected yet.
                    var probeSlotView = new ProbeSlotViewModel(ProbeManager.ProbeSlots[i], OnProbeStateChanged);

                    _probeSlots.Add(probeSlotView);
                }

                var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
                if (systemSettingManager != null)
                {
                    _showAppIconParam = systemSettingManager.Parameters.TryGetItem("ShowApplicationIcon") as BoolParameter;
                    if (_showAppIconParam != null)
                    {
                        _showAppIconParam.ValueChanged += OnShowAppIconParamValueChanged;
                    }
                }

                // Called once directly so ShowAppIcon reflects the setting at start-up, without
                // waiting for a ValueChanged event.
                OnShowAppIconParamValueChanged(this, EventArgs.Empty);

                RaisePropertyChanged(() => SelectSlotCommand);
                RaisePropertyChanged(() => SelectApplicationCommand);
                RaisePropertyChanged(() => ProbeSlots);
            }
            else
            {
                Logger.WriteLineWarning("ProbeApplicationViewModel Initialize method can call only once.");
            }
        }

        private void OnShowAppIconParamValueChanged(object sender, EventArgs e)
        {
            ShowAppIcon = _showAppIconParam != null && _showAppIconParam.Value;
        }

        void OnProbeSlotCountChanged(object sender, CollectionChangedArgs<IProbeSlot> e)
        {
            // The whole rebuild runs under the lock, so the callbacks fired by each new or
            // reactivated slot only move the locker's pending slot. SelectedSlot is assigned once,
            // when the lock is disposed; if the pending slot was among those removed, it falls
            // back to the first enabled slot.
            using (LockOnUpdateSelectedSlot())
            {
                // Destroy old slots.
                for (int i = _probeSlots.Count - 1; i >= 0; i--)
                {
                    // Removal runs backwards so the indexes of the remaining slots stay valid.
                    // Each slot is deactivated first, which unsubscribes it from its probe slot's
                    // state events.
                    _probeSlots[i].IsActive = false;
                    _probeSlots.RemoveAt(i);
                }

                // Create new probe slot.
                for (int i = 0; i < ProbeManager.ProbeSlots.Count; i++)
                {
                    var probeSlotView = new ProbeSlotViewModel(ProbeManager.ProbeSlots[i], OnProbeStateChanged);

                    _probeSlots.Add(probeSlotView);
                    // Activation subscribes the slot to its probe state and reports the current
                    // state once more through the callback.
                    probeSlotView.IsActive = true;
                }
            }
        }

        protected override void OnIsActiveChanged()
        {
            if (IsActive)
            {
                // A fresh activation starts with no user selection recorded.
                _isSelectionChanged = false;
                // Activating each slot triggers a state callback, and the lock merges all of them
                // into a single selection update.
                using (LockOnUpdateSelectedSlot())
                {
                    foreach (var probeSlotView in ProbeSlots)
                    {
                        probeSlotView.IsActive = true;
                    }
                }

                // Force update selected application. Ignore current selected application.
                if (SelectedSlot != null
                    && ProbeManager.ActiveSlot != null
                    && SelectedSlot.ProbeSlot.ProbeName == ProbeManager.ActiveSlot.ProbeName)
                    SelectedSlot.SynchApplications();

                // Remembered so that a back operation in ReleaseProbeAppControl can put it back.
                _originalApplication = ProbeManager.ActiveSlot != null ? ProbeManager.ActiveSlot.Application : null;
            }
            else
            {
                foreach (var probeSlotView in ProbeSlots)
                {
                    probeSlotView.IsActive = false;
                }

                if (_managedBySelf)
                    ReleaseProbeAppControl();
            }
        }

        public void ReleaseProbeAppControl(bool isBackOperation = false)
        {
            //ScanImage and probe control
            if (SelectedSlot != null)
            {
                // Example: the panel is reopened, the user picks nothing, and the selected slot is
                // the manager's active slot, so changed is false and the probe is left alone.
                // Picking any slot or application makes changed true, as does a selected slot that
                // differs from the active one.
                bool changed = _isSelectionChanged || (SelectedSlot.ProbeSlot != ProbeManager.ActiveSlot);
                _isSelectionChanged = false;

                if (isBackOperation)
                {
                    // A back operation discards the user's choice: it only puts the remembered
                    // application back on the active slot and never switches probes.
                    if (ProbeManager.ActiveSlot != null && _originalApplication != null)
                    {
                        ProbeManager.ActiveSlot.Application = _originalApplication;
                    }
                }
                else
                {
                    if (changed)
                    {
                        // Change Probe && Force change application. 
                        ProbeManager.ScanImage.UpdateMultiDisplayFormat(MultiDisplayFormatEnum.Single, ReferenceAreaEnum.A, false, true); //Must called before the UpdateLiveVisualRect call.
                        var probeService = ServiceManager.Instance.GetService<IProbeService>();
                        probeService.ToggleUserOperated();
                        SelectedSlot.ProbeSlot.ForceActive();
                        probeService.ToggleUserOperated();

                        // The application just applied becomes the value that a later back
                        // operation restores.
                        if (SelectedSlot.SelectedApplication != null)
                            _originalApplication = SelectedSlot.SelectedApplication.ApplicationInfo;
                    }
                }
            }
            else if (SelectedSlot == null || SelectedSlot.ProbeSlot.ConnectedProbe == null)
            {
                // This branch is reached only when no slot is selected, and it starts by freezing
                // the live image.
                ProbeManager.ScanImage.LiveVisual.Freezed = true;

                // If freeze single image or no visual. We have to pause the cine player manually due to there is no probe connected.
                var activeVisual = ProbeManager.ScanImage.ActiveVisual;
                if (activeVisual.State == VisualStates.FreezedSingle || activeVisual.State == null)
                {
                    var player = activeVisual.CinePlayer;
                    if (player != null)
                    {
                        player.Pause();
                    }
                }
            }
        }

        protected virtual void OnSelectSlotCommandExecute(object parameter)
        {
            var slot = parameter as ProbeSlotViewModel;

            // Parameters that are not slot view models are ignored, as are disabled slots, which
            // include slots whose probe slot is empty.
            if (slot != null
                && slot.IsEnabled)
            {
                _isSelectionChanged = true;
                SelectedSlot = slot;
            }
        }

        protected virtual void OnSelectApplicationCommandExecute(object parameter)
        {
            var application = parameter as ApplicationViewModel;

            if (application != null)
            {
                _isSelectionChanged = true;
                // Renaming is turned on only in the rename-in-edit state, and only for
                // applications whose info is marked reserved.
                if (State == WindowStateEnum.RenameInEdit && application.ApplicationInfo.IsReserved)
                {
                    application.IsRenaming = true;
                }
                // A slot must already be selected here. The audit scope covers both the
                // assignment, which also sets the probe slot's application, and the
                // SelectApplicationExecuted event.
                using (new AuditTrial("Select application {0}.{1}",
                        SelectedSlot.Description,
                        application.Description))
                {
                    // Set application to selected slot.
                    SelectedSlot.SelectedApplication = application;
                    OnSelectApplicationExecuted();
                }
            }
        }

        private IDisposable LockOnUpdateSelectedSlot()
        {
            // The first call creates the locker with Counter at 1, and nested calls reuse it and
            // increase Counter. Only disposing the outermost lock applies the pending selection.
            if (_locker == null)
            {
                _locker = new UpdateSelectedSlotLocker(this);
            }
            else
            {
                _locker.Counter++;
            }

            return _locker;
        }

        private void OnProbeStateChanged(ProbeSlotViewModel probeSlot)
        {
            // While a lock is open, the result goes to the locker's pending slot instead of
            // SelectedSlot.
            if (_locker != null)
            {
                _locker.ExecuteAction(probeSlot);
            }
            else
            {
                SelectedSlot = UpdateSelectedSlot(SelectedSlot, probeSlot);
            }
        }

        /// <summary>
        /// Returns the slot that should be selected after probeSlot changed state. An enabled slot
        /// is taken if its probe slot is active or nothing is selected. A disabled slot that is the
        /// current one is replaced by the first enabled slot, or by null if none is enabled.
        /// Example: slots A (selected) and B. If B becomes enabled and active, B is returned and
        /// synced; if instead A becomes disabled, the first enabled slot is returned. Any other
        /// change returns the current slot unchanged.
        /// </summary>
        private ProbeSlotViewModel UpdateSelectedSlot(ProbeSlotViewModel currentSelectedProbeSlot, ProbeSlotViewModel probeSlot)
        {
            bool needUpdate = false;

            if (probeSlot.IsEnabled)
            {
                if (probeSlot.ProbeSlot.IsActive
                    || currentSelectedProbeSlot == null)
                {
                    if (currentSelectedProbeSlot != probeSlot)
                    {
                        currentSelectedProbeSlot = probeSlot;
                    }

                    needUpdate = true;
                }
            }
            else
            {
                if (currentSelectedProbeSlot == probeSlot)
                {
                    ProbeSlotViewModel firstEnabledProbeSlot = ProbeSlots.FirstOrDefault(x => x.IsEnabled);
                    if (currentSelectedProbeSlot != firstEnabledProbeSlot)
                    {
                        currentSelectedProbeSlot = firstEnabledProbeSlot;
                        needUpdate = true;
                    }
                }
            }

            // Applications are resynced only when a slot is newly chosen or confirmed; a null
            // result, meaning no slot is enabled, is returned without syncing.
            if (needUpdate && currentSelectedProbeSlot != null)
            {
                currentSelectedProbeSlot.SynchApplications();
            }

            return currentSelectedProbeSlot;
        }


        /// <summary>
        /// Works like the select-application command but without rename handling, the audit scope
        /// or the SelectApplicationExecuted event. A slot must already be selected.
        /// </summary>
        public void ClickSelectedApplication(object parameter)
        {
            var application = parameter as ApplicationViewModel;

            if (application != null)
            {
                _isSelectionChanged = true;
                SelectedSlot.SelectedApplication = application;
            }
        }

        #endregion

        #region Nested Types

        public class SelectedSlotChangingEventArgs : EventArgs
        {
            #region Properties

            /// <summary>
            /// A SelectedSlotChanging handler sets this to true to stop the selection change.
            /// </summary>
            public bool Handled { get; set; }

            #endregion

            #region Constructor

            public SelectedSlotChangingEventArgs()
            {
                Handled = false;
            }

            #endregion
        }

        /// <summary>
        /// Shared across nested locks through the owner's _locker field. The pending selection
        /// starts from the owner's current SelectedSlot.
        /// </summary>
        private class UpdateSelectedSlotLocker : IDisposable
        {
            #region Fields

            private ProbeSlotViewModel _nextSelectedSlot;

            private ProbeApplicationViewModel _owner;

            #endregion

            #region Properties

            public int Counter { get; set; }

            #endregion

            #region Constructors

            public UpdateSelectedSlotLocker(ProbeApplicationViewModel owner)
            {
                if (owner == null)
                {
                    throw new ArgumentNullException("owner");
                }

                _owner = owner;
                _nextSelectedSlot = _owner.SelectedSlot;
                Counter++;
            }

            #endregion

            #region Methods

            public void ExecuteAction(ProbeSlotViewModel probeSlotView)
            {
                // Updates are chained: each callback starts from the result of the previous one
                // rather than from SelectedSlot.
                _nextSelectedSlot = _owner.UpdateSelectedSlot(_nextSelectedSlot, probeSlotView);
            }

            public void Dispose()
            {
                Counter--;

                // Only the outermost dispose commits the selection. It then clears the owner's
                // reference, so the next lock creates a new locker.
                if (Counter <= 0)
                {
                    if (_nextSelectedSlot != null
                        && !_owner.ProbeSlots.Contains(_nextSelectedSlot))
                    {
                        // If _nextSelectedSlot is not in ProbeSlots, try to assign next available slot to _nextSelectedSlot
                        _nextSelectedSlot = _owner.ProbeSlots.FirstOrDefault(x => x.IsEnabled);
                    }

                    // Update SelectedSlot.
                    _owner.SelectedSlot = _nextSelectedSlot;
                    // The locker detaches itself only after the assignment, which still goes
                    // through the setter's veto check and application sync.
                    _owner._locker = null;
                    _owner = null;
                }
            }

            #endregion
        }

        #endregion
    }
}
