/*
 * Gives XAML one shared DataTemplateSelector for the left-hand video list of the appointment chat
 * room. ProvideValue creates the selector on first use and keeps it in a static field, so every
 * XAML reference gets the same instance. The selector maps each item's view model type to a
 * template key and resolves that key through the container's resources.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.ConsultationViewModel;

namespace vCloud.Windows.Extensions
{
    /// <summary>
    /// 咨询 会客模式 分发视频窗口模板选择器
    /// </summary>
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class AppointmentChatRoomLeftItemTemplateSelectorExtension : MarkupExtension
    {
        private static AppointmentChatRoomLeftItemTemplateSelector _iveTalkingMessageItemTemplateSelector;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _iveTalkingMessageItemTemplateSelector ?? (_iveTalkingMessageItemTemplateSelector = new AppointmentChatRoomLeftItemTemplateSelector());
        }
        class AppointmentChatRoomLeftItemTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// A MeetingTerminalViewModel gets the appointment terminal template and a
            /// ChatTalkingMemberViewModel gets the member template. Any other item, or a container
            /// that is not a FrameworkElement, gets null, so this selector picks no template for
            /// it. FindResource searches the element's resource chain and then the application
            /// resources, and it throws if the key is not found.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (container is FrameworkElement element)
                {
                    if (item is MeetingTerminalViewModel)
                    {
                        return element.FindResource("LiveTalking.Left.AppointmentChatRTCLiveTerminalItemTemplate") as DataTemplate;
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
