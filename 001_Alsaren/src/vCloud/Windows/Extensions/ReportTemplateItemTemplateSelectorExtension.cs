/*
 * Supplies XAML with one shared selector that maps each report template section view model (title,
 * patient info, image, text, digital signature) to its data template by resource key, looked up
 * from the container element. The tests run in order and stop at the first match; any other item
 * throws.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class ReportTemplateItemTemplateSelectorExtension : MarkupExtension
    {
        /// <summary>
        /// Created lazily on the first ProvideValue call and reused by every later use.
        /// </summary>
        private static ReportTemplateItemTemplateSelector _reportTemplateSelector = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _reportTemplateSelector ?? (_reportTemplateSelector = new ReportTemplateItemTemplateSelector());
        }

        private class ReportTemplateItemTemplateSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                // FindResource searches from the element up through its ancestors to the
                // application resources and throws if the key is missing; 'as' gives null when the
                // resource is not a DataTemplate.
                if (container is FrameworkElement element)
                {
                    if (item is TitleSectionViewModel)
                    {
                        return element.FindResource("ReportTitleTemplate") as DataTemplate;
                    }
                    if (item is PatientInfoSectionViewModel)
                    {
                        return element.FindResource("PatientInfoSectionTemplate") as DataTemplate;
                    }
                    if (item is ImageSectionViewModel)
                    {
                        return element.FindResource("ImageSectionTemplate") as DataTemplate;
                    }
                    if (item is TextSectionViewModel)
                    {
                        return element.FindResource("TextSectionTemplate") as DataTemplate;
                    }
                    if (item is DigitalSignatureSectionViewModel)
                    {
                        return element.FindResource("DigitalSignatureSectionTemplate") as DataTemplate;
                    }
                }

                throw new InvalidConstraintException($"Not find template for {item?.GetType()}");
            }
        }
    }
}
