/*
 * Selects the template for each entry in a device and network detection list, using one selector
 * instance that ProvideValue caches in a static field. Items are matched by type in a fixed order.
 * Network test items also split on IsGuide into a guide template or a result template.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class DetectionAssistantTemplateSelectorExtension : MarkupExtension
    {
        private static DetectionAssistantTemplateSelector _templateSelector;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _templateSelector ?? (_templateSelector = new DetectionAssistantTemplateSelector());
        }
        class DetectionAssistantTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (container is FrameworkElement element)
                {
                    if (item is GuideItem)
                    {
                        return element.FindResource("DetectionGuideTemplate") as DataTemplate;
                    }
                    // IsGuide is read only when the template is chosen. A later change to it does
                    // not by itself make WPF run the selector again.
                    if (item is NetworkTestItem networkTestItem)
                    {
                        if (networkTestItem.IsGuide)
                        {
                            return element.FindResource("SpeedDetectionGuideItemTemplate") as DataTemplate;
                        }
                        else
                        {
                            return element.FindResource("SpeedDetectionItemTemplate") as DataTemplate;
                        }
                    }
                    if (item is SystemInfoTestItem)//系统信息
                    {
                        return element.FindResource("SystemDetectionItemTemplate") as DataTemplate;
                    }
                    if (item is MicTestItem)
                    {
                        return element.FindResource("MicDetectionItemTemplate") as DataTemplate;
                    }
                    if (item is SpeakerTestItem)
                    {
                        return element.FindResource("SpeakerDetectionGuideItemTemplate") as DataTemplate;
                    }
                    if (item is CameraTestItem)//摄像头检测
                    {
                        return element.FindResource("CameraDetectionGuideItemTemplate") as DataTemplate;
                    }
                    if (item is TerminalTestItem)
                    {
                        return element.FindResource("TerminalDetectionGuideItemTemplate") as DataTemplate;
                    }
                    // Any item type not listed above, null included, lands here. A new test item
                    // type therefore shows with this generic template until its own check is added
                    // above this line.
                    return element.FindResource("DetectionItemTemplate") as DataTemplate;
                }
                // Only a container that is not a FrameworkElement reaches this throw, because
                // every item inside that branch gets a template.
                throw new InvalidConstraintException($"Not find template for {item?.GetType()}");
            }
        }
    }
}
