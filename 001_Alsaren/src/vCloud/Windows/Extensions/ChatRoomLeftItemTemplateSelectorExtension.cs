/*
 * Supplies one shared DataTemplateSelector for the left-hand list of the chat room. ProvideValue
 * builds it on first use and keeps it in a static field, so all XAML uses share it. SelectTemplate
 * picks a resource key from the item's view model type and resolves it through the container's
 * FindResource.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.ConsultationViewModel;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class ChatRoomLeftItemTemplateSelectorExtension : MarkupExtension
    {
        private static ChatRoomLeftItemTemplateSelector _iveTalkingMessageItemTemplateSelector;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _iveTalkingMessageItemTemplateSelector ?? (_iveTalkingMessageItemTemplateSelector = new ChatRoomLeftItemTemplateSelector());
        }
        class ChatRoomLeftItemTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Differs from the appointment variant only in the terminal case: here
            /// ChatTerminalViewModel maps to the chat terminal template. Unknown items and
            /// containers that are not FrameworkElement get null rather than an exception.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (container is FrameworkElement element)
                {
                    if (item is ChatTerminalViewModel)
                    {
                        return element.FindResource("LiveTalking.Left.ChatRTCLiveTerminalItemTemplate") as DataTemplate;
                    }
                    if (item is ChatTalkingMemberViewModel)
                    {
                        return element.FindResource("LiveTalking.Left.ChatRTCLiveItemTemplate") as DataTemplate;
                    }
                }
                return null;
            }
        }
    }
}
