/*
 * Chooses the item container style for chat message view models from their runtime type, looking
 * each style up by key in the container's resources. ProvideValue gives every XAML use one static
 * selector, created on first use.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.My;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.Other;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(StyleSelector))]
    public class ChatMessageItemStyleSelectorExtension : MarkupExtension
    {
        private static ChatMessageItemStyleSelector _featureDataTemplateSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _featureDataTemplateSelector ?? (_featureDataTemplateSelector = new ChatMessageItemStyleSelector());
        }

        /// <summary>
        /// 选择器
        /// </summary>
        private class ChatMessageItemStyleSelector : StyleSelector
        {
            /// <summary>
            /// Cases are tested top to bottom, so an item that matches several types gets the style
            /// of the first case it meets. The audio, image and video cases come before
            /// MyMessageBaseViewModel and UserMessageBaseViewModel.
            /// </summary>
            public override Style SelectStyle(object item, DependencyObject container)
            {
                var itemContainer = container as FrameworkElement;

                if (itemContainer != null)
                {
                    switch (item)
                    {
                        //条信息（系统、用户提醒、）
                        case SystemMessageViewModel _:
                            // FindResource searches the element, its ancestors and then the
                            // application resources, and throws when the key is absent. The as
                            // cast yields null if the found resource is not a Style.
                            return itemContainer.FindResource("SystemMessageItemStyle") as Style;
                        //他人语音消息
                        case OtherAudioMessageViewModel _:
                            
                           return itemContainer.FindResource("OtherAudioMessageItemStyle") as Style;
                        //自己语音消息
                        case MyAudioMessageViewModel _:
                        // The My and Self audio types share MyAudioMessageItemStyle.
                        case SelfAudioMessageViewModel _:
                            return itemContainer.FindResource("MyAudioMessageItemStyle") as Style;
                        //自己
                        case MyMessageBaseViewModel _:
                        case SelfImageMessageViewModel _:
                        case SelfVideoMessageViewModel _:
                        case MyVideoMessageViewModel _:
                            return itemContainer.FindResource("MyMessageItemBaseStyle") as Style;
                        //他人信息
                        case UserMessageBaseViewModel _:
                            return itemContainer.FindResource("OtherMessageItemBaseStyle") as Style;
                        default:
                            // Any item outside the listed types, null included, throws instead of
                            // falling back to a default style.
                            throw new InvalidConstraintException($"Not find style for message  {item?.GetType()}");
                    }
                }

                // A container that is not a FrameworkElement has no FindResource, so it throws as
                // well.
                throw new InvalidConstraintException($"Not find style for message  {item?.GetType()}");
            }
        }
    }
}
