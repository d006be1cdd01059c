/*
 * Supplies a data template selector through a XAML markup extension. The selector picks a button
 * template from a ButtonCommand's Style and looks the template up by resource key from the
 * container element. One selector instance is created on the first ProvideValue call and reused
 * afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class ButtonTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Created lazily on the first ProvideValue call and shared by every XAML use.
        /// </summary>
        private static ButtonTemplateSelector _featureDataTemplateSelector;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _featureDataTemplateSelector ?? (_featureDataTemplateSelector = new ButtonTemplateSelector());
        }

        private class ButtonTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (container is FrameworkElement element)
                {
                    if (item is ButtonCommand statusFlagItemViewModel)
                    {
                        switch (statusFlagItemViewModel.Style)
                        {
                            // Only ButtonStyle.Cancel gets its own template; every other style
                            // falls to the default one.
                            case ButtonStyle.Cancel:
                                // FindResource throws if the key is not found; the as-cast gives
                                // null if the resource is not a DataTemplate.
                                return element.FindResource("CancelButtonTemplate") as DataTemplate;
                            default:
                                return element.FindResource("DefaultButtonTemplate") as DataTemplate;
                        }
                    }
                }
                // Reached when the container is not a FrameworkElement or the item is not a
                // ButtonCommand; for a null item the type in the message is empty.
                throw new System.Data.InvalidConstraintException($"Not find template for {item?.GetType()}");
            }
        }
    }
}
