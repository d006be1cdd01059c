/*
 * Builds a modal diagnostic screen that shows one indicator per hardware keyboard key and reports
 * keys that are held down. At construction GenerateKeys reads the hardkeyboard service's working
 * keys and keeps those that have a display name in _map. It creates a KeyIndicatorVM for each, and
 * Keys is that list, looked up by name. While the screen is active, every key command the service
 * raises first reaches OnKeyBoardDiagnosing. That handler refreshes all indicators from the
 * service's current key states and sets Handled for keys that have an indicator here. The
 * auto-diagnostic command logs held keys and shows a message box, and the upgrade command hands
 * off to the keyboard upgrade service.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Services.InputServices;
using Alsaren.Services.InputServices.KeyboardViewModels;
using Alsaren.Services.MessageService;
using Alsaren.Services.SystemServices.Upgrade;
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Controls;
using Application = System.Windows.Application;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class KeyBoardDiagnosticViewModel : ModalUiViewModel
    {
        private ButtonCommand _autoDiagnosticCommand;
        private ButtonCommand _firmwareUpgradeCommand;

        /// <summary>
        /// Filled once by the constructor and indexed by indicator name; TryGetItem returns null
        /// for unknown names, so every caller checks for null.
        /// </summary>
        public INamedList<KeyIndicatorVM> Keys { get; private set; }

        /// <summary>
        /// Translates service key ids into indicator names and doubles as a filter: ids missing
        /// here get no indicator, are ignored in key states and are never marked handled.
        /// GenerateKeys, UpdateKeystates and OnKeyBoardDiagnosing all read names from this same
        /// map, so indicators and lookups stay consistent.
        /// </summary>
        private static readonly Dictionary<ManagedParamIds, string> _map = new Dictionary<ManagedParamIds, string>
        {
            {ManagedParamIds.KeyboardZoom, "Zoom"},
            {ManagedParamIds.KeyboardRotation, "Rotation"},
            {ManagedParamIds.KeyboardDepth, "Depth"},

            {ManagedParamIds.KeyboardM, "M"},
            {ManagedParamIds.KeyboardCW, "CW"},
            {ManagedParamIds.KeyboardPW, "PW"},
            {ManagedParamIds.KeyboardPDI, "PDI"},
            {ManagedParamIds.KeyboardCF, "CF"},
            {ManagedParamIds.KeyboardB, "B"},
            {ManagedParamIds.KeyboardHarmonic, "HAR"},
             {ManagedParamIds.KeyboardROISize, "ROI"},
            {ManagedParamIds.KeyboardMDline, "M/D line"},
            {ManagedParamIds.KeyboardTDI, "TD"},
              {ManagedParamIds.KeyboardTVI, "TVI"},
            {ManagedParamIds.Cursor, "Cursor"},
            {ManagedParamIds.Auto, "Auto"},
            {ManagedParamIds.Measure, "Measure"},
            {ManagedParamIds.Clear, "Clear"},
            {ManagedParamIds.Enter, "Enter"},
            {ManagedParamIds.Print, "Print"},
            {ManagedParamIds.StoretoHDD, "Store to HDD"},
            {ManagedParamIds.StoretoUSB, "Store to USB"},
            {ManagedParamIds.Freeze, "Freeze"},
            {ManagedParamIds.KeyboardD4, "4D"},
            {ManagedParamIds.KeyboardLeft, "Left"},
            {ManagedParamIds.KeyboardRight, "Right"},
            { ManagedParamIds.KeyboardGain, "Gain"},
            {ManagedParamIds.FootSwitch, "FootSwitch"},
            {ManagedParamIds.FootSwitch1,"FootSwitch1"},
            {ManagedParamIds.FootSwitch2,"FootSwitch2"},

            {ManagedParamIds.Updown1, "Updown1"},
            {ManagedParamIds.Updown2, "Updown2"},
            {ManagedParamIds.Updown3, "Updown3"},
            {ManagedParamIds.Updown4, "Updown4"},
            {ManagedParamIds.Updown5, "Updown5"},
            {ManagedParamIds.Updown6, "Updown6"}
        };

        public ButtonCommand AutoDiagnosticCommand
        {
            get { return _autoDiagnosticCommand; }
            set
            {
                _autoDiagnosticCommand = value;
                RaisePropertyChanged(() => AutoDiagnosticCommand);
            }
        }

        public ButtonCommand FirmwareUpgradeCommand
        {
            get { return _firmwareUpgradeCommand; }
            set
            {
                _firmwareUpgradeCommand = value;
                RaisePropertyChanged(() => FirmwareUpgradeCommand);
            }
        }

        /// <summary>
        /// Keys is built only here, so the hardkeyboard service must already be registered;
        /// otherwise the list stays empty for the life of this view model.
        /// </summary>
        public KeyBoardDiagnosticViewModel()
        {
            Cancel.Description = "Back";
            Submit.Description = "Confirm";
            Keys = GenerateKeys();
            // No can-execute delegate is given, unlike the upgrade command below.
            AutoDiagnosticCommand = new ButtonCommand("AutoDiagnostic", OnAutoDiagnosticCommand)
            {
                Description = "AutoDiagnostic",
                Icon=IconEnum.Diagnostic
            };
            // Whether this command is enabled is decided by OnCanFirmwareUpgradeExcute, which asks
            // the upgrade service.
            FirmwareUpgradeCommand = new ButtonCommand("KeyboardUpdateFirmware", OnFirmwareUpgradeExcute, OnCanFirmwareUpgradeExcute)
            {
                Description = "Upgrade",
                Icon=IconEnum.FirmwareUpgrade
            };
        }

        /// <summary>
        /// The upgrade runs inside the message box service's DoModalAction; if no message box
        /// service is registered, nothing happens.
        /// </summary>
        void OnFirmwareUpgradeExcute(object sender)
        {
            var messagebox = ServiceManager.Instance.GetService<IMessageBoxService>();
            if (messagebox != null)
            {
                messagebox.DoModalAction(()=>KeyboardUpgradeService.Instance.Upgrade());
            }
        }

        bool OnCanFirmwareUpgradeExcute(object sender)
        {
            return KeyboardUpgradeService.Instance.CanUpgrade();
        }

        /// <summary>
        /// Two detection paths, chosen by the HardKeyboardDevice "Revision" resource value. For
        /// "3", it scans the WPF keyboard state for every Key value. Any other value uses the
        /// hardkeyboard service through UpdateKeystates. Either path logs the held keys and shows
        /// the same translated message once.
        /// </summary>
        void OnAutoDiagnosticCommand(object sender)
        {
            string Revision = "N/A";
            Revision = ResourceManager.GetValue("HardKeyboardDevice", "Revision", Revision);
            // Only an exact, case-sensitive "3" selects the WPF scan; any other string, including
            // the "N/A" default passed in, takes the service path.
            if (string.Equals(Revision, "3"))
            {
                // Remembers whether any key was down, so the message box appears once after the
                // loop instead of once per key.
                var falg = false;
                foreach (var item in Enum.GetValues(typeof(Key)))
                {
                    var k = (Key)item;
                    // Key.None is skipped because it does not name a physical key.
                    if (k != Key.None && Keyboard.IsKeyDown(k))
                    {
                        if(!falg)
                            falg = true;
                        Logger.WriteLineError("KeyBoardDiagnostic The Key Is Down {0}", k);
                    }
                }
                if (falg)
                {
                    ServiceManager.Instance.GetService<IMessageBoxService>().ShowMessageBox("KeyBoardDiagnostic", TranslateHelper.GetTranslation("KeyBoardDiagnosticDetails"));
                }
            }
            else
            {
                // The returned list only decides whether to report; logging then walks Keys and
                // reads the IsPress flags that UpdateKeystates has just set.
                var downs = UpdateKeystates();
                if (downs.Count > 0)
                {
                    Logger.WriteLineError("KeyBoardDiagnostic The following Keys Is Down :");
                    foreach (var key in Keys)
                    {
                        if (key.IsPress)
                        {
                            // Up/down keys are created as rotation keys in GenerateKeys, so
                            // UpdateKeystates has filled in their direction flags.
                            if (key.IsUpdownKey)
                            {
                                Logger.WriteLineError("\t\t {0} Increased:{1} Decreased:{2}", key.Description, key.Increased, key.Decreased);
                            }
                            else
                            {
                                Logger.WriteLineError("\t\t {0} ", key.Description);

                            }
                        }
                    }
                    ServiceManager.Instance.GetService<IMessageBoxService>().ShowMessageBox("KeyBoardDiagnostic", TranslateHelper.GetTranslation("KeyBoardDiagnosticDetails"));
                    // After ShowMessageBox returns, the indicators are refreshed again so the
                    // screen reflects the keys held at that moment.
                    UpdateKeystates();
                }
            }

        }
        /// <summary>
        /// Clears every indicator, then marks those the service reports as down and returns them.
        /// Each state is a pair of key id and delta. For a rotation indicator, the sign of the
        /// delta sets the direction: delta -2 gives Increased false and Decreased true, while delta
        /// 0 leaves both false but IsPress true. If the service is missing, all indicators end up
        /// cleared and the list is empty. An id reported twice adds its indicator twice.
        /// </summary>
        private List<KeyIndicatorVM> UpdateKeystates()
        {
            // Resetting first is what clears keys that have been released since the last refresh.
            foreach (var key in Keys)
            {
                key.Reset();
            }

            var result = new List<KeyIndicatorVM>();
            var keyboardService = ServiceManager.Instance.GetService<IHardkeyboardService>();
            if (keyboardService != null)
            {
                var downKeys = keyboardService.GetKeyStates();
                foreach (var downKey in downKeys)
                {
                    var cId = downKey.Item1;
                    var delta = downKey.Item2;
                    string keyName;
                    if (_map.TryGetValue(cId, out keyName))
                    {
                        var v = Keys.TryGetItem(keyName);
                        if (v != null)
                        {
                            v.IsPress = true;
                            if (v.IsRotationKey)
                            {
                                v.Increased = delta > 0;
                                v.Decreased = delta < 0;
                            }
                            result.Add(v);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Attaches the pre-command handler only while the screen is active; OnDeActive removes it,
        /// and the two must stay paired or the handler keeps intercepting keys after the screen
        /// closes.
        /// </summary>
        public override void OnActive()
        {
            base.OnActive();
            var keyboardService = ServiceManager.Instance.GetService<IHardkeyboardService>();
            if (keyboardService != null) keyboardService.PreKeyCommandExecuted += OnKeyBoardDiagnosing;
        }

        public override void OnDeActive()
        {
            base.OnDeActive();
            var keyboardService = ServiceManager.Instance.GetService<IHardkeyboardService>();
            if (keyboardService != null) keyboardService.PreKeyCommandExecuted -= OnKeyBoardDiagnosing;
        }

        /// <summary>
        /// Runs before each key command. It refreshes all indicators, then sets Handled only if the
        /// key has an indicator on this screen; keys without one are left unhandled.
        /// </summary>
        private void OnKeyBoardDiagnosing(object sender, KeyCommandEventArgs e)
        {
            if (e != null)
            {
                UpdateKeystates();
                string keyName;
                if (_map.TryGetValue(e.ManagedParamIds, out keyName))
                {
                    var key = Keys.TryGetItem(keyName);
                    if (key != null)
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Builds indicators in the order of WorkingOperationKeys. An id with a key command becomes
        /// a rotation indicator if it is in WorkingRotateKeys, or a plain indicator otherwise. An
        /// id without a command is looked up in UpDownKeys and becomes a rotation and up/down
        /// indicator. An id found in neither gets no indicator.
        /// </summary>
        private INamedList<KeyIndicatorVM> GenerateKeys()
        {
            var params1 = new NamedList<KeyIndicatorVM>();
            var keyboardService = ServiceManager.Instance.GetService<IHardkeyboardService>();
            if (keyboardService != null && keyboardService.Keys != null)
            {
                var keyboard = keyboardService.Keys;
                foreach (var cid in keyboard.WorkingOperationKeys)
                {

                    string keyName;
                    if (_map.TryGetValue(cid, out keyName))
                    {
                        var command = keyboard.GetKeyCommand(cid);
                        // Only FootSwitch is hidden this way; it is dropped when the
                        // "Product-Ergonomics"/"FootSwitch" setting is "0", which is also the
                        // default, while FootSwitch1 and FootSwitch2 are not affected.
                        if (cid == ManagedParamIds.FootSwitch && ResourceManager.AppSettings("Product-Ergonomics", "FootSwitch", "0") == "0")
                            continue;
                        if (command != null)
                        {
                            if (keyboard.WorkingRotateKeys.Contains(cid))
                            {
                                params1.Add(new KeyIndicatorVM(keyName, command.Description, true));
                            }
                            else
                            {
                                params1.Add(new KeyIndicatorVM(keyName, command.Description));
                            }
                        }
                        else
                        {
                            // The same variable is reused for the up/down lookup, so its
                            // Description supplies the indicator's text.
                            command = keyboard.UpDownKeys.TryGetItem(cid);
                            if (command != null)
                            {
                                params1.Add(new KeyIndicatorVM(keyName, command.Description, true, true));
                            }
                        }
                    }
                }
            }
            return params1;
        }
    }

}
