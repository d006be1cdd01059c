/*
 * Chooses the item container style for a multi-select combo box. Items that are ViewModel
 * instances get one named style, and everything else gets a default style. One selector instance
 * is created on first use and kept in a static field for all XAML references.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(StyleSelector))]
    // StyleSelector for MultiSelectComboBox
    internal class MultiSelectComboBoxItemStyleSelectorExtension : MarkupExtension
    {
        private static MultiSelectComboBoxItemStyleSelector _multiSelectComboBoxItemStyleSelector;

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return _multiSelectComboBoxItemStyleSelector ?? (_multiSelectComboBoxItemStyleSelector =
                       new MultiSelectComboBoxItemStyleSelector());
        }

        private class MultiSelectComboBoxItemStyleSelector : StyleSelector
        {
            /// <summary>
            ///     Allows you to return a custom style to use based on the ViewModel (now only the DataTemplate) that will be
            ///     visualized.
            /// </summary>
            public override Style SelectStyle(object item, DependencyObject container)
            {
                // Style lookup needs FrameworkElement.FindResource, so any other container type
                // makes the method throw.
                if (!(container is FrameworkElement frameworkElement))
                {
                    throw new InvalidConstraintException(
                        string.Format("Not find style for message  {0}", item?.GetType()));
                }

                // The is test also matches subclasses of ViewModel, and null items fall to the
                // default style. FindResource throws if either key is not found.
                return (item is ViewModel)
                    ? frameworkElement.FindResource("MultiSelectComboBoxItemStyle") as Style
                    : frameworkElement.FindResource("DefaultMultiComboBoxItemStyle") as Style;
            }
        }
    }
}
