/*
 * Maps chat message view models to named DataTemplate resources, so a XAML items control can
 * render each kind of message with its own layout. The markup extension hands out one selector,
 * which is created on the first ProvideValue and then shared by every XAML use. For each item, the
 * selector tests the item's type in a fixed order and looks up the matching key from the
 * container's resources. An item of no listed type, or a container that is not a FrameworkElement,
 * raises an exception instead of falling back to a default.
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
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class ChatMessageItemTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Static, so this cache is shared by all instances of the extension rather than kept per
        /// XAML use.
        /// </summary>
        private static ChatMessageItemTemplateSelector _featureDataTemplateSelector;

        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return _featureDataTemplateSelector ?? (_featureDataTemplateSelector = new ChatMessageItemTemplateSelector());
        }

        private class ChatMessageItemTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                // FindResource lives on FrameworkElement, so a container of any other type cannot
                // resolve a key and the method throws instead.
                if (!(container is FrameworkElement frameworkElement))
                {
                    // The message carries the item's type name, or nothing in its place when item
                    // is null.
                    throw new InvalidConstraintException(
                        string.Format("Not find template for message {0}", item?.GetType()));
                }

                if (item is SystemMessageViewModel)
                {
                    // FindResource searches up the element tree and then the application
                    // resources, and throws if the key is missing. The as cast yields null if the
                    // resource under that key is not a DataTemplate.
                    return frameworkElement.FindResource("SystemMessageTemplate") as DataTemplate;
                }

                if (item is MyTextMessageViewModel)
                {
                    return frameworkElement.FindResource("MyTextMessageTemplate") as DataTemplate;
                }

                // Two view model types share one template here, and the two audio types below do
                // the same.
                if (item is MyImageMessageViewModel || item is SelfImageMessageViewModel)
                {
                    return frameworkElement.FindResource("MyImageMessageTemplate") as DataTemplate;
                }

                if (item is MyAudioMessageViewModel || item is SelfAudioMessageViewModel)
                {
                    return frameworkElement.FindResource("MyAudioMessageTemplate") as DataTemplate;
                }

                if (item is MyExamRecordMessageViewModel)
                {
                    return frameworkElement.FindResource("MyExamRecordMessageTemplate") as DataTemplate;
                }

                if (item is MyLiveMessageViewModel)
                {
                    return frameworkElement.FindResource("MyLiveMessageTemplate") as DataTemplate;
                }

                if (item is OtherTextMessageViewModel)
                {
                    return frameworkElement.FindResource("OtherTextMessageTemplate") as DataTemplate;
                }

                if (item is OtherImageMessageViewModel)
                {
                    return frameworkElement.FindResource("OtherImageMessageTemplate") as DataTemplate;
                }

                if (item is OtherVideoMessageViewModel)
                {
                    return frameworkElement.FindResource("OtherVideoMessageTemplate") as DataTemplate;
                }

                if (item is OtherAudioMessageViewModel)
                {
                    return frameworkElement.FindResource("OtherAudioMessageTemplate") as DataTemplate;
                }

                if (item is OtherExamRecordMessageViewModel)
                {
                    return frameworkElement.FindResource("OtherExamRecordMessageTemplate") as DataTemplate;
                }

                if (item is OtherLiveMessageViewModel)
                {
                    return frameworkElement.FindResource("OtherLiveMessageTemplate") as DataTemplate;
                }

                // Null items end here too, because a null matches none of the is tests.
                throw new InvalidConstraintException(
                    string.Format("Not find template for message {0}", item?.GetType()));
            }

        }
    }
}
