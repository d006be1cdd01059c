/*
 * Turns a preview page view model into a document for display. Convert passes the page's template,
 * its report view model and a temporary .xps file name to FixedDocumentGenerator, stores the first
 * item of the result as the page's preview file path and returns the second item. A static
 * constructor creates the shared converter, so ProvideValue returns that instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using vCloud.Windows.Views.Lorvizo.Report;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class ReportTemplateInfoConverterExtension : MarkupExtension, IValueConverter
    {
        public static ReportTemplateInfoConverterExtension Converter { get; private set; }

        static ReportTemplateInfoConverterExtension()
        {
            Converter = new ReportTemplateInfoConverterExtension();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is PreviewReportPageViewModel previewReportPageViewModel) || previewReportPageViewModel.ReportTemplateInfo is null)
            {
                return null;
            }

            // The name is temp_, then the local time to the second as 14 digits (hh is the 12-hour
            // field), then the .xps extension.
            var fileName = $"temp_{DateTime.Now:yyyyMMddhhmmss}.xps";

            var result = FixedDocumentGenerator.GenerateFixedDocument(
                previewReportPageViewModel.ReportTemplateInfo, previewReportPageViewModel.ReportViewModel, fileName);
            // Convert writes back to the source view model here, so each conversion also updates
            // PreviewReportFilePath.
            previewReportPageViewModel.PreviewReportFilePath = result.Item1;
            return result.Item2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var converter = Converter;
            if (converter == null)
            {
                converter = new ReportTemplateInfoConverterExtension();
                Converter = converter;
            }

            return converter;
        }
    }
}
