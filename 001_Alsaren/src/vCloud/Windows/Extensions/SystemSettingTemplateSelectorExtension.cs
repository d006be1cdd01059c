/*
 * Supplies XAML with one shared DataTemplateSelector for system setting options, mapping each
 * option view model type to a resource key looked up from the container. ProvideValue creates the
 * private selector on first use and stores it in a static field, so every use of the extension
 * returns that instance. SelectTemplate tests the item's type in a fixed order and returns the
 * first matching template, throwing when nothing matches.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using vCloud.Windows.Displayers.CarotidDisplayer.LicenseRegist;
using Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class SystemSettingTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Shared by every XAML use of this extension; it is null until ProvideValue first runs.
        /// </summary>
        private static SystemSettingTemplateSelector _featureDataTemplateSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _featureDataTemplateSelector ?? (_featureDataTemplateSelector = new SystemSettingTemplateSelector());
        }

        private class SystemSettingTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// WPF calls this with the bound option as item and the element being templated as
            /// container.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                // FindResource searches from this element up through its ancestors and the
                // application resources, and throws if the key isn't found; the as cast gives null
                // when the resource isn't a DataTemplate.
                if (container is FrameworkElement element)
                {
                    // Order matters because the first type test that succeeds decides. If an
                    // option type derives from one listed further down, it gets its own template
                    // only while its test stays above that base type.
                    if (item is MicOptionViewModel)
                    {
                        return element.FindResource("MicOptionDataTemplate") as DataTemplate;
                    }

                    if (item is SpeakerOptionViewModel)
                    {
                        return element.FindResource("SpeakerOptionDataTemplate") as DataTemplate;
                    }

                    if (item is MICAutSetAensitivityOptionViewModel)
                    {
                        return element.FindResource("MICAutSetAensitivityDataTemplate") as DataTemplate;
                    }

                    if (item is DeviceBoolOptionViewModel)
                    {
                        return element.FindResource("DeviceBoolParameterOptionDataTemplate") as DataTemplate;
                    }


                    if (item is TerminalOptionViewModel)
                    {
                        return element.FindResource("TerminalOptionDataTemplate") as DataTemplate;
                    }

                    if (item is CameraOptionViewModel)
                    {
                        return element.FindResource("CameraOptionDataTemplate") as DataTemplate;
                    }


                    // These three value types share one text input template.
                    if (item is StringOptionViewModel || item is IntOptionViewModel || item is LongOptionViewModel)
                    {
                        return element.FindResource("TextInputOptionTemplate") as DataTemplate;
                    }

                    if (item is BoolOptionViewModel)
                    {
                        return element.FindResource("BoolOptionTemplate") as DataTemplate;
                    }

                    // Tested before EnumStringOptionViewModel, so it keeps its own template even
                    // if it is also that type.
                    if (item is ReportDefaultTemplatesOptionViewModel)
                    {
                        return element.FindResource("ReportDefaultEnumTemplate") as DataTemplate;
                    }

                    if (item is EnumStringOptionViewModel)
                    {
                        return element.FindResource("EnumStringOptionTemplate") as DataTemplate;
                    }

                    // Integer and long ranges share RangeOptionTemplate.
                    if (item is RangeIntOptionViewModel || item is RangeLongOptionViewModel)
                    {
                        return element.FindResource("RangeOptionTemplate") as DataTemplate;
                    }

                    if (item is ReportStoragePathOptionViewModel)
                    {
                        return element.FindResource("ReportPathDataTemplate") as DataTemplate;
                    }

                    if (item is StorageDiskOptionViewModel)
                    {
                        return element.FindResource("StorageDiskDataTemplate") as DataTemplate;
                    }

                    if (item is BackupDataOptionViewModel)
                    {
                        return element.FindResource("BackupOptionDataTemplate") as DataTemplate;
                    }

                    if (item is RestoreDataOptionViewModel)
                    {
                        return element.FindResource("RestoreOptionDataTemplate") as DataTemplate;
                    }

                    if (item is PrinterOptionViewModel)
                    {
                        return element.FindResource("PrinterOptionDataTemplate") as DataTemplate;
                    }
                }

                // Reached when the container isn't a FrameworkElement or none of the tests match;
                // the message names the item's runtime type.
                throw new InvalidConstraintException(string.Format("Not find template for {0}", item?.GetType()));
            }
        }
    }
}
