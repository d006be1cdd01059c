/*
 * Supplies XAML with one shared DataTemplateSelector that picks an account detail item template by
 * the runtime type of the bound view model. ProvideValue hands out the private selector, creating
 * it on first use; SelectTemplate then looks up a resource key starting from the container, so
 * each key must be reachable from the container's resource scope.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class AccountDetailItemTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Static, so every XAML use of this extension in the process gets the same selector
        /// instance.
        /// </summary>
        private static AccountDetailItemTemplateSelector _featureDataTemplateSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _featureDataTemplateSelector ?? (_featureDataTemplateSelector = new AccountDetailItemTemplateSelector());
        }

        private class AccountDetailItemTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (container is FrameworkElement element)
                {
                    // Type tests run top to bottom and the first match wins, so an item matching
                    // more than one tested type gets the earlier template.
                    if (item is AvatarViewModel)
                    {
                        return element.FindResource("DetailItemHeaderImageTemplate") as DataTemplate;
                    }

                    if (item is EditItemViewModel)
                    {
                        return element.FindResource("EditItemTextTemplate") as DataTemplate;
                    }

                    if (item is TextItemViewModel)
                    {
                        return element.FindResource("DetailItemTextTemplate") as DataTemplate;
                    }

                    if (item is GenderTypeItemViewModel)
                    {
                        return element.FindResource("GenderTypeItemTextTemplate") as DataTemplate;
                    }

                    if (item is RegionItemViewModel)
                    {
                        return element.FindResource("RegionItemTextTemplate") as DataTemplate;
                    }
                }

                // Reached when the container isn't a FrameworkElement or the item matches no
                // tested type; a null item yields a message with an empty type name.
                throw new InvalidConstraintException(string.Format("Not find template for {0}", item?.GetType()));
            }
        }
    }
}
