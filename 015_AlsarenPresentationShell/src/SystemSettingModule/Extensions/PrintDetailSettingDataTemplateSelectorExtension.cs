/*
 * A markup extension that yields one shared template selector for printer detail settings. DICOM
 * printer view models get DicomPrintSettingDataTemplate, other printer detail view models get
 * DefaultPrintSettingDataTemplate, and anything else gets an empty template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Modules.SystemSettingModule.ViewModels.Print;

namespace Alsaren.Presentation.Shell.SystemSettingModule.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class PrintDetailSettingDataTemplateSelectorExtension : MarkupExtension
    {
        private static PrintDetailSettingDataTemplateSelector _templateSelector;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _templateSelector ?? (_templateSelector = new PrintDetailSettingDataTemplateSelector());
        }

        private class PrintDetailSettingDataTemplateSelector : DataTemplateSelector
        {
            /// <summary>
            /// Returned when the container is not a FrameworkElement or the item matches neither
            /// type, so in those cases the selector does not return null.
            /// </summary>
            private static readonly DataTemplate Empty = new DataTemplate();

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                DataTemplate dataTemplate = Empty;
                var ele = container as FrameworkElement;

                if (ele != null)
                {
                    // The DICOM check runs first; if the DICOM view model derives from the general
                    // printer view model, reversing the order would hide its template.
                    if (item is DicomPrinterDetailSettingViewModel)
                    {
                        // FindResource searches upward from the container's resources and throws
                        // if the key is not found.
                        dataTemplate = ele.FindResource("DicomPrintSettingDataTemplate") as DataTemplate;
                    }
                    else if (item is PrinterDetailSettingViewModel)
                    {
                        dataTemplate = ele.FindResource("DefaultPrintSettingDataTemplate") as DataTemplate;
                    }
                }

                return dataTemplate;
            }
        }
    }
}
