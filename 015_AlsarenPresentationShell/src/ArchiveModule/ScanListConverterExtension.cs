/*
 * A converter that can be used directly as a XAML markup extension. It turns an ExamInfo into its
 * scans by wrapping it in ExamWithScanList. Any other value, including null, yields
 * DependencyProperty.UnsetValue, and converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Presentation.Shell.ArchiveModule{
    public class ScanListConverterExtension : MarkupExtension,IValueConverter {
        #region Fields

        /// <summary>
        /// A single shared instance that ProvideValue creates on first use and returns for every
        /// later markup usage.
        /// </summary>
        static ScanListConverterExtension _converter;

        #endregion

        #region IValueConverter Memebers
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            var examInfo = value as ExamInfo;
            if (examInfo!=null) {
                return new ExamWithScanList(examInfo).Scans;
            }
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return _converter??(_converter=new ScanListConverterExtension());
        }

        #endregion
    }
}
