/*
 * Provides one shared multi-value converter, through XAML, that sizes the two columns of a
 * TreeListView and colours their headers. Given a column header and the TreeListView holding it,
 * it gives the first column 18% and the second 82% of the view's actual width. It returns the
 * first or second brush from an AlternationConverter supplied as the parameter. Column widths are
 * set as a side effect of evaluating the header background.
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
    public class OBBPSInfoEidtColumnBackgoundConverterExtension : MarkupExtension, IMultiValueConverter
    { 
        /// <summary>
        /// The first ProvideValue call creates this instance, and every XAML use after that
        /// receives the same object.
        /// </summary>
        private static OBBPSInfoEidtColumnBackgoundConverterExtension _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new OBBPSInfoEidtColumnBackgoundConverterExtension());
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly three bound values are expected, with the header first and the TreeListView
            // second. Any other count returns Binding.DoNothing and leaves the target value as it
            // is.
            if (values != null && values.Length == 3)
            {
                var getHeader = values[0] as GridViewColumnHeader;
                var getTreeListView = values[1] as TreeListView;
                var getBrushConverter = parameter as AlternationConverter;

                // The parameter must carry exactly three values, all of them Brushes (checked
                // below), even for this two-column layout. Failing any condition returns
                // Binding.DoNothing.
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

                    if (firstBrush != null && secondBrush != null && thirdBrush != null)
                    {
                        // For a view 400 wide the columns become 72 and 328, which fills the width
                        // exactly.
                        var widthButton = 0.18 * getTreeListView.ActualWidth;
                        var widthCombo = 0.82 * getTreeListView.ActualWidth;

                        // Indexes other than 0 and 1 keep their current width and get a
                        // Transparent background.
                        switch (getTreeListView.Columns.IndexOf(getHeader.Column))
                        {
                            case 0:
                                getHeader.Column.Width = widthButton;
                                background = firstBrush;
                                break;
                            case 1:
                                getHeader.Column.Width = widthCombo;
                                background = secondBrush;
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
