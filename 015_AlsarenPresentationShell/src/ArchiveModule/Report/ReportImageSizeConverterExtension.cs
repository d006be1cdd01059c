/*
 * A markup-extension converter that shows a ReportImageSizeEnum value as translated text for
 * Large, Middle or Small. XAML uses one shared instance created on first request, and conversion
 * is one-way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ArchiveModule.View.Reports.Templates;

namespace Alsaren.Presentation.Shell.ArchiveModule.Report
{
    [MarkupExtensionReturnType(typeof (IValueConverter))]
    public class ReportImageSizeConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Null until the first ProvideValue call creates it, and later XAML references reuse the
        /// same object.
        /// </summary>
        public static ReportImageSizeConverterExtension Converter { get; private set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new ReportImageSizeConverterExtension());
        }

        /// <summary>
        /// Maps a ReportImageSizeEnum to its translated label (the key is the member name).
        /// Null, any other type, or a value outside the three cases gives an empty
        /// string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A boxed enum value unboxes into the nullable. Anything else, including null, leaves
            // it without a value.
            var reportImageSizeEnum = value as ReportImageSizeEnum?;
            if (reportImageSizeEnum.HasValue)
            {
                switch (reportImageSizeEnum.Value)
                {
                    case ReportImageSizeEnum.Large:
                        return TranslateHelper.Translate("Large");
                    case ReportImageSizeEnum.Middle:
                        return TranslateHelper.Translate("Middle");
                    case ReportImageSizeEnum.Small:
                        return TranslateHelper.Translate("Small");
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Converting from the label text back to the enum is not supported, so a two-way binding
        /// would throw here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
