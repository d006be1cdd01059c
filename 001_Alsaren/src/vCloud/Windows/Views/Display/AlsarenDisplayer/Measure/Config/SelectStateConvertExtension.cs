/*
 * Value converter exposed as a markup extension that returns one lazily created shared instance.
 * Values pass through unchanged toward the target. On the way back, a null becomes false, and a
 * bool is inverted while `EnableFolderDrag` is on.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.Config
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class SelectStateConvertExtension : MarkupExtension, IValueConverter
    {
        private static SelectStateConvertExtension _converter;

        public SelectStateConvertExtension()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new SelectStateConvertExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Example: with folder drag enabled, a target value of true is written back as false; with
        /// it disabled, true stays true.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return false;
            }

            if (EnableDragSwitchVm.Instance.EnableFolderDrag)
            {
                return !(bool)value;
            }

            return (bool)value;
        }
    }
}
