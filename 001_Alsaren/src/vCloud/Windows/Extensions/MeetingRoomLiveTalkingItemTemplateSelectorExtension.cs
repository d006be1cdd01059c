/*
 * Chooses item templates for the meeting room's live talking list, using one selector instance
 * that ProvideValue caches in a static field. Meeting terminals, the initiator and other talking
 * members each map to their own resource key. Anything else throws.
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
    public class MeetingRoomLiveTalkingItemTemplateSelectorExtension : MarkupExtension
    {
        private static MeetingRoomLiveTalkingItemTemplateSelector _iveTalkingMessageItemTemplateSelector;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _iveTalkingMessageItemTemplateSelector ?? (_iveTalkingMessageItemTemplateSelector = new MeetingRoomLiveTalkingItemTemplateSelector());
        }
        class MeetingRoomLiveTalkingItemTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// InitiatorMemberViewModel is tested before ChatTalkingMemberViewModel. If the
            /// initiator type derives from the member type, this order is what gives the initiator
            /// ChatRTCLiveItemTemplate rather than the add-members template. The member mapping
            /// here differs from the chat room selector, where ChatTalkingMemberViewModel gets
            /// ChatRTCLiveItemTemplate.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (container is FrameworkElement element)
                {
                    if (item is MeetingTerminalViewModel)
                    {
                        return element.FindResource("LiveTalking.MeetingLiveTerminalItemTemplate") as DataTemplate;
                    }
                    if (item is InitiatorMemberViewModel)
                    {
                        return element.FindResource("LiveTalking.ChatRTCLiveItemTemplate") as DataTemplate;
                    }
                    if (item is ChatTalkingMemberViewModel)
                    {
                        return element.FindResource("LiveTalking.AddChatMembersItemTemplate") as DataTemplate;
                    }
                }
                // Reached for unmatched items, null included, and for containers that are not
                // FrameworkElement.
                throw new InvalidConstraintException($"Not find template for message {item?.GetType()}");
            }
        }
    }
}
