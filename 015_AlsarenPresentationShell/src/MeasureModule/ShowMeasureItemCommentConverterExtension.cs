/*
 * A multi-value converter shows a measurement item's comment only for the current item. It makes
 * the element Visible only when the first value is a non-empty string and the second value is
 * true. Every other case collapses it.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;


namespace Alsaren.Presentation.Shell.MeasureModule
{
    [MarkupExtensionReturnType(typeof(IMultiValueConverter))]
    public class ShowMeasureItemCommentConverterExtension : MarkupExtension, IMultiValueConverter
    {
        private static ShowMeasureItemCommentConverterExtension _converter;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Static cache, so all XAML uses share one converter instance, created on first use.
            return _converter ?? (_converter = new ShowMeasureItemCommentConverterExtension());
        }

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example, ("note", true) is Visible, while ("", true), ("note", false) and a null
            // comment, which fails the string check, are all Collapsed.
            if (values == null || values.Length != 2 || !(values[1] is bool) || !(values[0] is string))
                return Visibility.Collapsed;

            var info = (string)values[0];
            var isCurrentItem = (bool)values[1];

            if (!isCurrentItem || string.IsNullOrEmpty(info))
                return Visibility.Collapsed;

            return Visibility.Visible;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }


        #endregion
    }
}
