/*
 * Converts a ReportTemplateInfo into a FlowDocument by letting per-section converters build one
 * block for each section. The markup extension hands out a single static converter instance.
 * Convert makes a fresh ReportViewModel from the template, walks the sections in Index order and
 * appends each block a section converter produces. Any value that is not a ReportTemplateInfo
 * yields null, and the conversion is one-way.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using vCloud.Windows.ReportTemplate;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class FlowDocumentConverterExtension :MarkupExtension, IValueConverter
    {
        public static FlowDocumentConverterExtension Converter { get; private set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var converter = Converter;
            if (converter == null)
            {
                converter = new FlowDocumentConverterExtension();
                Converter = converter;
            }

            return converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ReportTemplateInfo reportTemplateInfo)
            {
                // Page width minus left and right padding is 794 - 2 × 72 = 650, the column width,
                // so one column spans the padded content area; the same width is passed to each
                // section converter.
                var doc = new FlowDocument()
                {
                    ColumnWidth = 650,
                    PageWidth = 794,
                    PageHeight = 1123,
                    PagePadding = new Thickness(72),
                };

                var reportViewMoedl = new ReportViewModel();
                reportViewMoedl.Initialize(reportTemplateInfo);

                // OrderBy is stable, so sections that share an Index keep their list order.
                foreach (ReportSection section in from s in reportTemplateInfo.Sections
                                                  orderby s.Index
                                                  select s)
                {
                    var converter = ReportSectionConverterRegister.GetConverter(section.SectionType);
                    var sec = converter.GenerateSection(section, reportViewMoedl, doc.ColumnWidth, reportTemplateInfo);
                    // A section converter may return null to leave its section out of the
                    // document.
                    if (sec != null)
                    {
                        doc.Blocks.Add(sec);
                    }
                }

                return doc;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
