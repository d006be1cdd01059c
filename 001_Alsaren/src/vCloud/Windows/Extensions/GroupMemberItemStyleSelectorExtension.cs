/*
 * Chooses list box item styles for group member lists. Member view models get the member style,
 * while add and remove entries are told apart by their container type rather than their data. One
 * static selector is made on the first ProvideValue call and shared.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using vCloud.Windows.Views.Community;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(StyleSelector))]
    class GroupMemberItemStyleSelectorExtension : MarkupExtension
    {
        private static GroupMemberItemStyleSelector _groupMemberItemStyleSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _groupMemberItemStyleSelector ?? (_groupMemberItemStyleSelector = new GroupMemberItemStyleSelector());
        }

        /// <summary>
        /// 选择器
        /// </summary>
        private class GroupMemberItemStyleSelector : StyleSelector
        {
            public override Style SelectStyle(object item, DependencyObject container)
            {
                var itemContainer = container as FrameworkElement;

                if (itemContainer != null)
                    switch (item)
                    {
                        // This check comes first, so a GroupMemberViewModel gets the member style
                        // even inside an AddListBoxItem or RemoveListBoxItem.
                        case GroupMemberViewModel _:
                            return itemContainer.FindResource("GroupMemberListBoxItemStyle") as Style;
                        // var _ matches any item, null included, so these cases depend only on the
                        // container's type.
                        case var _ when itemContainer is AddListBoxItem:
                            return itemContainer.FindResource("AddMemberListBoxItemStyle") as Style;
                        case var _ when itemContainer is RemoveListBoxItem:
                            return itemContainer.FindResource("RemoveMemberListBoxItemStyle") as Style;
                        default:
                            // Every other item gets the style keyed by the ListBoxItem type, that
                            // is, the implicit style in scope.
                            return itemContainer.FindResource(typeof(ListBoxItem)) as Style;
                    }

                // Reached only when the container is not a FrameworkElement, because every switch
                // branch returns.
                throw new InvalidConstraintException($"Not find style for message  {item?.GetType()}");
            }
        }
    }
}
