/*
 * Chooses item templates for the chat room's live talking list through one selector instance,
 * which ProvideValue creates on first use and caches in a static field. Each item is tested
 * against four view model types in turn, and the match gives a resource key resolved from the
 * container. Unlike the left-list selectors, an item that matches none of them throws instead of
 * getting null.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.ConsultationViewModel;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class ChatRoomLiveTalkingItemTemplateSelectorExtension : MarkupExtension
    {
        private static ChatRoomLiveTalkingItemTemplateSelector _iveTalkingMessageItemTemplateSelector;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _iveTalkingMessageItemTemplateSelector ?? (_iveTalkingMessageItemTemplateSelector = new ChatRoomLiveTalkingItemTemplateSelector());
        }
        class ChatRoomLiveTalkingItemTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Checks run in order and the first match wins, so if one of these view model types
            /// derives from another, moving a check changes which template that item gets.
            /// ConsultationExpertMemberViewModel items get the add-members template.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (container is FrameworkElement element)
                {
                    if (item is ChatTerminalViewModel)
                    {
                        return element.FindResource("LiveTalking.ChatRTCLiveTerminalItemTemplate") as DataTemplate;
                    }
                    if (item is MeetingTerminalViewModel)
                    {
                        return element.FindResource("LiveTalking.MeetingLiveTerminalItemTemplate") as DataTemplate;
                    }
                    if (item is ChatTalkingMemberViewModel)
                    {
                        return element.FindResource("LiveTalking.ChatRTCLiveItemTemplate") as DataTemplate;
                    }
                    if (item is ConsultationExpertMemberViewModel)
                    {
                        return element.FindResource("LiveTalking.AddChatMembersItemTemplate") as DataTemplate;
                    }
                }
                // Reached for any item outside the four types, null included, and for any
                // container that is not a FrameworkElement. InvalidConstraintException comes from
                // System.Data, and a null item leaves the type name in the message empty.
                throw new InvalidConstraintException($"Not find template for message {item?.GetType()}");
            }
        }
    }
}
