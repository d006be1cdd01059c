/*
 * Supplies one shared multi-value converter, through XAML, for the six-column header row of a
 * TreeListView. For each header it sets the column width to a fixed fraction of the view's actual
 * width. It returns a background brush from a three-value AlternationConverter passed as the
 * parameter. The first two columns share the first brush, the second brush falls on columns 2 and
 * 4, and the third on columns 3 and 5. Widths change only when the binding re-evaluates, because
 * sizing is a side effect of the conversion.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    public class OBInfoColumnBackgoundConverterExtension : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// The first ProvideValue call creates this instance, and all later XAML uses share it.
        /// </summary>
        private static OBInfoColumnBackgoundConverterExtension _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new OBInfoColumnBackgoundConverterExtension());
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly three bound values are required, with the header first and the TreeListView
            // second. Other counts, a missing header, a foreign column, zero ActualWidth or a
            // parameter without three values all end in Binding.DoNothing.
            if (values != null && values.Length == 3)
            {
                var getHeader = values[0] as GridViewColumnHeader;
                var getTreeListView = values[1] as TreeListView;
                var getBrushConverter = parameter as AlternationConverter;

                if (getHeader != null && getTreeListView != null
                    && getTreeListView.ActualWidth > 0.0
                    && getTreeListView.Columns != null
                    && getTreeListView.Columns.Contains(getHeader.Column)
                    && getBrushConverter != null
                    && getBrushConverter.Values != null
                    && getBrushConverter.Values.Count == 3)
                {
                    var firstBrush = getBrushConverter.Values[0] as Brush;
                    var secondBrush = getBrushConverter.Values[1] as Brush;
                    var thirdBrush = getBrushConverter.Values[2] as Brush;
                    Brush background = Brushes.Transparent;

                    // All three parameter values must be Brushes. If any is not, the method falls
                    // through to Binding.DoNothing without resizing anything.
                    if (firstBrush != null && secondBrush != null && thirdBrush != null)
                    {
                        // The fractions add up to 1.0 (0.08 + 0.1 + 0.12 + 0.48 + 0.1 + 0.12).
                        // With a view 1000 wide the columns are 80, 100, 120, 480, 100 and 120.
                        var widthUnit = 0.08 * getTreeListView.ActualWidth;
                        var widthCount = 0.1 * getTreeListView.ActualWidth;
                        var widthSecondCount = 0.12 * getTreeListView.ActualWidth;
                        var widthAge = 0.48 * getTreeListView.ActualWidth;
                        var widthdir = 0.1 * getTreeListView.ActualWidth;
                        var widthSecondDir = 0.12 * getTreeListView.ActualWidth;

                        // Index 6 or later matches no case, so its width stays and its header gets
                        // Transparent.
                        switch (getTreeListView.Columns.IndexOf(getHeader.Column))
                        {
                            case 0:
                                getHeader.Column.Width = widthUnit;
                                background = firstBrush;
                                break;
                            case 1:
                                getHeader.Column.Width = widthCount;
                                background = firstBrush;
                                break;
                            case 2:
                                getHeader.Column.Width = widthSecondCount;
                                background = secondBrush;
                                break;
                            case 3:
                                getHeader.Column.Width = widthAge;
                                background = thirdBrush;
                                break;
                            case 4:
                                getHeader.Column.Width = widthdir;
                                background = secondBrush;
                                break;
                            case 5:
                                getHeader.Column.Width = widthSecondDir;
                                background = thirdBrush;
                                break;
                        }

                        return background;
                    }
                }
            }

            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
