/*
 * Builds a settings page that lists the print, store and foot-switch keys as
 * PrintConfigurationViewModel entries in one group, plus an optional network-printer maintenance
 * group. Each entry's PressKey name links it to a StringParameter in the system setting manager
 * and to the print service's KeyConfigChanged notifications. Save writes each entry's key action
 * back as a serialized string, and CheckValueIfChanged parses the stored strings and compares them
 * with the entries. UpdatePage, or a config-change event for one key, reloads entries from their
 * source. The page handles key-change events only while it is active.
 */
using System;
using System.Linq;
using Alsaren.Devices;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.PrintModule;
using Alsaren.Modules.PrintModule.KeyAction;
using Alsaren.Modules.SystemSettingModule.ViewModels.Print;
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Pages
{
    public class ExtendedKeySettingsViewModel : ListPageViewModel
    {
        /// <summary>
        /// Holds every key-configuration entry. Save, CheckValueIfChanged, UpdatePage and the event
        /// handler all walk its Parameters and act only on the PrintConfigurationViewModel items.
        /// </summary>
        private GroupViewModel _printAndSaveKeysConfigurationViewModel;

        private const string PrintTitle = "Print";
        private const string StoretoUSBTitle = "StoretoUSB";
        private const string StoretoHDDTitle = "StoretoHDD";
        private const string SwitchFreezeTitle = "FootSwitch";
        private const string SwitchFreeze1Title = "FootSwitch1";
        private const string SwitchFreeze2Title = "FootSwitch2";

        /// <summary>
        /// These names become each entry's PressKey. They must match the system setting parameter
        /// keys and the KeyName sent with KeyConfigChanged, or that entry is silently skipped.
        /// </summary>
        private const string StoretoHDDPressKeyName = "StoretoHDD";
        private const string StoretoUSBPressKeyName = "StoretoUSB";
        private const string PrintKeyName = "Print";
        private const string FootSwitchKeyName = "FootSwitch";
        private const string FootSwitch1KeyName = "FootSwitch1";
        private const string FootSwitch2KeyName = "FootSwitch2";

        public static string GroupKeyPrintAndSaveKeysConfiguration = "PrintAndSaveKeysConfiguration";
        public static string GroupKeyNetworkPrinterMantenance = "NetworkPrinter";

        private readonly ISystemSettingManager _sysSettingManager;

        public ExtendedKeySettingsViewModel(string description, SystemSettingWindowViewModel parent)
            : base(description, parent)
        {
            // This is fetched before CreateParameters runs. Save and CheckValueIfChanged do
            // nothing if the service is not registered.
            _sysSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            CreateParameters();
        }

        public override bool Save()
        {
            if (_printAndSaveKeysConfigurationViewModel != null)
            {
                if (_sysSettingManager != null)
                {
                    foreach (var n in _printAndSaveKeysConfigurationViewModel.Parameters)
                    {
                        // Only key-configuration entries are written. Any other item in the group
                        // is ignored.
                        var vm = n as PrintConfigurationViewModel;
                        if (vm != null)
                        {
                            var sysParameter =
                                _sysSettingManager.Parameters.TryGetItem(vm.PressKey) as StringParameter;
                            if (sysParameter != null)
                            {
                                var sysStr = KeyActionSerilizeHelper.PressedKeyActionToSysSettingString(
                                    vm.PressKeyAction);
                                sysParameter.Value = sysStr;
                            }
                        }
                    }
                }
            }
            return true;
        }

        public override bool CheckValueIfChanged()
        {
            var changed = false;
            if (_sysSettingManager != null)
            {
                foreach (var n in _printAndSaveKeysConfigurationViewModel.Parameters)
                {
                    var vm = n as PrintConfigurationViewModel;
                    if (vm != null)
                    {
                        var sysParameter = _sysSettingManager.Parameters.TryGetItem(vm.PressKey) as StringParameter;
                        if (sysParameter == null)
                        {
                            continue;
                        }
                        // The stored string is parsed back into a key action, so the check
                        // compares actions, not raw strings. The first entry that differs ends the
                        // loop.
                        var keyAction = KeyActionSerilizeHelper.GenerateKeyActionFromSysSettingString(
                            sysParameter.Value);
                        if (!keyAction.Equals(vm.PressKeyAction))
                        {
                            changed = true;
                            break;
                        }
                    }
                }
            }
            return changed;
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            var printService = Alsaren.Infrastructure.ServiceManager.Instance.GetService<IPrintService>();
            // The handler is attached while the page is active and removed when it becomes
            // inactive. Without the removal, a hidden page would keep reloading entries, and the
            // service would keep a reference to it.
            if (IsActive)
            {
                printService.KeyConfigChanged += OnConfigurationValueChanged;
            }
            else
            {
                printService.KeyConfigChanged -= OnConfigurationValueChanged;
            }
        }

        private void OnConfigurationValueChanged(object sender, KeyConfigChangedArgs args)
        {
            if (args != null)
            {
                // Only the first entry whose PressKey equals the event's KeyName is refreshed. A
                // KeyName that matches no entry does nothing.
                var targetViewModel = _printAndSaveKeysConfigurationViewModel.Parameters.OfType<PrintConfigurationViewModel>()
                    .FirstOrDefault(p => p.PressKey == args.KeyName);
                if (targetViewModel != null)
                {
                    targetViewModel.UpdateConfiguration();
                }
            }
        }

        public override void UpdatePage()
        {
            if (_printAndSaveKeysConfigurationViewModel != null)
            {
                foreach (var n in _printAndSaveKeysConfigurationViewModel.Parameters)
                {
                    var vm = n as PrintConfigurationViewModel;
                    if (vm != null)
                    {
                        vm.UpdateConfiguration();
                    }
                }
            }
        }

        /// <summary>
        /// Sealed, so the constructor's call always runs this body and never a subclass override.
        /// </summary>
        protected override sealed void CreateParameters()
        {
            _printAndSaveKeysConfigurationViewModel = new GroupViewModel(GroupKeyPrintAndSaveKeysConfiguration);
            #region Print and StoreKeys Configuration
            var printAndStoreKeysConfigurationPages = _printAndSaveKeysConfigurationViewModel.Parameters;
            // Entries are added in this order: Print, StoretoUSB, StoretoHDD, the optional
            // FootSwitch, FootSwitch1, FootSwitch2.
            printAndStoreKeysConfigurationPages.Add(
                new PrintConfigurationViewModel(PrintTitle, PrintKeyName));
            printAndStoreKeysConfigurationPages.Add(
                new PrintConfigurationViewModel(StoretoUSBTitle, StoretoUSBPressKeyName));
            printAndStoreKeysConfigurationPages.Add(
                new PrintConfigurationViewModel(StoretoHDDTitle, StoretoHDDPressKeyName));
            // The plain FootSwitch entry appears only when the setting reads exactly "1". A
            // missing setting falls back to "0", which leaves the entry out.
            if (ResourceManager.AppSettings("Product-Ergonomics", "FootSwitch", "0") == "1")
            {
                printAndStoreKeysConfigurationPages.Add(
                    new PrintConfigurationViewModel(SwitchFreezeTitle, FootSwitchKeyName));
            }
            printAndStoreKeysConfigurationPages.Add(
                new PrintConfigurationViewModel(SwitchFreeze1Title, FootSwitch1KeyName));
            printAndStoreKeysConfigurationPages.Add(
                new PrintConfigurationViewModel(SwitchFreeze2Title, FootSwitch2KeyName));
            GroupViewModels.Add(_printAndSaveKeysConfigurationViewModel);
            #endregion

            #region NetworkPrinter maintenance
            // The maintenance group is added only when this optional feature reads "1". It then
            // follows the key group.
            if ("1" == ResourceManager.AppSettings("Product-OptionalFeatures",
                            "Network Printer", "0"))
            {
                //networkPrinter navi
                var networkPrinterNaviGroup = new GroupViewModel(GroupKeyNetworkPrinterMantenance);
                //navigator
                var networkPrinterNavi = new NetworkPrinterMaintenanceNavigatorViewModel(ParameterKeyNetworkPrinterMatenanceNagivator);
                networkPrinterNaviGroup.Parameters.Add(networkPrinterNavi);

                GroupViewModels.Add(networkPrinterNaviGroup);
            }
            #endregion
        }

        public const string ParameterKeyNetworkPrinterMatenanceNagivator = "NetworkPrinterMantenanceNagivator";

    }
}
