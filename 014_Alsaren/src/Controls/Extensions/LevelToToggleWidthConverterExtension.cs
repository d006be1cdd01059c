/*
 * Turns a tree depth into a horizontal offset, with depth 1 mapping to zero.
 * LevelToToggleWidthConverterExtension returns a GridLength for a column width, and
 * LevelToIndentConverterExtension returns a left-only Thickness margin. Each class caches one
 * instance per thread for ProvideValue.
 */
using System;
using System.Windows.Markup;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Alsaren.Controls.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class LevelToToggleWidthConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Default step per level in device-independent pixels, used when no parameter is given or
        /// when it does not parse.
        /// </summary>
        private static readonly double _toggleWidht = 8.0;
        [System.ThreadStatic]
        private static LevelToToggleWidthConverterExtension _converter;

        public LevelToToggleWidthConverterExtension()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return LevelToToggleWidthConverterExtension._converter ?? (LevelToToggleWidthConverterExtension._converter = new LevelToToggleWidthConverterExtension());
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double width = _toggleWidht;
            if (parameter != null)
            {
                string p = parameter.ToString();
                // TryParse sets width to 0 on failure, which is why the default is restored.
                // Parsing uses the current thread culture, not the converter's culture argument.
                if (!double.TryParse(p, out width))
                { width = _toggleWidht; }
            }
            int level = 0;
            if (value != null)
            {
                // A null value leaves level at 0 and gives zero width; otherwise the value must be
                // a boxed int. Level 3 with the default step gives 2 * 8 = 16.
                level = (int)value - 1;
            }
            return new GridLength(level * width);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class LevelToIndentConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Fixed step of 4 per level; this class reads no parameter.
        /// </summary>
        private static readonly double _toggleWidht = 4.0;
        [System.ThreadStatic]
        private static LevelToIndentConverterExtension _converter;

        public LevelToIndentConverterExtension()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return LevelToIndentConverterExtension._converter ?? (LevelToIndentConverterExtension._converter = new LevelToIndentConverterExtension());
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int level = 0;
            if (value != null)
            {
                level = (int)value - 1;
            }
            // Level 3 gives a left margin of 2 * 4 = 8 with the other sides at 0; a null value
            // gives no indent.
            return new Thickness(level * _toggleWidht, 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
