/*
 * Supplies one shared StyleSelector to XAML that picks list item styles by looking up keyed styles
 * through the container element.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using vCloud.Windows.Views.Training.Controls;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(StyleSelector))]
    class BackgroundImagesItemStyleSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Built on the first ProvideValue call and reused by every later one.
        /// </summary>
        static BackgroundImagesItemStyleSelector _imagesItemStyleSelector;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _imagesItemStyleSelector ?? (_imagesItemStyleSelector = new BackgroundImagesItemStyleSelector());
        }

        class BackgroundImagesItemStyleSelector : StyleSelector
        {
            public override Style SelectStyle(object item, DependencyObject container)
            {
                if (container is FrameworkElement frameworkElement)
                {
                    if (item is BackgroundImageViewModel)
                        return frameworkElement.FindResource("BackgroundImageItemStyle") as Style;
                    // This tests the container, not the item, so the style applies when the
                    // container element is itself an AddItem.
                    if (frameworkElement is AddItem)
                        return frameworkElement.FindResource("AddItemStyle") as Style;

                    // Falls back to the style keyed by the ListBoxItem type, the implicit item
                    // style in scope.
                    return frameworkElement.FindResource(typeof(ListBoxItem)) as Style;
                }
                // Reached only when the container is not a FrameworkElement, since FindResource
                // needs one.
                throw new InvalidConstraintException($"Not find style for message  {item?.GetType()}");
            }
        }
    }
}
