/*
 * Maps strings of the form "i:n", listed for n from 2 to 6, to WPF border thicknesses. Each case
 * picks one of six helper methods that build a Thickness from the same 2-unit width. Null or empty
 * input passes through unchanged, and any unlisted string gets no border.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class LivePositionToBorderThicknessConverterExtension : MarkupExtension,IValueConverter
    {
        /// <summary>
        /// Width in device-independent units used for every drawn side.
        /// </summary>
        private const int Thickness = 2;
        public static LivePositionToBorderThicknessConverterExtension Converter
        {
            get;
            private set;
        }
        static LivePositionToBorderThicknessConverterExtension()
        {
            // Built eagerly so that ProvideValue and any code reading Converter share it.
            Converter = new LivePositionToBorderThicknessConverterExtension();
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value == null || string.IsNullOrEmpty(value.ToString()))
            {
                // Null or empty values are returned as they came, not as a Thickness.
                return value;
            }
            var splitted = value.ToString();
            // Only "1:2" and "2:2" draw a top border. For n from 3 to 6, the lowest i values get
            // right and bottom, the next one bottom only, and the higher ones right only, while
            // "4:4" and "6:6" get none.
            switch (splitted)
            {
                case "1:2":
                    return GetFullBorder();
                // Example: "2:2" gives Thickness(0, 2, 2, 2), a full border without the left side.
                case "2:2":
                    return GetFullBorderExceptLeftBorder();
                case "1:3":
                    return GetRightAndBottomBorder();
                case "2:3":
                    return GetBottomOnlyBorder();
                case "3:3":
                    return GetRightBorderOnly();
                case "1:4":
                    return GetRightAndBottomBorder();
                case "2:4":
                    return GetBottomOnlyBorder();
                case "3:4":
                    return GetRightBorderOnly();
                case "4:4":
                    return GetNoBorder();
                case "1:5":
                    return GetRightAndBottomBorder();
                case "2:5":
                    return GetRightAndBottomBorder();
                case "3:5":
                    return GetBottomOnlyBorder();
                case "4:5":
                    return GetRightBorderOnly();
                case "5:5":
                    return GetRightBorderOnly();
                case "1:6":
                    return GetRightAndBottomBorder();
                case "2:6":
                    return GetRightAndBottomBorder();
                case "3:6":
                    return GetBottomOnlyBorder();
                case "4:6":
                    return GetRightBorderOnly();
                case "5:6":
                    return GetRightBorderOnly();
                case "6:6":
                    return GetNoBorder();
                // Anything else, including "1:1", "7:7" or text in another format, draws no
                // border.
                default:
                    return GetNoBorder();
            }

           
        }

        private object GetBottomOnlyBorder()
        {
            // Thickness arguments run left, top, right, bottom.
            return new Thickness(0,0,0,Thickness);
        }

        private object GetRightAndBottomBorder()
        {
            return new Thickness(0,0, Thickness, Thickness);
        }

        private Thickness GetRightBorderOnly()
        {
            return new Thickness(0,0,Thickness, 0);
        }

        private Thickness GetFullBorder()
        {
            return new Thickness(Thickness,Thickness, Thickness,Thickness);
        }

        private Thickness GetFullBorderExceptLeftBorder()
        {
            return new Thickness(0, Thickness, Thickness, Thickness);
        }

        private Thickness GetNoBorder()
        {
            return new Thickness(0, 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hands back the value unchanged; a thickness is not mapped back to a position string.
            return value;
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new LivePositionToBorderThicknessConverterExtension());
        }
    }
}
