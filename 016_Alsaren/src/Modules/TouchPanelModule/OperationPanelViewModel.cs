/*
 * Routes the six hardware up/down spin keys to the bottom keys of whichever panel is active.
 * PressUpdownKey schedules the watchdog, stops every other key's RotarySoftTrigger and hands the
 * press to the trigger for that key. The trigger's events come back through
 * OnRotaryAdapterTriggered and Execute, which pick the bottom key by index and change its value,
 * either directly or through one AccTrigger kept while the key is held. OnNoAction, run by the
 * DelayAction, stops any trigger still running and resets its spin status. SpinStatus and
 * TouchState are static, so every instance shares them, and CheckStuck uses SpinStatus to flag a
 * key held down too long.
 */
namespace Alsaren.Modules.TouchPanelModule
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.Interfaces;
    using Alsaren.Infrastructure.ViewModelAdapters;
    using Alsaren.Infrastructure.ViewModels;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Services.InputServices;
    using Alsaren.Services.InputServices.CustomEventArgs;

    public abstract class OperationPanelViewModel : ActivableViewModel
    {
        /// <summary>
        /// One trigger per key from Updown1 to Updown6, keyed by id and filled once in the
        /// constructor.
        /// </summary>
        private Dictionary<ManagedParamIds, RotarySoftTrigger> _spinButtonTriggers = new Dictionary<ManagedParamIds, RotarySoftTrigger>();
        /// <summary>
        /// At most one acceleration runs at a time: it is created on a repeated key-down whose
        /// adapter has nonzero AccIntervals, and it is stopped and cleared on key-up.
        /// </summary>
        private AccTrigger _accTrigger;
        private DelayAction _watchDogAction;

        public NamedList<IPanel> Panels { get; private set; }
        /// <summary>
        /// Six entries shared by all instances, indexed by key id minus Updown1, so Updown3 maps to
        /// index 2.
        /// </summary>
        public static SpinStatusViewModel[] SpinStatus { get; private set; }
        public static TouchStateViewModel TouchState { get; private set; }

        /// <summary>
        /// Null when no panel is active, and then PressUpdownKey and Execute ignore the input.
        /// </summary>
        public IPanel ActivePanel => Panels.FirstOrDefault(x => x.IsActive);

        static OperationPanelViewModel()
        {
            SpinStatus = new SpinStatusViewModel[6];
            for (int i = 0; i < SpinStatus.Length; i++)
            {
                SpinStatus[i] = new SpinStatusViewModel(i);
            }
            TouchState = new TouchStateViewModel();
        }
        protected OperationPanelViewModel()
        {

            Panels = new NamedList<IPanel>(null, 4);

            // The loop relies on Updown1 through Updown6 being consecutive enum values.
            for (ManagedParamIds id = ManagedParamIds.Updown1; id <= ManagedParamIds.Updown6; id++)
            {
                RotarySoftTrigger trigger = new RotarySoftTrigger(id);
                trigger.KeyboardUpdownKeyPressed += this.OnRotaryAdapterTriggered;
                _spinButtonTriggers[id] = trigger;
            }
            // The interval is in milliseconds, read from the TrackBallAndKeyboard
            // SpinButtonWatchDog setting with 2 * 1000 passed as the fallback.
            var interval = ResourceManager.GetValue<int>("TrackBallAndKeyboard", "SpinButtonWatchDog", 2 * 1000);
            _watchDogAction = new DelayAction(interval, System.Windows.Threading.DispatcherPriority.Background, OnNoAction);

            // TouchState is static, so its Initialize runs again for every instance constructed.
            TouchState.Initialize();
        }

        void OnNoAction()
        {
            // Records whether any trigger was still running, so the log line is written only when
            // the watchdog actually stopped something.
            bool value = false;
            for (ManagedParamIds id = ManagedParamIds.Updown1; id <= ManagedParamIds.Updown6; id++)
            {
                var trigger = _spinButtonTriggers[id];
                if (trigger.IsEnabled)
                {
                    trigger.Stop();

                    value = true;

                    int index = (int)id - (int)ManagedParamIds.Updown1;
                    SpinStatus[index].Reset();
                }
            }

            if (value)
            {
                Logger.ForceWriteLine("SpinButton watch dog run once");
            }
        }


        public void PressUpdownKey(ManagedParamIds key, int value, bool keyDown)
        {
            if (this.ActivePanel == null)
                return;
            // This range admits ten keys, but only six triggers exist; a key without a trigger is
            // only logged below.
            if (key >= ManagedParamIds.Updown1 && key < ManagedParamIds.Updown1 + 10)
            {
                // Each accepted press schedules OnNoAction again through the DelayAction.
                this.ResetWatchDog();

                // Stopping every other trigger, which also resets its token, means only one key
                // auto-repeats at a time; turning a second key ends the first key's repeat.
                foreach (var kv in _spinButtonTriggers)
                {
                    if (kv.Key != key)
                    {
                        kv.Value.Stop();
                    }
                }

                int index = (int)key - (int)ManagedParamIds.Updown1;
                RotarySoftTrigger spinTrigger;
                // The index must fall within the active panel's BottomKeys and the key must have a
                // trigger; for example, Updown5 on a panel with three bottom keys gives index 4
                // and only logs the warning.
                if (this.ActivePanel.BottomKeys.Count > index && _spinButtonTriggers.TryGetValue(key, out spinTrigger))
                {
                    spinTrigger.Handle(value, keyDown);
                }
                else
                {
                    Logger.WriteLineWarning("No bottom key defined in index {0}", index);
                }
            }
        }

        protected void CheckStuck(ManagedParamIds key, bool keyDown)
        {
            if (key < ManagedParamIds.Updown1 || key > ManagedParamIds.Updown6)
            {
                return;
            }

            int index = key - ManagedParamIds.Updown1;
            SpinStatusViewModel svm = OperationPanelViewModel.SpinStatus[index];

            if (!keyDown)
            {
                svm.Reset();
            }
            else
            {
                // The first key-down of a hold stores the start tick, and later key-downs compare
                // the elapsed time with the threshold; a hold started at tick 10000 and seen again
                // at 16000 gives 6000 > 5000, so Stucked becomes true. Key-up clears both.
                if (svm.LastStuckTick == 0)
                {
                    svm.LastStuckTick = Environment.TickCount;
                }
                else
                {
                    int threshold = ResourceManager.GetValue<int>("TrackBallAndKeyboard", "SpinStuckThreshold", 5000);
                    var trigger = Environment.TickCount - svm.LastStuckTick > threshold;
                    svm.Stucked = trigger;
                }
            }
        }

        private void ResetWatchDog()
        {
            _watchDogAction.BeginInvoke();
        }

        void OnRotaryAdapterTriggered(object sender, HardkeyboardEventArgs e)
        {
            // IsFirstTrigger is read while the event is raised: it is true for the event Handle
            // raises before starting its timer, and false for the timer-driven repeats.
            this.Execute(e.Key - ManagedParamIds.Updown1, e.Value, e.KeyDown, _spinButtonTriggers[e.Key].IsFirstTrigger);
        }

        private void Execute(int index, int value, bool keyDown, bool isFirstTrigger)
        {
            var panel = this.ActivePanel;
            if (panel == null || index < 0 || index >= panel.BottomKeys.Count)
                return;

            var rotary = panel.BottomKeys[index];
            // Disabled or hidden bottom keys ignore spin input.
            if (rotary == null || !rotary.IsEnabled || !rotary.IsVisible)
                return;

            this.OnChangeRotaryValue(rotary, value, keyDown, isFirstTrigger);
        }

        protected virtual void OnChangeRotaryValue(NamedViewModelBase rotary, int value, bool keyDown, bool isFirstTrigger)
        {
            // The first key-down changes the value once. On repeats, an acceleration-capable
            // adapter hands control to the AccTrigger, and any other adapter changes the value
            // again on each repeat.
            if (keyDown)
            {
                if (isFirstTrigger)
                {
                    AccTrigger.ChangeValue(rotary, value);
                    return;
                }

                bool finish = false;
                IAccAdapter accAdapter = rotary.Adapter as IAccAdapter;
                if (accAdapter != null)
                {
                    if (accAdapter.AccIntervals != 0)
                    {
                        if (_accTrigger == null)
                        {
                            _accTrigger = new AccTrigger(rotary, accAdapter.AccIntervals, accAdapter.AccFactor, value);
                        }
                        // Set even when _accTrigger already exists, so repeats during an
                        // acceleration never also change the value directly.
                        finish = true;
                    }
                }
                if (!finish)
                {
                    AccTrigger.ChangeValue(rotary, value);
                }
            }
            else
            {
                if (_accTrigger != null)
                {
                    _accTrigger.Stop();
                    _accTrigger = null;
                }
            }
        }
    }
}
