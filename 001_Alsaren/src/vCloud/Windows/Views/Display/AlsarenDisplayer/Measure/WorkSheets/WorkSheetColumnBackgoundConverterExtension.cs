/*
 * Sizes and shades the columns of a worksheet tree list that has a variable number of value
 * columns. It is a markup extension that hands out one cached multi-value converter. Convert needs
 * the column header and its TreeListView as the two bound values, and an AlternationConverter
 * parameter with three entries. Only entries 1 and 2 are read; the first column is always white.
 * On each evaluation it sets the header's column width from the list's actual width and returns a
 * brush, or Binding.DoNothing when the input does not fit.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Alsaren.Presentation.Controls.Primitives;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.WorkSheets
{
    public class WorkSheetColumnBackgoundConverterExtension : MarkupExtension, IMultiValueConverter
    {
        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            // Builds the converter on first request and returns the same static instance from then
            // on.
            return _converter ?? (_converter = new WorkSheetColumnBackgoundConverterExtension());
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly two bound values are expected; anything else returns DoNothing.
            if (values != null && values.Length == 2)
            {
                GridViewColumnHeader header = values[0] as GridViewColumnHeader;
                TreeListView treeListView = values[1] as TreeListView;
                AlternationConverter converter = parameter as AlternationConverter;
                // Nothing is sized until layout gives the list a positive ActualWidth; the
                // parameter still needs three values, though index 0 is not read.
                if (header != null && treeListView != null && treeListView.ActualWidth > 0.0 && treeListView.Columns != null && treeListView.Columns.Contains(header.Column) && converter != null && converter.Values != null && converter.Values.Count == 3)
                {
                    // Fixed to White instead of converter.Values[0], so this null check always
                    // passes and only the two alternating brushes can fail it.
                    Brush backBrush = Brushes.White;
                    Brush brush1 = converter.Values[1] as Brush;
                    Brush brush2 = converter.Values[2] as Brush;
                    if (backBrush != null && brush1 != null && brush2 != null)
                    {
                        double width1 = 0.18 * treeListView.ActualWidth;    // 名称的宽度
                        double width2 = 0.10 * treeListView.ActualWidth;    // 结果列的宽度
                        // Value columns split 72% evenly, for example ActualWidth 1000 with 7
                        // columns gives 720 / 5 = 144 each; with fewer than three columns this
                        // result is computed but never assigned, since index 0 is first and any
                        // other index is last.
                        double width3 = (0.72 * treeListView.ActualWidth) / (treeListView.Columns.Count - 2);   // 每个值的宽度

                        int columnIndex = treeListView.Columns.IndexOf(header.Column);

                        // The name column returns early with white, skipping the alternation
                        // below.
                        if (columnIndex == 0)
                        {
                            header.Column.Width = width1;
                            return backBrush;
                        }
                        else if (columnIndex == treeListView.Columns.Count - 1)
                        {
                            // The last column is sized separately but still falls through to the
                            // odd/even brush choice.
                            header.Column.Width = width2;
                        }
                        else
                        {
                            header.Column.Width = width3;
                        }

                        // Odd indices get brush1 and even ones brush2; with 7 columns, index 1
                        // gets brush1 and the last column, index 6, gets brush2.
                        if (columnIndex % 2 != 0)
                        {
                            return brush1;
                        }
                        return brush2;
                    }
                }
            }
            return System.Windows.Data.Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static WorkSheetColumnBackgoundConverterExtension _converter;

    }
}
