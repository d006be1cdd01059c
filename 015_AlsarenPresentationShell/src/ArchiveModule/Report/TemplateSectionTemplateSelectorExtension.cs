/*
 * Supplies a data template selector for report template sections that chooses the template by the
 * item's runtime type. One private selector instance is created on first use and shared by all
 * XAML references.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Modules.ArchiveModule.View.Reports.Sections;
using Alsaren.Modules.Dicom.View.ViewModels.Reports;

namespace Alsaren.Presentation.Shell.ArchiveModule.Report
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class TemplateSectionTemplateSelectorExtension : MarkupExtension
    {
        class TemplateSectionTemplateSelector : DataTemplateSelector
        {
            private static readonly DataTemplate Empty = new DataTemplate();
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                var selectedTemplate = Empty;
                var element = container as FrameworkElement;
                if (element != null)
                {
                    // DefaultTemplateSection is tested first, so an item that is also a
                    // DicomTemplateSection gets the default template. Any other item, or a
                    // container that is not a FrameworkElement, gets the shared empty template.
                    if (item is DefaultTemplateSection)
                    {
                        // FindResource throws if the key is missing from the container's resource
                        // scope.
                        selectedTemplate = element.FindResource("DefaultTemplateSectionTemplate") as DataTemplate;
                    }
                    else if (item is DicomTemplateSection)
                    {
                        selectedTemplate = element.FindResource("DicomTemplateSectionTemplate") as DataTemplate;
                    }
                }

                return selectedTemplate;
            }
        }

        private static TemplateSectionTemplateSelector _templateSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _templateSelector ?? (_templateSelector = new TemplateSectionTemplateSelector());
        }
    }
}
