/*
 * Sizes and colours the six columns of the OB info table through a multi-binding. It is a markup
 * extension that hands out one cached converter instance. Convert needs a GridViewColumnHeader and
 * its TreeListView among three bound values, plus an AlternationConverter parameter holding three
 * brushes. On each evaluation it sets that header's column width to a fixed share of the list's
 * actual width and returns the brush assigned to the column's position. Input that does not fit
 * returns Binding.DoNothing, so the bound property keeps its current value.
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
    public class OBInfoColumnBackgoundConverterExtension : MarkupExtension, IMultiValueConverter
    {
        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            // Creates the converter the first time any XAML use asks for it and returns that same
            // static instance afterwards.
            return _converter ?? (_converter = new OBInfoColumnBackgoundConverterExtension());
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly three bound values are required; any other count, or null, falls through to
            // DoNothing.
            if (values != null && values.Length == 3)
            {
                GridViewColumnHeader header = values[0] as GridViewColumnHeader;
                TreeListView treeListView = values[1] as TreeListView;
                AlternationConverter converter = parameter as AlternationConverter;
                // ActualWidth is 0 before layout, so nothing is resized until the list has been
                // measured; the header must belong to this list's Columns, and the parameter must
                // carry exactly three values.
                if (header != null && treeListView != null && treeListView.ActualWidth > 0.0 && treeListView.Columns != null && treeListView.Columns.Contains(header.Column) && converter != null && converter.Values != null && converter.Values.Count == 3)
                {
                    Brush backBrush = converter.Values[0] as Brush;
                    Brush brush1 = converter.Values[1] as Brush;
                    Brush brush2 = converter.Values[2] as Brush;

                    // Kept for column indices above 5, which get no width change and a transparent
                    // background.
                    Brush returnBrush = Brushes.Transparent;

                    // If any of the three parameter values is not a Brush, the method ends with
                    // DoNothing instead.
                    if (backBrush != null && brush1 != null && brush2 != null)
                    {
                        // The six shares add up to exactly 1.0, so the columns fill the list; for
                        // ActualWidth 1000 they come to 80, 100, 120, 480, 100 and 120.
                        double width1 = 0.08 * treeListView.ActualWidth;   // name的宽度
                        double width2 = 0.10 * treeListView.ActualWidth;   // statistic的宽度
                        double width3 = 0.12 * treeListView.ActualWidth;   // histgram的宽度
                        double width4 = 0.48 * treeListView.ActualWidth;   // value的宽度
                        double width5 = 0.10 * treeListView.ActualWidth;   // unit的宽度
                        double width6 = 0.12 * treeListView.ActualWidth;   // edit 的宽度

                        // 因为OBInfo表的特殊性，故列出如下判断
                        int columnIndex = treeListView.Columns.IndexOf(header.Column);
                        // Columns 0 and 1 get the back brush, columns 2 and 4 get brush1, and
                        // columns 3 and 5 get brush2.
                        switch (columnIndex)
                        {
                            case 0:
                                // Width is set as a side effect of converting, so it is recomputed
                                // every time the binding re-evaluates, such as after the list
                                // resizes.
                                header.Column.Width = width1;
                                returnBrush = backBrush;
                                break;
                            case 1:
                                header.Column.Width = width2;
                                returnBrush = backBrush;
                                break;
                            case 2:
                                header.Column.Width = width3;
                                returnBrush = brush1;
                                break;
                            case 3:
                                header.Column.Width = width4;
                                returnBrush = brush2;
                                break;
                            case 4:
                                header.Column.Width = width5;
                                returnBrush = brush1;
                                break;
                            case 5:
                                header.Column.Width = width6;
                                returnBrush = brush2;
                                break;
                            default:
                                break;
                        }

                        return returnBrush;
                    }
                }
            }
            // DoNothing tells WPF to leave the target property unchanged rather than apply a
            // default.
            return System.Windows.Data.Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The binding is meant to be one-way only; converting back throws.
            throw new NotImplementedException();
        }

        private static OBInfoColumnBackgoundConverterExtension _converter;

    }
}
