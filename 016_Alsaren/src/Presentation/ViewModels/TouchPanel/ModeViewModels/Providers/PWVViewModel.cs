/*
 * Touch-panel mode view model for pulse wave velocity. It ties a Start/Stop button and an Exit
 * button to a PulseWaveVelocityFunction taken from the mode's visual. OnInitialized fetches the
 * function once and subscribes to its StateChanged event, and each state change refreshes Exit
 * visibility and the Start/Stop label and icon. A Start/Stop press acts on the function's current
 * running state: it either starts the function or toggles the live visual's freeze flag. Exit
 * switches the function off. OnUninitialized unsubscribes and clears the function, so the next
 * initialization fetches it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.SpecificImpl.PWV;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Presentation.ViewModels.TouchPanel.ModeViewModels.Providers
{
    public class PWVViewModel : ModeViewModelBase
    {
        /// <summary>
        /// Null until OnInitialized and again after OnUninitialized; the button handlers and the
        /// state handler read it, and FunctionOnStateChanged and UpdateStartStopButton dereference
        /// it without a check.
        /// </summary>
        private PulseWaveVelocityFunction _function;

        /// <summary>
        /// Both properties look up a parameter by name in Paras, so they only resolve once the
        /// entries from PreLoadParameters are loaded; the cast throws if the named entry has
        /// another type.
        /// </summary>
        public ChoicesViewModel DisplayFormat { get { return (ChoicesViewModel)Paras["DisplayFormat"]; } }
        public UpDownViewModel SweepSpeed { get { return (UpDownViewModel)Paras["SweepSpeed"]; } }
        
        public ButtonCommand StartStop { get; private set; }
        public ButtonCommand Exit { get; private set; }

        public PWVViewModel(ModesContainer rootViewModel)
            : base(rootViewModel, N.PWV)
        {
            Exit = new ButtonCommand("Exit", OnExitExecute) { Icon = Alsaren.Infrastructure.Enums.IconEnum.Exit };
            StartStop = new ButtonCommand("StartStop", OnStartStopExecute) { Icon = Alsaren.Infrastructure.Enums.IconEnum.PWVStart, Description = "Start" };
        }

        protected override void OnInitialized()
        {
            // The null check turns repeated initialization into a no-op, so the handler is never
            // subscribed twice while a function is held.
            if (_function == null)
            {
                _function = Mode.Visual.SupportedFunctions.GetItem<PulseWaveVelocityFunction>(N.PWV);
                _function.StateChanged += FunctionOnStateChanged;

                // Called directly once so the buttons match the function's current state without
                // waiting for the first event; the handler ignores both arguments.
                FunctionOnStateChanged(null, null);
            }
        }

        protected override void OnUninitialized(Alsaren.Models.Base.Modes.IMode oldMode)
        {
            ((NamedList<NamedViewModelBase>)Paras).RemoveAt(0);

            base.OnUninitialized(oldMode);

            if (_function != null)
            {
                // Unsubscribing before dropping the reference stops the released function from
                // calling back into this view model.
                _function.StateChanged -= FunctionOnStateChanged;
                _function = null;
            }
        }
        private void FunctionOnStateChanged(object sender, System.EventArgs e)
        {
            // Exit is shown only in the Start and Freeze states; in Resume, Idle or any other
            // state it is hidden.
            Exit.IsVisible = (_function.RunningState == Alsaren.Models.SpecificImpl.PWV.PWVState.Start ||
                _function.RunningState == PWVState.Freeze);

            UpdateStartStopButton();
        }
        private void OnExitExecute(object args)
        {
            _function.SwitchPWV(false);
        }

        private void UpdateStartStopButton()
        {
            // Freeze maps to the Stop label and icon, and Start and Resume map to Start; any other
            // state leaves the previous label and icon in place.
            if (_function.RunningState == PWVState.Freeze)
            {
                StartStop.Description = "Stop";
                StartStop.Icon = Alsaren.Infrastructure.Enums.IconEnum.PWVStop;
            }
            else if (_function.RunningState == PWVState.Resume || _function.RunningState == PWVState.Start)
            {
                StartStop.Description = "Start";
                StartStop.Icon = Alsaren.Infrastructure.Enums.IconEnum.PWVStart;
            }
        }

        private void OnStartStopExecute(object args)
        {
            if (_function == null || Mode == null)
            {
                return;
            }

            // The press dispatches on the function's state, not on the button label: Start calls
            // Start(), Freeze sets the live visual's Freezed flag, Resume clears it, and any other
            // state does nothing. The cast throws if the visual is not an ILiveVisual.
            if (_function.RunningState == PWVState.Start)
            {
                _function.Start();
            }
            else if (_function.RunningState == PWVState.Freeze)
            {
                ((ILiveVisual)Mode.Visual).Freezed = true;
            }
            else if (_function.RunningState == PWVState.Resume)
            {
                ((ILiveVisual)Mode.Visual).Freezed = false;
            }
        }

        protected override System.Collections.Generic.IList<NamedViewModelBase> PreLoadParameters()
        {
            // The last three boolean parameters are created hidden; SweepSpeed and DisplayFormat
            // are the ones exposed through the properties above.
            var viewModels = new System.Collections.Generic.List<NamedViewModelBase>
            {
                new UpDownViewModel("SweepSpeed"),
                new ChoicesViewModel("DisplayFormat", false) { Adapter = new DisplayFormatAdapter(RecordParams.PWVDisplayFormat) },
                new BoolViewModel("MultipleAngle"){ IsVisible = false },
                new BoolViewModel("AMMSampleLines"){ IsVisible = false },
                new BoolViewModel("ActiveAMMSampleLine"){ IsVisible = false },
            };

            // When a TissueViewModel is among the parent's items, its Map parameter is shared into
            // this list at index 0, ahead of SweepSpeed; otherwise the list starts with
            // SweepSpeed.
            var tissueModeVm = Parent.Items.FirstOrDefault(x => x is TissueViewModel);
            if (tissueModeVm != null)
            {
                viewModels.Insert(0, tissueModeVm.Paras["Map"]);
            }

            return viewModels;
        }

        public override void UpdateBottomKeys()
        {
            // Bottom keys are filled only once, on the first call; of the five slots, only the
            // third holds SweepSpeed and the rest stay null.
            if (BottomKeys.Count == 0)
            {
                BottomKeys.AddRange(new List<NamedViewModelBase>
                {
                    null,
                    null,
                    SweepSpeed,
                    null,
                    null
                });
            }
        }
    }
}
