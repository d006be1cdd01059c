/*
 * Template selector for patient info items in the report preview: DateTime-valued items get the
 * date template and any other IPatientInfoViewModel gets the text template. The DateTime check
 * runs first.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;

namespace vCloud.Windows.Extensions
{
    class PreviewReportPatientInfoItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (container is FrameworkElement element)
            {
                if (item is PatientInfoViewModel<DateTime>)
                {
                    return element.FindResource("PreviewReportDateTimePatientInfoDataTemplate") as DataTemplate;
                }

                if (item is IPatientInfoViewModel)
                {
                    return element.FindResource("PreviewReportTextPatientInfoDataTemplate") as DataTemplate;
                }
            }

            // Any other item, or a container that is not a FrameworkElement, throws with the
            // item's type in the message.
            throw new InvalidConstraintException($"Not find template for {item?.GetType()}");

        }
    }
}
