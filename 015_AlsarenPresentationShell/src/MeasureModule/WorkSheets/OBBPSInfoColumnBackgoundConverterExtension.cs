/*
 * Hands out one shared multi-value converter, through XAML, for the header row of a three-column
 * TreeListView. Each conversion takes a column header and its TreeListView. It sets that header's
 * column to a fixed share of the view's actual width. It then returns one of three brushes taken
 * from an AlternationConverter passed as the converter parameter. Sizing is a side effect of
 * computing the header background, so widths follow the view only when the binding re-evaluates.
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
    public class OBBPSInfoColumnBackgoundConverterExtension : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// The first ProvideValue call creates this instance and every later XAML use gets the same
        /// one. The converter keeps no per-use state, so sharing it does not mix results between
        /// headers.
        /// </summary>
        private static OBBPSInfoColumnBackgoundConverterExtension _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new OBBPSInfoColumnBackgoundConverterExtension());
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding must supply exactly three values, with the header first and the
            // TreeListView second. Any other count returns Binding.DoNothing, which leaves the
            // current background unchanged. The same happens for a missing header, a column not in
            // the view, an unmeasured view (ActualWidth 0), or a parameter without exactly three
            // values.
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
                    // Transparent is what a column index outside 0 to 2 ends up returning, because
                    // no switch case overwrites it.
                    Brush background = Brushes.Transparent;

                    if (firstBrush != null && secondBrush != null && thirdBrush != null)
                    {
                        // The shares add up to 1.0 (0.18 + 0.20 + 0.62). For a view 500 wide the
                        // columns become 90, 100 and 310.
                        var widthUnit = 0.18 * getTreeListView.ActualWidth;
                        var widthCount = 0.20 * getTreeListView.ActualWidth;
                        var widthDir = 0.62 * getTreeListView.ActualWidth;

                        // A column at index 3 or higher matches no case, so it keeps its width and
                        // gets the Transparent background.
                        switch (getTreeListView.Columns.IndexOf(getHeader.Column))
                        {
                            case 0:
                                getHeader.Column.Width = widthUnit;
                                background = firstBrush;
                                break;
                            case 1:
                                getHeader.Column.Width = widthCount;
                                background = secondBrush;
                                break;
                            case 2:
                                getHeader.Column.Width = widthDir;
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
            // Converting back throws, so bindings using this converter must only flow from source
            // to target.
            throw new NotImplementedException();
        }
    }
}
