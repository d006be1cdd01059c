using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.PrintModule.KeyAction;
using Alsaren.Services.InputServices.CustomEventArgs;
using Alsaren.Services.InputServices.KeyboardViewModels;
using HardKeyboardAdapter;

namespace Alsaren.Services.InputServices
{
    /// <summary>
    /// Written from its callers: the hard keyboard service over the keyboard's HID link
    /// (<see cref="Hardkeyboard"/>). The keys are those of the keyboard the link finds; the
    /// rotaries it reports run their key's command, and their last turn is the key's state.
    /// </summary>
    public class HardkeyboardServiceImpl : IHardkeyboardService, IHardkeyboardCallback, IDisposable
    {
        private const byte KbdNotJudged = 0x00;
        private const byte KbdJudgeError = 0xFF;

        private static readonly Dictionary<SpecialKeyId, ManagedParamIds> Rotaries = new Dictionary<SpecialKeyId, ManagedParamIds>
        {
            {SpecialKeyId.ROTORY_M, ManagedParamIds.KeyboardM},
            {SpecialKeyId.ROTORY_PW, ManagedParamIds.KeyboardPW},
            {SpecialKeyId.ROTORY_CFM, ManagedParamIds.KeyboardCF},
            {SpecialKeyId.ROTORY_B, ManagedParamIds.KeyboardB},
            {SpecialKeyId.ROTORY_BODY, ManagedParamIds.KeyboardZoom},
            {SpecialKeyId.ROTORY_ROTATION, ManagedParamIds.KeyboardRotation},
            {SpecialKeyId.ROTORY_DEPTH, ManagedParamIds.KeyboardDepth},
        };

        private readonly Hardkeyboard _hardkeyboard = new Hardkeyboard();
        private readonly Dictionary<ManagedParamIds, int> _keyStates = new Dictionary<ManagedParamIds, int>();
        private readonly List<System.Windows.Window> _keyboardHandleWindows = new List<System.Windows.Window>();

        public HardkeyboardServiceImpl()
        {
            byte version;
            _hardkeyboard.Initialize(this, out version);
            var connected = version != KbdNotJudged && version != KbdJudgeError;
            Keys = new KeyboardViewModel(connected, Rotaries.Values);
            KeyActionSerilizeHelper.RegisterKeyActionBuilder(new FreezeActionBuilder());
            KeyActionSerilizeHelper.RegisterKeyActionBuilder(new PrintScreenShotActionBuilder());
        }

        public KeyboardViewModel Keys { get; private set; }

        public event EventHandler<KeyCommandEventArgs> PreKeyCommandExecuted;

        public event EventHandler<HardkeyboardEventArgs> SpinButtonPressed;

        public event EventHandler RunTimeOpenCursorOnTouchScreen;

        public IList<Tuple<ManagedParamIds, int>> GetKeyStates()
        {
            lock (_keyStates)
            {
                return _keyStates.Where(x => x.Value != 0).Select(x => Tuple.Create(x.Key, x.Value)).ToList();
            }
        }

        public void ExecuteAction(ManagedParamIds id, int value = 0)
        {
            var args = new KeyCommandEventArgs(id, value);
            var handler = PreKeyCommandExecuted;
            if (handler != null)
            {
                handler(this, args);
            }
            if (args.Handled)
            {
                return;
            }
            if (id >= ManagedParamIds.Updown1 && id <= ManagedParamIds.Updown6)
            {
                // a spin button: a step (its sign the direction) while held, 0 when released
                var spinHandler = SpinButtonPressed;
                if (spinHandler != null)
                {
                    spinHandler(this, new HardkeyboardEventArgs(id, value, value != 0));
                }
            }
            var command = Keys.GetKeyCommand(id) ?? Keys.UpDownKeys.TryGetItem(id);
            if (command != null)
            {
                command.Execute(value);
            }
        }

        /// <summary>
        /// Keeps the window among those whose handles take the keyboard's input besides the
        /// active one, while it is open; the keyboard's device layer (a stand-in here) is what
        /// would deliver to them.
        /// </summary>
        public void AddKeyboardHandleWindow(System.Windows.Window window)
        {
            if (window == null || _keyboardHandleWindows.Contains(window)) return;
            _keyboardHandleWindows.Add(window);
            window.Closed += (sender, e) => _keyboardHandleWindows.Remove(window);
        }

        public void Rotate(SpecialKeyId id, int val)
        {
            ManagedParamIds key;
            if (Rotaries.TryGetValue(id, out key))
            {
                lock (_keyStates)
                {
                    _keyStates[key] = val;
                }
                ExecuteAction(key, val);
            }
        }

        public void TGC(string tcgValues)
        {
            Logger.WriteLineInfo("Hard keyboard TGC {0}", tcgValues);
        }

        public void Dispose()
        {
            _hardkeyboard.Dispose();
        }
    }
}
