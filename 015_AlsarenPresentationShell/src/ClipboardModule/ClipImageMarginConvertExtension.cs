/*
 * Converts a column's total height into a Thickness that spaces the clip images vertically, based
 * on the configured number of images per column and the cached clip image size. It is also a
 * markup extension that hands XAML a single shared converter instance.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.Infrastructure;
using Alsaren.Modules.ClipboardModule.View.ClipImage;

namespace Alsaren.Presentation.Shell.ClipboardModule
{
    public class ClipImageMarginConvertExtension : MarkupExtension, IValueConverter
    {
        private static ClipImageMarginConvertExtension _converter;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double) 
            {
                var totalHeight = (double)value;
                string maxImageNumInColumn = ResourceManager.AppSettings("ClipImage", "QuantityPerColumn", "10");

                var imageSize = ClipBoardImageSizeExtension.ClipImageSize;
                // The height left over after the images is split into count + 1 gaps and halved
                // for the top and bottom margins. For example, 1000, 10 images and a height of
                // 90.67 give (1000 − 906.67) / 11 / 2 ≈ 4.24. The result goes negative if the
                // images are taller than the total.
                double margin = (totalHeight - (imageSize.Height * (int.Parse(maxImageNumInColumn))))/(int.Parse(maxImageNumInColumn) + 1)/2;

                return new System.Windows.Thickness(2, margin, 2, margin);
            }
            // Input that is not a double leaves the bound target unchanged.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Creates the static instance lazily and reuses it after that.
            return _converter ?? (_converter = new ClipImageMarginConvertExtension());
        }
    }
}
