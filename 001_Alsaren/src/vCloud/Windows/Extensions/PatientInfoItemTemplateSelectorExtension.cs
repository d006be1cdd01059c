/*
 * Gives XAML one shared selector that picks the data template for a patient info item from its
 * view-model type, and for GA items from PatientInfoType. The checks run in a fixed order and the
 * first match wins, so the general IPatientInfoViewModel case has to stay last. An unmatched item,
 * or a container that is not a FrameworkElement, throws.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class PatientInfoItemTemplateSelectorExtension : MarkupExtension
    {
        private static PatientInfoItemTemplateSelector _featureDataTemplateSelector = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _featureDataTemplateSelector ?? (_featureDataTemplateSelector = new PatientInfoItemTemplateSelector());
        }

        private class PatientInfoItemTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (container is FrameworkElement element)
                {
                    // Checked first, so a GA item gets this template even when it is also one of
                    // the types tested below.
                    if (item is IPatientInfoViewModel t && t.PatientInfoType == PatientInfoType.GA)
                    {
                        return element.FindResource("GaPatientInfoDataTemplate") as DataTemplate;
                    }

                    if (item is GenderPatientInfoViewModel)
                    {
                        return element.FindResource("GenderPatientInfoDataTemplate") as DataTemplate;
                    }

                    // Matches only the DateTime form of the generic type and its subclasses; other
                    // type arguments fall through to the text template when they implement
                    // IPatientInfoViewModel.
                    if (item is PatientInfoViewModel<DateTime>)
                    {
                        return element.FindResource("DateTimePatientInfoDataTemplate") as DataTemplate;
                    }

                    if (item is IPatientInfoViewModel)
                    {
                        return element.FindResource("TextPatientInfoDataTemplate") as DataTemplate;
                    }
                }

                throw new InvalidConstraintException($"Not find template for {item?.GetType()}");
            }
        }
    }
}
