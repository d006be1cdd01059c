using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base;
using Alsaren.Modules.PrintModule.KeyAction;
using Alsaren.Services.InputServices.CustomEventArgs;
using Alsaren.Services.InputServices.KeyboardViewModels;
using HardKeyboardAdapter;

namespace Alsaren.Services.InputServices
{
    /// <summary>
    /// Written from its callers: the hard keyboard service over the keyboard's HID link
    /// (<see cref="Hardkeyboard"/>). The key map is the program's (KeyboardViewModel), found
    /// keyboard or not; the keys and rotaries the link reports run their key's command, and what
    /// it reports last is the key's state. The Freeze key is lit while the live image is frozen.
    /// The keyboard's trackball is the screen's pointer: the service is also the cursor service
    /// (ICursorService), whose Cursor key shows or hides the cursor over the image.
    /// </summary>
    public class HardkeyboardServiceImpl : IHardkeyboardService, ICursorService, IHardkeyboardCallback, IPostInitialize, IDisposable
    {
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
        private readonly List<System.Windows.DependencyObject> _keyboardHandleWindows = new List<System.Windows.DependencyObject>();

        public HardkeyboardServiceImpl()
        {
            byte version;
            _hardkeyboard.Initialize(this, out version);
            Keys = new KeyboardViewModel(Rotaries.Values);
            KeyActionSerilizeHelper.RegisterKeyActionBuilder(new FreezeActionBuilder());
            KeyActionSerilizeHelper.RegisterKeyActionBuilder(new PrintScreenShotActionBuilder());
        }

        public KeyboardViewModel Keys { get; private set; }

        public event EventHandler<KeyCommandEventArgs> PreKeyCommandExecuted;

        public event EventHandler<HardkeyboardEventArgs> SpinButtonPressed;

        public event EventHandler RunTimeOpenCursorOnTouchScreen;

        public event EventHandler CursorStateChanged;

        public bool ShowCursor { get; private set; }

        /// <summary>The pointer the trackball moves, in screen pixels.</summary>
        public System.Windows.Point CenterPointOnScreen
        {
            get
            {
                var position = System.Windows.Forms.Control.MousePosition;
                return new System.Windows.Point(position.X, position.Y);
            }
        }

        /// <summary>The runtime resource OpenCursorOnTouch: touching the screen opens the cursor.</summary>
        public bool IsRunTimeOpenCursorOnTouch
        {
            get { return ResourceManager.GetRuntimeResource("OpenCursorOnTouch", false); }
        }

        public void RunTimeOpenCursorOnTouch(bool open)
        {
            if (IsRunTimeOpenCursorOnTouch == open) return;
            ResourceManager.SetRuntimeResource("OpenCursorOnTouch", open);
            var handler = RunTimeOpenCursorOnTouchScreen;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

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
            if (id == ManagedParamIds.Cursor)
            {
                ShowCursor = !ShowCursor;
                var cursorHandler = CursorStateChanged;
                if (cursorHandler != null)
                {
                    cursorHandler(this, EventArgs.Empty);
                }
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

        public void ExecuteAction(ManagedParamIds id, int value, bool longPress, bool repeated)
        {
            ExecuteAction(id, value);
        }

        /// <summary>
        /// Keeps the window among those whose handles take the keyboard's input besides the
        /// active one, while it is open; the keyboard's device layer (a stand-in here) is what
        /// would deliver to them.
        /// </summary>
        public void AddKeyboardHandleWindow(System.Windows.DependencyObject window)
        {
            if (window == null || _keyboardHandleWindows.Contains(window)) return;
            _keyboardHandleWindows.Add(window);
            ((System.Windows.Window)window).Closed += (sender, e) => _keyboardHandleWindows.Remove(window);
        }

        public void PostInitialize()
        {
            var liveVisual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.LiveVisual;
            liveVisual.FreezedChanged += (sender, e) => _hardkeyboard.SetButtonBacklight(AlsarenKbdBacklightNameEnum.KBN_FREEZE, liveVisual.Freezed);
            _hardkeyboard.SetButtonBacklight(AlsarenKbdBacklightNameEnum.KBN_FREEZE, liveVisual.Freezed);
        }

        /// <summary>
        /// A key pressed runs its command with 0, as the program's own presses do (a value not 0 is
        /// a rotary's turn); a spin button runs it with its step, and with 0 when released.
        /// </summary>
        public void Key(ManagedParamIds id, int value)
        {
            lock (_keyStates)
            {
                _keyStates[id] = value;
            }
            var spin = id >= ManagedParamIds.Updown1 && id <= ManagedParamIds.Updown6;
            if (value != 0 || spin)
            {
                ExecuteAction(id, spin ? value : 0);
            }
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

        /// <summary>
        /// The TGC sliders moved: their gains become the live visual's TGC.
        /// </summary>
        public void TGC(string tcgValues)
        {
            Logger.WriteLineInfo("Hard keyboard TGC {0}", tcgValues);
            var probeManager = ServiceManager.Instance.GetService<Alsaren.Models.Base.IProbeManager>();
            if (probeManager != null)
            {
                probeManager.ScanImage.LiveVisual.TGC.SetFromString(tcgValues);
            }
        }

        public void Dispose()
        {
            _hardkeyboard.Dispose();
        }
    }
}
