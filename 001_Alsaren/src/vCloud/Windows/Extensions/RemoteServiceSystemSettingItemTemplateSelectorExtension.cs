/*
 * Supplies, through a markup extension, a shared data template selector for the rows of a
 * remote-service system settings list. It matches each item by its view model type and looks up
 * the matching template by resource key from the container element. The selector throws for any
 * item it does not know, so each new view model type shown in that list needs a case here and a
 * matching resource. The class has no access modifier, so it is internal to its assembly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    class RemoteServiceSystemSettingItemTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Created on the first ProvideValue call and shared by every XAML use.
        /// </summary>
        private static RemoteServiceSystemSettingItemTemplateSelector _templateSelector;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _templateSelector ?? (_templateSelector = new RemoteServiceSystemSettingItemTemplateSelector());
        }

        private class RemoteServiceSystemSettingItemTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (container is FrameworkElement element)
                {
                    // Type patterns are tested from top to bottom, so an item that matches several
                    // types gets the first one listed. A more derived type must stay above its
                    // base type; otherwise the derived case is already handled by the base case
                    // and will not compile.
                    switch (item)
                    {
                        case FeatureItemViewModel _:
                            return element.FindResource("InstalledFeatureDataTemplate") as DataTemplate;
                        case ApplyLicenseItemViewModel _:
                            return element.FindResource("ApplyLicenseDataTemplate") as DataTemplate;
                        case SystemSettingBoolParameterViewModel _:
                            return element.FindResource("SystemSettingBoolParameterDataTemplate") as DataTemplate;
                        case SystemSettingStringParameterViewModel _:
                            return element.FindResource("SystemSettingStringParameterDataTemplate") as DataTemplate;
                        case SystemSettingChoiceParameterViewModel _:
                            return element.FindResource("SystemSettingChoiceParameterDataTemplate") as DataTemplate;
                        case SystemSettingGroupViewModel _:
                            return element.FindResource("SystemSettingGroupDataTemplate") as DataTemplate;
                        case SystemSettingExtendCommandParameterViewModel _:
                            return element.FindResource("SystemSettingExtendCommandParameterDataTemplate") as DataTemplate;
                        case SystemSettingCommandParameterViewModel _:
                            return element.FindResource("SystemSettingCommandParameterDataTemplate") as DataTemplate;
                    }
                }
                // Reached for unlisted item types, for null items, or when the container is not a
                // FrameworkElement.
                throw new System.Data.InvalidConstraintException($"Not find template for {item?.GetType()}");
            }
        }
    }
}
