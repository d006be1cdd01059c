/*
 * Maps each system setting item view model to a named DataTemplate. XAML gets one shared selector
 * from ProvideValue. SelectTemplate tests the item against a fixed sequence of view model types,
 * with name and flag checks inside some branches, and returns the first matching resource found
 * from the container. Most keys come from the public string constants and a few are written
 * inline. At construction the selector caches the names of setting parameters in the
 * GATableForSpecificItem section, so choice items with those names get the OB table template.
 * Items that match no branch, and containers that are not FrameworkElements, yield null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Modules.SystemSettingModule.ViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.DateTime;
using Alsaren.Modules.SystemSettingModule.ViewModels.DICOM;
using Alsaren.Modules.SystemSettingModule.ViewModels.Network;
using Alsaren.Modules.SystemSettingModule.ViewModels.Print;
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;
using Alsaren.Modules.SystemSettingModule.ViewModels.UserManage;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.Specials;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.RemoteDiagnosis;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Services.SystemServices;

namespace Alsaren.Presentation.Shell.SystemSettingModule.Extensions {

    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class SystemSettingItemDataTemplateSelectorExtension : MarkupExtension {

        #region Fields

        /// <summary>
        /// Resource keys looked up through FindResource; each value must equal an x:Key reachable
        /// from the container, because a missing key throws, so renaming a value here needs the
        /// XAML key renamed as well.
        /// </summary>
        public const string SettingStringItemTemplate = "StringItemTemplate";
        public const string SettingBoolItemTemplate = "BoolItemTemplate";
        public const string SettingButtonlItemTemplate = "ButtonItemTemplate";
        public const string SettingComboboxTemplate = "ComboboxTemplate";
        public const string SettingWirelessComboboxTemplate = "WirelessComboboxTemplate";
        public const string SettingTimeZoneComboboxTemplate = "TimeZoneComboboxTemplate";
        public const string SettingImageComboboxTemplate = "ImageComboboxTemplate";

        public const string SettingLcdTestTemplate = "LcdTestTemplate";

        public const string SettingServiceToolDiagnosticTemplate = "ServiceToolDiagnosticTemplate";
        public const string SettingServiceToolLoggerTemplate = "ServiceToolLoggerTemplate";
        public const string SettingServiceToolDatabaseMaintenanceTemplatge = "ServiceToolDatabaseMaintenanceTemplatge";


        public const string UpgradeGroupViewModelTemplate = "UpgradeGroupViewModelTemplate";
        public const string UpgradeFpgaGroupViewModelTemplate = "UpgradeFpgaGroupViewModelTemplate";
        public const string SettingCineLoopTimeSpaneTemplate = "CineLoopTimeSpaneTemplate";
        public const string SettingShortCineLoopTimeSpaneTemplate = "ShortCineLoopTimeSpaneTemplate";

        /// <summary>
        /// FakeGroupTemplate is the fallback for FakeGroupViewModel items that are none of the
        /// three feature group types.
        /// </summary>
        public const string SettingFakeGroupTemplate = "FakeGroupTemplate";
        /// <summary>
        /// GroupTemplate is the fallback for GroupViewModel items other than the backlight and
        /// auto-adjust groups.
        /// </summary>
        public const string SettingGroupTemplate = "GroupTemplate";

        //User Manage
        public const string UserManageTemplate = "UsersTemplate";

        public const string SettingServerPathTemplate = "ServerPathGroupTemplate";

        /// <summary>
        /// Chosen for SingleStringViewModel items named Date and Time; the names are compared
        /// case-insensitively.
        /// </summary>
        public const string SettingSystemDateTemplate = "SystemDateTemplate";
        public const string SettingSystemTimeTemplate = "SystemTimeTemplate";
        /// <summary>
        /// One template is shared by both the FTPPassword and RdPassword string items.
        /// </summary>
        public const string SettingSystemPasswordTemplate = "SystemSettingPasswordTemplate";
        public const string SettingIpAdderssTemplate = "IpAdderssTemplate";

        public const string ResetGroupTemplate = "ResetGroupViewModelTemplate";
        public const string PortTemplate = "PortTemplate";
        public const string SettingFeaturesTemplate = "FeaturesTemplate";

        //DICOM
        public const string DicomFeaturesTemplate = "DicomFeaturesTemplate";

        public const string DisplayBacklightConfigGroupTemplate = "DisplayBacklightConfigGroupTemplate";
        public const string AutoAdjustConfigGroupTemplate = "AutoAdjustConfigGroupTemplate";

        public const string LanguageComboBoxTemplate = "LanguageComboBoxTemplate";

        public const string NetworkInterfacesTemplate = "NetworkInterfacesTemplate";
        public const string NetworkInterfaceGroupTemplate = "NetworkInterfaceGroupTemplate";

        public const string NetworkFeaturesTemplate = "NetworkFeaturesTemplate";
        /// <summary>
        /// The value contains a hyphen that the constant name lacks; the XAML key has to match the
        /// value.
        /// </summary>
        public const string SVideoOutputGroupViewModelTemplate = "S-VideoOutputGroupViewModelTemplate";
        public const string PowerInfoTemplate = "PowerInfoTemplate";
        public const string PrintConfigurationViewModelTemplate = "PrintConfigurationViewModelTemplate";
        public const string NetworkPrinterMaintenanceTemplate = "NetworkPrinterMaintenanceTemplate";

        public const string LabelTemplate = "LabelTemplate";
        public const string RdServersTemplate = "RdServersTemplate";

        // OB Table type user defined
        public const string UserDefinedOBTableTemplate = "UserDefinedOBTableTemplate";

        #endregion

        /// <summary>
        /// Created lazily on the first ProvideValue call and reused by every later XAML use. Its
        /// constructor queries the setting manager, so ISystemSettingManager must be available from
        /// ServiceManager by the first markup use.
        /// </summary>
        private static SystemSettingItemDataTemplateSelector _featureDataTemplateSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _featureDataTemplateSelector ?? (_featureDataTemplateSelector = new SystemSettingItemDataTemplateSelector());
        }


        private class SystemSettingItemDataTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Holds the names of parameters whose Meta.Section is GATableForSpecificItem, captured
            /// once; later changes to the parameter list are not seen by the cached selector.
            /// </summary>
            readonly List<string> _obMeasureItems;

            public SystemSettingItemDataTemplateSelector()
            {
                var paramManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
                // ToList makes the query run here, once, and not on each template selection.
                _obMeasureItems =
                    paramManager.Parameters.Where(x => x.Meta.Section == "GATableForSpecificItem")
                                .Select(x => x.Name)
                                .ToList();
            }

            #region Overrides of DataTemplateSelector

            /// <summary>
            /// Order matters: every test is an is check and the first match returns. A type that
            /// derives from a later-tested type must therefore be tested first. For example, a
            /// PortViewModel that has IsLabelFlag set gets LabelTemplate, not PortTemplate.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                // Every lookup needs a FrameworkElement, because FindResource walks its resource
                // scope; other containers fall through to null.
                var ele = container as FrameworkElement;
                if (ele != null)
                {
                    // IP address items are matched before any other type.
                    if (item is IpAddressViewModel)
                    {
                        return ele.FindResource(SettingIpAdderssTemplate) as DataTemplate;
                    }
                    // Within string items the checks run in this order: label flag, port type,
                    // then names. Name matches ignore case, so "date" or "DATE" also get the date
                    // template, and any other string falls back to StringItemTemplate.
                    if (item is SingleStringViewModel)
                    {
                        // Hack 显示标签
                        if (((SingleStringViewModel)item).IsLabelFlag)
                        {
                            return ele.FindResource(LabelTemplate) as DataTemplate;
                        }
                        if (item is PortViewModel)
                        {
                            return ele.FindResource(PortTemplate) as DataTemplate;
                        }
                        if (string.Compare(((SingleStringViewModel)item).Name, "Date", true) == 0)
                        {
                            return ele.FindResource(SettingSystemDateTemplate) as DataTemplate;
                        }
                        if (string.Compare(((SingleStringViewModel)item).Name, "FTPPassword", true) == 0 ||
                            string.Compare(((SingleStringViewModel)item).Name, "RdPassword", true) == 0)
                        {
                            return ele.FindResource(SettingSystemPasswordTemplate) as DataTemplate;
                        }
                        if (string.Compare(((SingleStringViewModel)item).Name, "Time", true) == 0)
                        {
                            return ele.FindResource(SettingSystemTimeTemplate) as DataTemplate;
                        }
                        return ele.FindResource(SettingStringItemTemplate) as DataTemplate;
                    }
                    if (item is SingleButtonViewModel)
                    {
                        return ele.FindResource(SettingButtonlItemTemplate) as DataTemplate;
                    }
                    if (item is BoolViewModel)
                    {
                        return ele.FindResource(SettingBoolItemTemplate) as DataTemplate;
                    }
                    // The specific choice-list view models (wireless, remote servers, time zone,
                    // language and the printer maintenance navigator) are tested before the
                    // general ChoicesViewModel branch. So if they derive from it, they keep their
                    // own templates.
                    if (item is WirelessChoicesViewModel)
                    {
                        return ele.FindResource(SettingWirelessComboboxTemplate) as DataTemplate;
                    }
                    if (item is RdServerChoicesViewModel)
                    {
                        return ele.FindResource(RdServersTemplate) as DataTemplate;
                    }
                    if (item is TimeZoneChoicesViewModel)
                    {
                        return ele.FindResource(SettingTimeZoneComboboxTemplate) as DataTemplate;
                    }
                    if (item is LanguageChoicesViewModel)
                    {
                        return ele.FindResource(LanguageComboBoxTemplate) as DataTemplate;
                    }
                    if (item is NetworkPrinterMaintenanceNavigatorViewModel)
                    {
                        return ele.FindResource(NetworkPrinterMaintenanceTemplate) as DataTemplate;
                    }
                    if (item is ChoicesViewModel)
                    {
                        // Choice items go through these checks in order: the CursorType name
                        // (case-insensitive), the cached OB section names, the wide subtype, the
                        // short-display flag, and finally the normal combo box. For example, a
                        // WideChoicesViewModel named CursorType still gets the image combo box.
                        if (string.Compare(((ChoicesViewModel)item).Name, "CursorType", true) == 0)
                        {
                            return ele.FindResource(SettingImageComboboxTemplate) as DataTemplate;
                        }
                        // Exists compares with ==, so unlike the CursorType test, this name match
                        // is case-sensitive.
                        if (_obMeasureItems.Exists(x => x == ((ChoicesViewModel)item).Name))
                        {
                            return ele.FindResource("OBItemTableSelector") as DataTemplate;
                        }
                        if (item is WideChoicesViewModel)
                        {
                            return ele.FindResource("LongComboboxTemplate") as DataTemplate;
                        }
                        if (((ChoicesViewModel)item).IsDisplayShort)
                        {
                            return ele.FindResource("ShortComboboxTemplate") as DataTemplate;
                        }
                        return ele.FindResource(SettingComboboxTemplate) as DataTemplate;
                    }
                    if (item is NetworkInterfacesVM)
                    {
                        return ele.FindResource(NetworkInterfacesTemplate) as DataTemplate;
                    }
                    if (item is LcdTestGroupViewModel)
                    {
                        return ele.FindResource(SettingLcdTestTemplate) as DataTemplate;
                    }
                    // The service tool, upgrade and server path groups each map one type to one
                    // key; the import/export key is written inline rather than as a constant.
                    if (item is ServiceToolDiagnosticGroupViewModel)
                    {
                        return ele.FindResource(SettingServiceToolDiagnosticTemplate) as DataTemplate;
                    }
                    if (item is ServiceToolLoggerGroupViewModel)
                    {
                        return ele.FindResource(SettingServiceToolLoggerTemplate) as DataTemplate;
                    }
                    if (item is ServiceToolDatabaseMaintenanceGroupViewModel)
                    {
                        return ele.FindResource(SettingServiceToolDatabaseMaintenanceTemplatge) as DataTemplate;
                    }
                    if (item is ConfigurationImportExportGroupViewModel)
                    {
                        return ele.FindResource("ServiceToolExportImportConfigTemplate") as DataTemplate;
                    }
                    if (item is UpgradeGroupViewModel)
                    {
                        return ele.FindResource(UpgradeGroupViewModelTemplate) as DataTemplate;
                    }
                    if (item is UpgradeFpgaGroupViewModel)
                    {
                        return ele.FindResource(UpgradeFpgaGroupViewModelTemplate) as DataTemplate;
                    }
                    if (item is ServerPathGroupViewModel)
                    {
                        return ele.FindResource(SettingServerPathTemplate) as DataTemplate;
                    }
                    if (item is FakeGroupViewModel)
                    {
                        // The feature group subtypes are checked only for items that are also a
                        // FakeGroupViewModel; any other item skips this branch and goes on to the
                        // later tests.
                        if (item is FeaturesGroupViewModel)
                        {
                            return ele.FindResource(SettingFeaturesTemplate) as DataTemplate;
                        }
                        if (item is DicomFeaturesGroupViewModel)
                        {
                            return ele.FindResource(DicomFeaturesTemplate) as DataTemplate;
                        }
                        if (item is NetworkFeaturesGroupViewModel)
                        {
                            return ele.FindResource(NetworkFeaturesTemplate) as DataTemplate;
                        }
                        return ele.FindResource(SettingFakeGroupTemplate) as DataTemplate;
                    }
                    if (item is CineLoopTimeSpaneViewModel)
                    {
                        // Cine loop items pick the short or the full template according to
                        // IsDisplayShort.
                        if (((CineLoopTimeSpaneViewModel)item).IsDisplayShort)
                        {
                            return ele.FindResource(SettingShortCineLoopTimeSpaneTemplate) as DataTemplate;
                        }
                        return ele.FindResource(SettingCineLoopTimeSpaneTemplate) as DataTemplate;
                    }
                    if (item is RangeViewModel)
                    {
                        // GeneralRangeTemplate, EmailSettingsGroupTemplate, LongComboboxTemplate,
                        // ShortComboboxTemplate and OBItemTableSelector are inline keys, so a
                        // search through the constants will not find them.
                        return ele.FindResource("GeneralRangeTemplate") as DataTemplate;
                    }
                    if (item is UserManageViewModel)
                    {
                        return ele.FindResource(UserManageTemplate) as DataTemplate;
                    }
                    if (item is PasswordCheckerGroupViewModel)
                    {
                        return ele.FindResource(ResetGroupTemplate) as DataTemplate;
                    }
                    if (item is EmailGroupViewModel)
                    {
                        return ele.FindResource("EmailSettingsGroupTemplate") as DataTemplate;
                    }
                    if (item is PowerInfoGroupViewModel)
                    {
                        return ele.FindResource(PowerInfoTemplate) as DataTemplate;
                    }
                    if (item is SVideoOutputGroupViewModel)
                    {
                        return ele.FindResource(SVideoOutputGroupViewModelTemplate) as DataTemplate;
                    }
                    // GroupViewModel is tested after the specific group types above, so those keep
                    // their own templates if they derive from it. The backlight and auto-adjust
                    // groups are checked only inside this branch.
                    if (item is GroupViewModel)
                    {
                        if (item is DisplayBacklightConfigGroupViewModel)
                        {
                            return ele.FindResource(DisplayBacklightConfigGroupTemplate) as DataTemplate;
                        }
                        if (item is DisplayAutoAdjustViewModel)
                        {
                            return ele.FindResource(AutoAdjustConfigGroupTemplate) as DataTemplate;
                        }
                        return ele.FindResource(SettingGroupTemplate) as DataTemplate;
                    }

                    // Printer configuration
                    if (item is PrintConfigurationViewModel)
                    {
                        // Printer configuration and the user-defined OB table navigator are tested
                        // last, so they reach these branches only when no earlier type test
                        // matched them.
                        return ele.FindResource(PrintConfigurationViewModelTemplate) as DataTemplate;
                    }
                    if(item is UserDefinedOBTableNavigateViewModel)
                    {
                        return ele.FindResource(UserDefinedOBTableTemplate) as DataTemplate;
                    }
                    
                }
                // Returning null lets WPF fall back to its usual template lookup for the item,
                // such as an implicit DataTemplate keyed by the item's type, or plain text.
                return null;
            }

            #endregion
        }
    }
}
