/*
 * Styles main menu entries. Items implementing IMainMenuItemViewModel get MainMenuItemStyle, and
 * every other item gets MainMenuDefaultItemStyle. One static selector of this internal class is
 * created on the first ProvideValue call and shared.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(StyleSelector))]
    class MainMenuItemStyleSelectorExtension : MarkupExtension
    {
        private static MainMenuItemStyleSelector _mainMenuItemDataStyleSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _mainMenuItemDataStyleSelector ?? (_mainMenuItemDataStyleSelector = new MainMenuItemStyleSelector());
        }

        /// <summary>
        /// 选择器
        /// </summary>
        private class MainMenuItemStyleSelector : StyleSelector
        {
            public override Style SelectStyle(object item, DependencyObject container)
            {
                var itemContainer = container as FrameworkElement;

                if (itemContainer != null)
                    switch (item)
                    {
                        // The interface check matches any implementing type, while null items and
                        // other objects take the default style.
                        case IMainMenuItemViewModel _:
                            return itemContainer.FindResource("MainMenuItemStyle") as Style;
                        default:
                            return itemContainer.FindResource("MainMenuDefaultItemStyle") as Style;
                    }

                // Only a container that is not a FrameworkElement reaches this throw, since both
                // switch branches return.
                throw new InvalidConstraintException($"Not find style for message  {item?.GetType()}");
            }
        }
    }
}
