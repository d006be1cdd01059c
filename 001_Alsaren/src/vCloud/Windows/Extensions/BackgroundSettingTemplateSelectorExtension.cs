/*
 * Supplies one shared DataTemplateSelector to XAML that picks a template for background setting
 * view models by looking up keyed templates through the container.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class BackgroundSettingTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Built lazily on the first ProvideValue call and then reused.
        /// </summary>
        static BackgroundSettingTemplateSelector _backgroundSettingTemplateSelector;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _backgroundSettingTemplateSelector ?? (_backgroundSettingTemplateSelector = new BackgroundSettingTemplateSelector());
        }

        class BackgroundSettingTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (container is FrameworkElement frameworkElement)
                {
                    // FindResource searches the element, its ancestors and the application
                    // resources, and throws if the key is missing.
                    if (item is BackgroundImageSettingViewModel)
                        return frameworkElement.FindResource("BackgroundSettingTemplate") as DataTemplate;
                    if(item is BackgroundScaleSettingViewModel)
                        return frameworkElement.FindResource("BackgroundScaleTemplate") as DataTemplate;
                }
                // Reached for any other item type, a null item, or a container that is not a
                // FrameworkElement. For a null item the message shows an empty type.
                throw new InvalidConstraintException($"Not find template for {item?.GetType()}");
            }
        }
    }
}
