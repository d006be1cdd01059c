/*
 * Drives an on-screen keyboard as a lazily created singleton that serves whichever TextBox or
 * PasswordBox has keyboard focus. Show hooks the element's window through KeyboardHook, sets caps
 * lock, the Enter caption and the layout from attached properties on the element, and shows
 * SoftKeyboardWindow; Hide undoes this and releases any latched Shift, AltGr or CapsLock.
 * KeyboardStates is the union of flags of the pressed function keys. A change of states or of
 * layout resyncs the IME open status through the hook and clears the candidate slots.
 * KeyPressTransaction replays the pressed modifiers around a key press and releases them when the
 * outermost use is disposed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Linq;
using System.ComponentModel;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Interfaces;

using System.Globalization;//CultureInfo

using TextBox = System.Windows.Controls.TextBox;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Modules.SoftKeyboardModule
{
    public partial class SoftKeyboard
    {
        #region KeyboardHook class
        /// <summary>
        /// 软键盘钩子
        /// 主要处理输入法问题
        /// </summary>
        private partial class KeyboardHook : IDisposable
        {
            /// <summary>
            /// Set together in StartHook only once the window's source has a valid handle, and
            /// cleared together in StopHook.
            /// </summary>
            private HwndSource _hwndSource;
            private Window _window;
            private readonly SoftKeyboard _keyboard;

            #region IMEHook

            #region Constructor

            /// <summary>
            /// Only stores the owner; nothing is hooked until StartHook is given a window.
            /// </summary>
            internal KeyboardHook(SoftKeyboard keyboard)
            {
                _keyboard = keyboard;
            }

            /// <summary>
            /// Dispose suppresses finalization, so this path runs only when Dispose was never
            /// called explicitly.
            /// </summary>
            ~KeyboardHook()
            {
                Dispose();
            }
            #endregion

            #endregion

            /// <summary>
            /// Asking for the window that is already hooked changes nothing and only reports the
            /// status. Any other window first unhooks the previous one; the new one is hooked only
            /// when it is visible and its source has a handle. Returns true only if a live hook
            /// exists afterwards, so a null or hidden window yields false with nothing hooked.
            /// </summary>
            internal bool StartHook(Window window)
            {
                if (!object.Equals(_window, window))
                {
                    StopHook();

                    if (window != null && window.IsVisible)
                    {
                        // The as-cast yields null when the window has no presentation source or it
                        // is not an HwndSource; no hook is installed then.
                        var hwndSource = PresentationSource.FromVisual(window) as HwndSource;

                        if (hwndSource != null && hwndSource.Handle != IntPtr.Zero)
                        {
                            _hwndSource = hwndSource;
                            _window = window;
                            _hwndSource.AddHook(WndProcForKeyboard);

                            // Unhooks automatically when the hooked window starts closing, so the
                            // message hook is not left on a dying source.
                            _window.Closing += OnHookWindowClosing;
                        }
                    }
                }

                return _window != null && _hwndSource != null && _hwndSource.Handle != IntPtr.Zero;
            }

            private void OnHookWindowClosing(object sender, System.ComponentModel.CancelEventArgs cancelEventArgs)
            {
                StopHook();
            }

            /// <summary>
            /// Safe to call repeatedly: with no hooked window it does nothing. It detaches the
            /// Closing handler and, while the source still has a handle, the message hook, then
            /// forgets the window.
            /// </summary>
            internal void StopHook()
            {
                if (_window != null)
                {
                    _window.Closing -= OnHookWindowClosing;

                    if (_hwndSource != null && _hwndSource.Handle != IntPtr.Zero)
                    {
                        _hwndSource.RemoveHook(WndProcForKeyboard);
                        _hwndSource = null;
                    }

                    _window = null;
                }
            }

            #region IDisposable Members

            /// <summary>
            /// The IME should be open only when neither the Shift nor the SGCAP flag is set, and
            /// only layouts marked IsSupportIME are touched. The work is done only when this wanted
            /// state differs from the layout's cached IsIMEOpen, so the cache must track the real
            /// state. Example: pressing Shift on a Chinese layout whose cache says open gives
            /// isIMEOpen false, closes the IME, cancels pending composition and clears candidates.
            /// </summary>
            public void SynchIMEOpenStatus()
            {
                if (_hwndSource != null && _hwndSource.Handle != IntPtr.Zero
                    && _keyboard.CurrentKeyboardLayout.IsSupportIME)
                {
                    bool isIMEOpen = (_keyboard.KeyboardStates & KeyboardStates.Shift) == KeyboardStates.Normal
                                     && (_keyboard.KeyboardStates & KeyboardStates.SGCAP) == KeyboardStates.Normal;

                    if (_keyboard.CurrentKeyboardLayout.IsIMEOpen != isIMEOpen)
                    {
                        // The context is released in the finally block even when an IMM call
                        // throws; the exception is logged and rethrown, and the cache is then left
                        // unchanged.
                        IntPtr immContext = Win32Apis.ImmGetContext(_hwndSource.Handle);
                        try
                        {
                            if (immContext != IntPtr.Zero)
                            {
                                Win32Apis.ImmSetOpenStatus(immContext, isIMEOpen);
                                Win32Apis.ImmSetOpenStatus(immContext, isIMEOpen);//发两次，解决使用数字键时候的不稳定性

                                if (!isIMEOpen)
                                {
                                    // When closing, the pending composition is cancelled so
                                    // half-composed text does not survive into direct input.
                                    Win32Apis.ImmNotifyIME(immContext, Win32Apis.NI_COMPOSITIONSTR, Win32Apis.CPS_CANCEL, 0);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError("IMEHOOK, SynchIMEOpenStatus failed. ex:{0}", ex);
                            throw;
                        }
                        finally
                        {
                            Win32Apis.ImmReleaseContext(_hwndSource.Handle, immContext);
                        }

                        // The cache is updated only after the IMM calls succeed. Candidates and
                        // the composition string are cleared because any earlier composition no
                        // longer applies.
                        _keyboard.CurrentKeyboardLayout.IsIMEOpen = isIMEOpen;
                        _keyboard.ResetCandidateList();
                    }
                }
            }

            /// <summary>
            /// Guards Dispose so StopHook and SuppressFinalize run only once.
            /// </summary>
            private bool _disposed;

            public void Dispose()
            {
                if (_disposed)
                    return;

                StopHook();
                _disposed = true;

                GC.SuppressFinalize(this);
            }

            #endregion
        }
        #endregion

        /// <summary>
        /// 主要用于模拟入SGCAP，Shift，CapsLock的状态，避免系统在输入的时候自己模拟键盘数据
        /// </summary>
        private class KeyPressTransaction : IDisposable
        {
            /// <summary>
            /// Cleared when the final Dispose completes.
            /// </summary>
            private SoftKeyboard _owner;

            /// <summary>
            /// Nesting depth: the constructor makes it 1, CreateKeyPressTransaction adds one for
            /// each extra user, and Dispose subtracts one.
            /// </summary>
            public int Counter { get; set; }

            /// <summary>
            /// Replays every pressed function key with the Win32 keybd_event call. Held keys get
            /// only a key-down and stay down for the press. Toggle keys get a down and an up, which
            /// is a full tap. Example: with Shift and CapsLock latched, Shift goes down while
            /// CapsLock is tapped.
            /// </summary>
            public KeyPressTransaction(SoftKeyboard keyboard)
            {
                if (keyboard == null)
                {
                    throw new ArgumentNullException("keyboard");
                }

                _owner = keyboard;

                foreach (var functionKey in keyboard.FunctionKeys)
                {
                    if (functionKey.IsPressed)
                    {
                        Win32Apis.keybd_event(functionKey.VirtualCode, 0, 0, IntPtr.Zero);

                        if (functionKey is ToggleKey)
                        {
                            Win32Apis.keybd_event(functionKey.VirtualCode, 0, (uint)(Win32Apis.KEYEVENTF_KEYUP), IntPtr.Zero);
                        }
                    }
                }

                Counter++;
            }

            #region IDisposable Members

            /// <summary>
            /// Only the outermost disposal releases keys. Example: with two nested users the
            /// counter goes 2→1 and returns, then 1→0 and releases. A toggle key gets a second tap
            /// (down here, up below) and held keys get their key-up. Clearing the owner's reference
            /// makes the next CreateKeyPressTransaction build a fresh instance.
            /// </summary>
            public void Dispose()
            {
                Counter--;
                if (Counter > 0)
                    return;

                foreach (var functionKey in _owner.FunctionKeys)
                {
                    if (functionKey.IsPressed)
                    {
                        if (functionKey is ToggleKey)
                        {
                            Win32Apis.keybd_event(functionKey.VirtualCode, 0, 0, IntPtr.Zero);
                        }

                        Win32Apis.keybd_event(functionKey.VirtualCode, 0,
                            (uint)(Win32Apis.KEYEVENTF_KEYUP), IntPtr.Zero);
                    }
                }

                _owner._keyPressTransaction = null;
                _owner = null;
            }

            #endregion
        }

        #region KeyStates

        /// <summary>
        /// Combined flags of the pressed function keys; the setter notifies only on a real change,
        /// and that notification resyncs the IME.
        /// </summary>
        private KeyboardStates _keyboardStates;
        public KeyboardStates KeyboardStates
        {
            get { return _keyboardStates; }
            private set
            {
                if (_keyboardStates != value)
                {
                    _keyboardStates = value;
                    OnKeyboardStatesChanged();
                }
            }
        }
        #endregion

        #region Key Assignments
        /// <summary>
        /// Keyed by byte code and holding every function key, including Shift, AltGr and CapsLock,
        /// so state scans and transaction replays cover them all.
        /// </summary>
        private readonly NamedList<byte, FunctionKey> _functionKeys = new NamedList<byte, FunctionKey>();
        public INamedList<byte, KeyAssignment> KeyAssignments { get { return _keyAssignments; } }
        /// <summary>
        /// Character keys keyed by byte code; each is remapped to the new layout in
        /// OnCurrentKeyboardLayoutChanged.
        /// </summary>
        private readonly NamedList<byte, KeyAssignment> _keyAssignments = new NamedList<byte, KeyAssignment>();

        public INamedList<byte, FunctionKey> FunctionKeys { get { return _functionKeys; } }

        /// <summary>
        /// Direct handles to keys that Show, Hide and the layout change act on; each is also an
        /// entry of _functionKeys.
        /// </summary>
        private ToggleKey _capsLockKey;
        private FunctionKey _enterKey;
        private TictacKey _altGrKey;
        private TictacKey _shiftKey;

        #endregion

        #region Keyboard Layouts
        private static SoftKeyboard _instance;

        /// <summary>
        /// The TextBox or PasswordBox being served, or null while hidden; Show compares against it
        /// to skip repeat work for the same element.
        /// </summary>
        private FrameworkElement _focusedElement;

        private readonly KeyboardHook _keyboardHook;
        /// <summary>
        /// Filled by Initialize with the default layout and, when it differs, an English layout;
        /// the CurrentKeyboardLayout setter rejects any layout not in this list.
        /// </summary>
        private readonly NamedList<KeyboardLayout> _installedKeyboards = new NamedList<KeyboardLayout>();

        private KeyboardLayout _defaultKeyboardLayout;
        private KeyboardLayout _englishKeyboardLayout;
        private KeyboardLayout _currentKeyboardLayout;

        /// <summary>
        /// English names of layouts that get IME handling; Initialize sets IsSupportIME from this
        /// list.
        /// </summary>
        private readonly List<string> _supportedKeyboards = new List<string> { "Chinese" };

        public event EventHandler KeyboardLayoutChanged;

        public IReadableList<KeyboardLayout> InstalledKeyboards { get { return _installedKeyboards; } }

        /// <summary>
        /// Assigning the current layout or one that is not installed is ignored; a real change
        /// remaps keys, syncs the IME and raises KeyboardLayoutChanged.
        /// </summary>
        public KeyboardLayout CurrentKeyboardLayout
        {
            get { return _currentKeyboardLayout; }
            set
            {
                if (_currentKeyboardLayout != value && _installedKeyboards.Contains(value))
                {
                    _currentKeyboardLayout = value;
                    OnCurrentKeyboardLayoutChanged();
                }
            }
        }

        #region Infrastructure Methods

        /// <summary>
        /// Whether CapsLock is latched on when the keyboard next shows. It starts from a setting
        /// and is updated by RetrieveShiftStates and by Hide.
        /// </summary>
        private bool _capslockDefault = false;
        #endregion

        #endregion

        #region Candidates Settings
        /// <summary>
        /// Five candidate slots, indices 0 to 4, are created once in the constructor and only have
        /// their text changed afterwards.
        /// </summary>
        private static readonly int CandidateListMaxCount = 5;
        private readonly NamedList<int, CandidateItem> _candidateList;

        /// <summary>
        /// 获取 输入法还未输入的字符串
        /// 在输入法关闭的情况下 一定为 string.Empty（只有输入法开启的时候才能读到相应的字符串）
        /// </summary>
        private string _compositionString;

        /// <summary>
        /// The shared transaction while any press is in progress, else null.
        /// </summary>
        private KeyPressTransaction _keyPressTransaction;

        public event EventHandler KeyboardStatesChanged;
        #endregion

        #region EnterKey State

        public event EventHandler EnterKeyExecuted;

        #endregion

        #region IME Settings

        public event EventHandler CompositionStringChanged;


        #endregion

        #region Constructor

        /// <summary>
        /// Keys must exist before Initialize, because setting CurrentKeyboardLayout there runs the
        /// layout change handler. That handler uses _keyAssignments, _altGrKey, the hook and the
        /// candidate slots.
        /// </summary>
        private SoftKeyboard()
        {
            _functionKeys = new NamedList<byte, FunctionKey>();
            _keyAssignments = new NamedList<byte, KeyAssignment>();

            _candidateList = new NamedList<int, CandidateItem>();
            _keyboardHook = new KeyboardHook(this);

            for (int i = 0; i < CandidateListMaxCount; i++)
            {
                _candidateList.Add(new CandidateItem(i));
            }

            InitializeKeyAssignments();

            Initialize();
        }

        /// <summary>
        /// Both commands call static handlers that go through Instance, so the first execution
        /// creates the singleton.
        /// </summary>
        static SoftKeyboard()
        {
            ShowCommand = new Command("ShowKeyboard", OnShowCommandExecuted, null);
            HideCommand = new Command("ShowKeyboard", OnHideCommandExecuted, null);
        }

        /// <summary>
        /// 根据当前系统的语言环境，创建相应的键盘布局
        /// </summary>
        private void Initialize()
        {
            // The Language setting, or "English" when it is empty, picks a culture; an installed
            // input language with that culture becomes the default. The fallback is the thread's
            // current UI culture, and with neither a match the constructor throws. An English
            // input language distinct from the default becomes a second layout.
            var currentLanguage = ServiceManager.Instance.GetService<ISystemSettingValues>().GetParameterValue("Language");
            if (string.IsNullOrEmpty(currentLanguage))
            {
                currentLanguage = "English";
            }

            InputLanguage defaultInputLanguage = null;
            InputLanguage englishInputLanguage = null;
            CultureInfo enUsCulture = TranslateHelper.ConvertLanguageToCulture("English");

            CultureInfo currentCulture = TranslateHelper.ConvertLanguageToCulture(currentLanguage);

            // If several installed languages share a culture, the last match wins here, while the
            // fallback loop below takes the first.
            foreach (var inputLanguage in InputLanguage.InstalledInputLanguages)
            {
                if (object.Equals(((InputLanguage)inputLanguage).Culture, enUsCulture))
                {
                    englishInputLanguage = (InputLanguage)inputLanguage;
                }

                if (object.Equals(((InputLanguage)inputLanguage).Culture, currentCulture))
                {
                    defaultInputLanguage = (InputLanguage)inputLanguage;
                }
            }

            if (defaultInputLanguage == null)
            {
                Logger.WriteLineError("Language of current culture:{0} not found!",
                                          currentLanguage);

                foreach (var inputLanguage in InputLanguage.InstalledInputLanguages)
                {
                    if (object.Equals(((InputLanguage)inputLanguage).Culture, System.Threading.Thread.CurrentThread.CurrentUICulture))
                    {
                        defaultInputLanguage = (InputLanguage)inputLanguage;
                        break;
                    }
                }
            }

            if (defaultInputLanguage == null)
            {
                Logger.WriteLineError("Language of current culture:{0} not found!",
                                          currentLanguage);


                // Without a default layout nothing can work, so construction fails and the first
                // Instance access throws.
                throw new ArgumentNullException("DefaultKeyboardLayout");
            }


            _defaultKeyboardLayout = new KeyboardLayout(defaultInputLanguage);
            _installedKeyboards.Add(_defaultKeyboardLayout);

            if (englishInputLanguage != null && !object.Equals(englishInputLanguage, defaultInputLanguage))
            {
                _englishKeyboardLayout = new KeyboardLayout(englishInputLanguage);
                _installedKeyboards.Add(_englishKeyboardLayout);

                Logger.WriteLineInfo("Add english keyboard(en-us) for current culture.");
            }

            foreach (var keyboardLayout in _installedKeyboards)
            {
                keyboardLayout.IsSupportIME = _supportedKeyboards.Contains(keyboardLayout.EnglishName);
            }

            // This assignment runs the layout change handler: it remaps keys, decides AltGr
            // enablement, syncs the IME and activates the input language.
            CurrentKeyboardLayout = _defaultKeyboardLayout;

            // Only text that bool.TryParse accepts enables it: "True" gives true, while an empty
            // value or "yes" leaves it false.
            var capsLockDefault = ServiceManager.Instance.GetService<ISystemSettingValues>().GetParameterValue(
                "SoftKeyboardCapsLockDefault");
            if (string.IsNullOrEmpty(capsLockDefault) || !bool.TryParse(capsLockDefault, out _capslockDefault))
            {
                _capslockDefault = false;
            }
        }

        /// <summary>
        /// Builds the function keys and then the character keys, each inside its list's
        /// LockOnCollectionChanged scope.
        /// </summary>
        private void InitializeKeyAssignments()
        {
            using (_functionKeys.LockOnCollectionChanged())
            {
                // Each key pairs two byte codes with a name and a KeyboardStates flag that
                // RetrieveShiftStates ORs together; Enter also gets OnEnterKeyExecuted as its
                // callback.
                _shiftKey = new TictacKey((byte)0x2A, (byte)0xA0, "Shift", this,
                                          KeyboardStates.Shift);
                _altGrKey = new TictacKey((byte)0x38, (byte)0xA5, "AltGr", this,
                                          KeyboardStates.CtrlAlt);
                _capsLockKey = new ToggleKey((byte)0x3A, (byte)0x14, "CapsLock", this,
                                             KeyboardStates.SGCAP);
                _enterKey = new FunctionKey((byte) 0x1C, (byte) 0x0D, "Enter", this,
                                            KeyboardStates.Normal, OnEnterKeyExecuted);
                _functionKeys.Add(new FunctionKey((byte)0x0E, (byte)0x08, "Back", this,
                                                  KeyboardStates.Normal));
                _functionKeys.Add(_enterKey);
                _functionKeys.Add(new FunctionKey((byte)0x39, (byte)0x20, "Space", this,
                                                  KeyboardStates.Normal));

                _functionKeys.Add(new FunctionKey((byte)0x4B, (byte)0x25, "Left", this,
                                                  KeyboardStates.Normal));
                _functionKeys.Add(new FunctionKey((byte)0x4D, (byte)0x27, "Right", this,
                                                  KeyboardStates.Normal));
                _functionKeys.Add(new FunctionKey((byte)0x49, (byte)0x21, "PageUp", this,
                                                  KeyboardStates.Normal));
                _functionKeys.Add(new FunctionKey((byte)0x51, (byte)0x22, "PageDown", this,
                                                  KeyboardStates.Normal));

                _functionKeys.Add(_shiftKey);
                _functionKeys.Add(_altGrKey);
                _functionKeys.Add(_capsLockKey);
            }

            using (_keyAssignments.LockOnCollectionChanged())
            {
                // Cleared first so a rerun cannot duplicate entries; gaps in the code sequence are
                // the codes named in the inline comments.
                _keyAssignments.Clear();
                _keyAssignments.Add(new KeyAssignment(0x02, this));
                _keyAssignments.Add(new KeyAssignment(0x03, this));
                _keyAssignments.Add(new KeyAssignment(0x04, this));
                _keyAssignments.Add(new KeyAssignment(0x05, this));
                _keyAssignments.Add(new KeyAssignment(0x06, this));
                _keyAssignments.Add(new KeyAssignment(0x07, this));
                _keyAssignments.Add(new KeyAssignment(0x08, this));
                _keyAssignments.Add(new KeyAssignment(0x09, this));
                _keyAssignments.Add(new KeyAssignment(0x0A, this));
                _keyAssignments.Add(new KeyAssignment(0x0B, this));
                _keyAssignments.Add(new KeyAssignment(0x0C, this));
                _keyAssignments.Add(new KeyAssignment(0x0D, this));
                //Backspace 0x0E

                _keyAssignments.Add(new KeyAssignment(0x10, this));
                _keyAssignments.Add(new KeyAssignment(0x11, this));
                _keyAssignments.Add(new KeyAssignment(0x12, this));
                _keyAssignments.Add(new KeyAssignment(0x13, this));
                _keyAssignments.Add(new KeyAssignment(0x14, this));
                _keyAssignments.Add(new KeyAssignment(0x15, this));
                _keyAssignments.Add(new KeyAssignment(0x16, this));
                _keyAssignments.Add(new KeyAssignment(0x17, this));
                _keyAssignments.Add(new KeyAssignment(0x18, this));
                _keyAssignments.Add(new KeyAssignment(0x19, this));
                _keyAssignments.Add(new KeyAssignment(0x1A, this));
                _keyAssignments.Add(new KeyAssignment(0x1B, this));
                //Enter 0x1C

                //LCtrl 0x1D
                _keyAssignments.Add(new KeyAssignment(0x1E, this));
                _keyAssignments.Add(new KeyAssignment(0x1F, this));
                _keyAssignments.Add(new KeyAssignment(0x20, this));
                _keyAssignments.Add(new KeyAssignment(0x21, this));
                _keyAssignments.Add(new KeyAssignment(0x22, this));
                _keyAssignments.Add(new KeyAssignment(0x23, this));
                _keyAssignments.Add(new KeyAssignment(0x24, this));
                _keyAssignments.Add(new KeyAssignment(0x25, this));
                _keyAssignments.Add(new KeyAssignment(0x26, this));
                _keyAssignments.Add(new KeyAssignment(0x27, this));
                _keyAssignments.Add(new KeyAssignment(0x28, this));
                _keyAssignments.Add(new KeyAssignment(0x29, this));

                //LShift 0x2A

                _keyAssignments.Add(new KeyAssignment(0x2B, this));
                _keyAssignments.Add(new KeyAssignment(0x2C, this));
                _keyAssignments.Add(new KeyAssignment(0x2D, this));
                _keyAssignments.Add(new KeyAssignment(0x2E, this));
                _keyAssignments.Add(new KeyAssignment(0x2F, this));
                _keyAssignments.Add(new KeyAssignment(0x30, this));
                _keyAssignments.Add(new KeyAssignment(0x31, this));
                _keyAssignments.Add(new KeyAssignment(0x32, this));
                _keyAssignments.Add(new KeyAssignment(0x33, this));
                _keyAssignments.Add(new KeyAssignment(0x34, this));
                _keyAssignments.Add(new KeyAssignment(0x35, this));
                //RShift 0x36
                //0x37 多媒体，暂时不用

                //LAlt 0x38
                //Space 0x39
                //CapsLock 0x3A
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// While this is null, Show and Hide do nothing at all.
        /// </summary>
        public ISoftKeyboardWindow SoftKeyboardWindow { get; set; }

        /// <summary>
        /// Created on first access with no locking; that first access can throw when no default
        /// layout is found.
        /// </summary>
        public static SoftKeyboard Instance
        {
            get { return _instance ?? (_instance = new SoftKeyboard()); }
        }

        /// <summary>
        /// ORs the flags of every pressed function key; for example Shift plus CapsLock gives
        /// Shift|SGCAP, and the resulting state change closes the IME. It also records CapsLock so
        /// the next Show restores it.
        /// </summary>
        internal void RetrieveShiftStates()
        {
            var states = KeyboardStates.Normal;

            foreach (var functionKey in _functionKeys)
            {
                if (functionKey.IsPressed)
                {
                    states |= functionKey.KeyboardStates;
                }
            }
            KeyboardStates = states;//partial keyboard could not retrive around ctrl alt shift state.

            _capslockDefault = _capsLockKey.IsPressed;
        }

        public static Command ShowCommand { get; private set; }

        public INamedList<int, CandidateItem> CandidateList
        {
            get
            {
                return _candidateList;
            }
        }


        /// <summary>
        /// An index outside 0 to Count-1 is ignored; with five slots, index 5 or -1 changes
        /// nothing.
        /// </summary>
        internal void UpdateCandidateItem(int index, string candidate)
        {
            if (index >= 0 && index < _candidateList.Count)
            {
                _candidateList[index].Candidate = candidate;
            }
        }

        /// <summary>
        /// Empties every slot and the composition string; CompositionStringChanged fires only if
        /// that string actually changed.
        /// </summary>
        internal void ResetCandidateList()
        {
            foreach (var candidateItem in _candidateList)
            {
                candidateItem.Candidate = string.Empty;
            }

            CompositionString = string.Empty;
        }

        /// <summary>
        /// Raises CompositionStringChanged only on a real change; null and empty count as
        /// different, so the first reset from the initial null fires it.
        /// </summary>
        public string CompositionString
        {
            get { return _compositionString; }
            private set
            {
                if (!string.Equals(_compositionString, value))
                {
                    _compositionString = value;

                    OnCompositionStringChanged();
                }
            }
        }

        private void OnCompositionStringChanged()
        {
            if (CompositionStringChanged != null)
                CompositionStringChanged(this, EventArgs.Empty);
        }

        #region Command Operations
        /// <summary>
        /// For a newly focused element, the window is hooked before settings are applied, because
        /// the layout change they cause syncs the IME through that hook. If there is no suitable
        /// element or hooking fails, Hide(true) closes the keyboard and moves focus away.
        /// Refocusing the element already served does nothing.
        /// </summary>
        public void Show()
        {
            if (SoftKeyboardWindow != null)
            {
                // The second cast chain is (FocusedElement as PasswordBox) as FrameworkElement, so
                // any focused element other than a TextBox or PasswordBox gives null.
                var element = Keyboard.FocusedElement as TextBox ?? Keyboard.FocusedElement as PasswordBox as FrameworkElement;
                if (!object.Equals(element, _focusedElement))
                {
                    if (element != null)
                    {
                        var window = Window.GetWindow(element);

                        var startSuccess = _keyboardHook.StartHook(window);
                        if (startSuccess)
                        {
                            _focusedElement = element;

                            InitializeSettingsByFocusedElement(_focusedElement);

                            _keyboardHook.SynchIMEOpenStatus();

                            SoftKeyboardWindow.Show(_focusedElement);

                            return;
                        }
                    }

                    Hide(true);
                }
            }
        }


        private static void OnShowCommandExecuted(object paramters)
        {
            Instance.Show();
        }

        /// <summary>
        /// Latches CapsLock when the stored default asks for it. It then takes the Enter caption
        /// and the input language from the element's attached properties and selects the matching
        /// layout.
        /// </summary>
        private void InitializeSettingsByFocusedElement(FrameworkElement focusedElement)
        {
            if (focusedElement != null)
            {
                if (_capslockDefault && !_capsLockKey.IsPressed)
                {
                    _capsLockKey.Execute();
                }

                string enterKeyDescription = GetEnterKeyDescription(_focusedElement);
                _enterKey.Description = enterKeyDescription;

                string language = GetInputLanguage(focusedElement);

                CurrentKeyboardLayout = ParseKeyboardLayout(language);

                // Set explicitly because the layout setter ignores an unchanged value, yet the
                // system input language may have drifted since the last show.
                InputLanguage.CurrentInputLanguage = _currentKeyboardLayout.InputLanguage;
            }
        }

        /// <summary>
        /// Looks the lowercased name up among installed layouts; an empty or unknown name falls
        /// back to the default layout.
        /// </summary>
        private KeyboardLayout ParseKeyboardLayout(string language)
        {
            KeyboardLayout result = null;
            if (!string.IsNullOrEmpty(language))
            {
                result = _installedKeyboards.TryGetItem(language.ToLower());
            }

            return result ?? _defaultKeyboardLayout;
        }

        /// <summary>
        /// Candidates are always cleared first. Without isResetFocus, focus already on another text
        /// element means the keyboard stays up. Otherwise it hides the window and taps latched
        /// Shift and AltGr to release them, and likewise CapsLock, whose state is remembered. It
        /// then unhooks, optionally moves focus, and switches to the English layout when one
        /// exists.
        /// </summary>
        public void Hide(bool isResetFocus = false)
        {
            if (SoftKeyboardWindow != null)
            {
                ResetCandidateList();

                var element = Keyboard.FocusedElement as TextBox ?? Keyboard.FocusedElement as PasswordBox as FrameworkElement;
                if (element != null && !object.Equals(element, _focusedElement) && !isResetFocus)
                {
                    return;//就是说明当前软键盘还开着
                }

                _focusedElement = null;

                SoftKeyboardWindow.Hide();

                if (_shiftKey.IsPressed)
                {
                    _shiftKey.Execute();
                }

                if (_altGrKey.IsPressed)
                {
                    _altGrKey.Execute();
                }

                if (_capsLockKey.IsPressed)
                {
                    _capsLockKey.Execute();

                    // Remembered so the next Show latches CapsLock again through
                    // InitializeSettingsByFocusedElement.
                    _capslockDefault = true;
                }

                _keyboardHook.StopHook();

                // Focus goes to the UI service's default element; if the input element still holds
                // focus after that, keyboard focus is cleared so it does not keep it.
                if (isResetFocus)
                {
                    var uiService = ServiceManager.Instance.GetService<IUiService>();
                    if (uiService != null && uiService.DefaultFocusElementOnTouch != null)
                    {
                        uiService.DefaultFocusElementOnTouch.Focus();
                    }

                    if (Keyboard.FocusedElement != null && element != null && Keyboard.FocusedElement.Equals(element))
                    {
                        Keyboard.ClearFocus();
                    }
                }

                // Only present when English differs from the default layout.
                if (_englishKeyboardLayout != null)
                {
                    CurrentKeyboardLayout = _englishKeyboardLayout;
                }
            }
        }



        /// <summary>
        /// A null parameter means no focus reset; anything Convert.ToBoolean accepts is used as is.
        /// An unconvertible value such as "abc" throws, is logged and counts as true.
        /// </summary>
        private static void OnHideCommandExecuted(object parameters)
        {
            bool resetFocus = false;

            if (parameters != null)
            {
                try
                {
                    resetFocus = Convert.ToBoolean(parameters);
                }
                catch (Exception ex)
                {
                    resetFocus = true;
                    Logger.WriteLineError("Failed parse hide keyboard command parameter to boolean!ex:{0}", ex);
                }
            }

            Instance.Hide(resetFocus);
        }

        /// <summary>
        /// While any candidate slot has text, Enter is left to the IME, so focus does not move and
        /// no event fires. Otherwise the element's MoveFocus value decides the next focus: none,
        /// the UI service's default element, or the next element in tab order.
        /// </summary>
        private void OnEnterKeyExecuted()
        {
            if (_candidateList.Any(x => !string.IsNullOrEmpty(x.Candidate)))
            {
                return;
            }

            if (_focusedElement != null)
            {
                // Captured before focus moves, so EnterKeyExecuted reports the element Enter was
                // pressed in even if _focusedElement changes meanwhile.
                var focusedElement = _focusedElement;

                switch (GetMoveFocus(_focusedElement))
                {
                    case MoveFocusEnum.None:
                        break;
                    case MoveFocusEnum.ResetToDefault:
                        var uiService = ServiceManager.Instance.GetService<IUiService>();
                        if (uiService != null && uiService.DefaultFocusElementOnTouch != null)
                        {
                            uiService.DefaultFocusElementOnTouch.Focus();
                        }
                        break;
                    case MoveFocusEnum.Next:
                        _focusedElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        break;

                }

                if (EnterKeyExecuted != null)
                    EnterKeyExecuted(focusedElement, EventArgs.Empty);
            }
        }

        public static Command HideCommand { get; private set; }
        #endregion

        #region KeyboardLayout Operations

        /// <summary>
        /// The flag starts false and is passed by reference to every MapVirtualCode call; its final
        /// value enables or disables AltGr. If AltGr was latched while enabled and the new layout
        /// disables it, it is executed once more after listeners are notified.
        /// </summary>
        private void OnCurrentKeyboardLayoutChanged()
        {
            ResetCandidateList();
            InputLanguage.CurrentInputLanguage = _currentKeyboardLayout.InputLanguage;

            bool result = false;
            foreach (var keyAssignment in _keyAssignments)
            {
                keyAssignment.MapVirtualCode(_currentKeyboardLayout.HKL, ref result);
            }

            bool isAltGrExecuted = _altGrKey.IsEnabled && _altGrKey.IsPressed && !result;
            _altGrKey.IsEnabled = result;

            _keyboardHook.SynchIMEOpenStatus();

            if (KeyboardLayoutChanged != null)
                KeyboardLayoutChanged(this, EventArgs.Empty);

            if (isAltGrExecuted)
            {
                _altGrKey.Execute();
            }
        }

        #endregion

        /// <summary>
        /// All callers share one instance: the first call replays modifiers and later calls only
        /// raise Counter. Each caller must dispose once; keys are released only when the last of
        /// them does.
        /// </summary>
        internal IDisposable CreateKeyPressTransaction()
        {
            if (_keyPressTransaction == null)
            {
                _keyPressTransaction = new KeyPressTransaction(this);
            }
            else
            {
                _keyPressTransaction.Counter++;
            }

            return _keyPressTransaction;
        }
        /// <summary>
        /// The IME is resynced before listeners run, so handlers see the IME already matching the
        /// new Shift or SGCAP state.
        /// </summary>
        private void OnKeyboardStatesChanged()
        {
            _keyboardHook.SynchIMEOpenStatus();
            if (KeyboardStatesChanged != null)
                KeyboardStatesChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// Executes the Enter key only while composition text is pending; with an empty composition
        /// nothing happens.
        /// </summary>
        public void CompleteCompositionString()
        {
            if (!string.IsNullOrEmpty(CompositionString))
            {
                _enterKey.Execute();
            }
        }
        #endregion
        #region DepedencyProperties

        /// <summary>
        /// Empty by default, which ParseKeyboardLayout maps to the default layout.
        /// </summary>
        public static readonly DependencyProperty InputLanguageProperty =
            DependencyProperty.RegisterAttached("InputLanguage",
            typeof(string),
            typeof(SoftKeyboard),
            new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Inherited down the element tree and defaulting to ResetToDefault, so Enter sends focus
        /// to the default element unless the element or an ancestor sets another value.
        /// </summary>
        public static readonly DependencyProperty MoveFocusProperty =
            DependencyProperty.RegisterAttached("MoveFocus",
            typeof(MoveFocusEnum),
            typeof(SoftKeyboard),
            new FrameworkPropertyMetadata(MoveFocusEnum.ResetToDefault, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty AutoCapsLockProperty =
            DependencyProperty.RegisterAttached("AutoCapsLock",
            typeof(bool),
            typeof(SoftKeyboard),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsSynchShowProperty =
            DependencyProperty.RegisterAttached("IsSynchShow",
            typeof(bool),
            typeof(SoftKeyboard),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Inherited down the tree with "Enter" as default; InitializeSettingsByFocusedElement
        /// copies it into the Enter key's Description.
        /// </summary>
        public static readonly DependencyProperty EnterKeyDescriptionProperty =
            DependencyProperty.RegisterAttached("EnterKeyDescription",
            typeof(string),
            typeof(SoftKeyboard),
            new FrameworkPropertyMetadata("Enter", FrameworkPropertyMetadataOptions.Inherits));

        public static string GetEnterKeyDescription(DependencyObject obj)
        {
            return (string)obj.GetValue(EnterKeyDescriptionProperty);
        }

        public static void SetEnterKeyDescription(DependencyObject obj, string value)
        {
            obj.SetValue(EnterKeyDescriptionProperty, value);
        }

        public static bool GetAutoCapsLock(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoCapsLockProperty);
        }

        public static void SetAutoCapsLock(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoCapsLockProperty, value);
        }

        /// <summary>
        /// Unlike the other accessors, the MoveFocus and IsSynchShow accessors take a UIElement
        /// rather than any DependencyObject.
        /// </summary>
        public static void SetMoveFocus(UIElement element, MoveFocusEnum value)
        {
            element.SetValue(MoveFocusProperty, value);
        }

        public static MoveFocusEnum GetMoveFocus(UIElement element)
        {
            return (MoveFocusEnum)element.GetValue(MoveFocusProperty);
        }

        public static string GetInputLanguage(DependencyObject obj)
        {
            return (string)obj.GetValue(InputLanguageProperty);
        }

        public static void SetInputLanguage(DependencyObject obj, string value)
        {
            obj.SetValue(InputLanguageProperty, value);
        }

        public static bool GetIsSynchShow(UIElement element)
        {
            return (bool) element.GetValue(IsSynchShowProperty);
        }

        public static void SetIsSynchShow(UIElement element, bool value)
        {
            element.SetValue(IsSynchShowProperty, value);
        }
        #endregion
    }
}
