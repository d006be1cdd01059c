/*
 * Maps a ClipImageState to a brush for XAML bindings: None is transparent, Stored white, Important
 * red, Marked green-yellow. Any other value, and any non-state value, gives transparent. One
 * converter instance per thread is created lazily, and ProvideValue returns it, so the class can
 * be used directly as a markup extension. Conversion is one-way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Alsaren.Modules.ClipboardModule.Models;

namespace Alsaren.Modules.ClipboardModule.View.Extensions
{
    public class ClipImageStateColorExtension : MarkupExtension,IValueConverter
    {

        /// <summary>
        /// Thread-static, so each UI thread gets its own lazily created instance.
        /// </summary>
        [ThreadStatic]
        private static ClipImageStateColorExtension _converter;

        public static ClipImageStateColorExtension Converter
        {
            get { return _converter ?? (_converter = new ClipImageStateColorExtension()); }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ClipImageState)
            {
                switch ((ClipImageState)value)
                {
                    case ClipImageState.None:
                        return Brushes.Transparent;
                    case ClipImageState.Stored:
                        return Brushes.White;
                    case ClipImageState.Important:
                        return Brushes.Red;
                    case ClipImageState.Marked:
                        return Brushes.GreenYellow;
                }
            }
            return Brushes.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Brushes cannot be mapped back to states, so two-way bindings fail here.
            throw new NotSupportedException();
        }


        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter;
        }
    }
}
