/*
 * Supplies, through a markup extension, a shared data template selector for live player items. It
 * handles one view model type and looks its template up by resource key from the container. Any
 * other item makes it throw, so every item in the bound collection must be of that type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class LivePlayerItemTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Created on the first ProvideValue call and reused afterwards.
        /// </summary>
        private static LivePlayerItemTemplateSelector _featureDataTemplateSelector;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _featureDataTemplateSelector ?? (_featureDataTemplateSelector = new LivePlayerItemTemplateSelector());
        }

        private class LivePlayerItemTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (container is FrameworkElement element)
                {
                    // UsDualChannelPlayerViewModel is the only item type with a template here.
                    if (item is UsDualChannelPlayerViewModel)
                    {
                        return element.FindResource("UsDualChannelPlayerItemTemplate") as DataTemplate;
                    }
                }
                // Thrown for any other item type, for a null item, or for a container that is not
                // a FrameworkElement.
                throw new System.Data.InvalidConstraintException($"Not find template for {item?.GetType()}");
            }
        }
    }
}
