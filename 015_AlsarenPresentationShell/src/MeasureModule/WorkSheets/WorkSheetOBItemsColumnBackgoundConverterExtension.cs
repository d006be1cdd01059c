/*
 * Shared multi-value converter, obtained as a markup extension, that sizes and colours the header
 * row of an OB items TreeListView. Widths depend on the SupportEDD product setting read from
 * ResourceManager. When it reads 0, the row is sized with three fixed trailing columns. Otherwise
 * it is sized with four fixed trailing columns, and the value columns between the first and the
 * trailing ones share what is left. The first column gets the first brush, and the others
 * alternate the second and third brushes by index parity. The brushes come from a three-value
 * AlternationConverter passed as the parameter.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    /// <summary>
    /// OB项目列表的列标题背景色和项目宽度转换器
    /// </summary>
    public class WorkSheetOBItemsColumnBackgoundConverterExtension : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// The first ProvideValue call creates this instance, and every later XAML use shares it.
        /// </summary>
        private static WorkSheetOBItemsColumnBackgoundConverterExtension _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new WorkSheetOBItemsColumnBackgoundConverterExtension());
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Two bound values are expected: the header, then the TreeListView. Other inputs, zero
            // ActualWidth or a parameter without three values return Binding.DoNothing.
            if (values != null && values.Length == 2)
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

                    if (firstBrush != null && secondBrush != null && thirdBrush != null)
                    {
                        // In the four-trailing-column layout, 0.18 + 0.14 + 0.1 + 0.12 + 0.06 plus
                        // the 0.40 spread over the value columns make 1.0.
                        var nameWidth = 0.18 * getTreeListView.ActualWidth;
                        var gaWidth = 0.14 * getTreeListView.ActualWidth;
                        var eddWidth = 0.1 * getTreeListView.ActualWidth;
                        var resultWidth = 0.12 * getTreeListView.ActualWidth;
                        var unitWidth = 0.06 * getTreeListView.ActualWidth;

                        // Count - 5 is the number of columns left after the first and the four
                        // trailing ones. With 8 columns and width 1000, each of the 3 value
                        // columns gets 400 / 3 ≈ 133.3.
                        var valueWidth = 0.40 * getTreeListView.ActualWidth / (getTreeListView.Columns.Count - 5);
                        var index = getTreeListView.Columns.IndexOf(getHeader.Column);

                        if (index == 0)
                        {
                            getHeader.Column.Width = nameWidth;
                            return firstBrush;
                        }
                        // Trailing columns are matched from the end of the row, so the layout
                        // holds for any number of value columns. With width 1000 the last four get
                        // 120, 100, 60 and 140.
                        if (index == (getTreeListView.Columns.Count - 1))
                        {
                            getHeader.Column.Width = resultWidth;
                        }
                        else if (index == (getTreeListView.Columns.Count - 2))
                        {
                            getHeader.Column.Width = eddWidth;
                        }
                        else if (index == (getTreeListView.Columns.Count - 3))
                        {
                            getHeader.Column.Width = unitWidth;
                        }
                        else if (index == (getTreeListView.Columns.Count - 4))
                        {
                            getHeader.Column.Width = gaWidth;
                        }
                        else
                        {
                            getHeader.Column.Width = valueWidth;
                        }

                        // When the setting reads 0, the widths set above are overwritten with the
                        // three-trailing-column layout. The last three columns get 100, 60 and 140
                        // of a 1000 width, and the 0.52 share is split over Count - 4 value
                        // columns. With 7 columns that is 520 / 3 ≈ 173.3 each.
                        if (ResourceManager.GetValue<int>("Product-GeneralSpecification", "SupportEDD", 1) == 0)
                        {
                            valueWidth = 0.52 * getTreeListView.ActualWidth / (getTreeListView.Columns.Count - 4);
                            if (index == 0)
                            {
                                getHeader.Column.Width = nameWidth;
                                return firstBrush;
                            }
                            if (index == (getTreeListView.Columns.Count - 1))
                            {
                                getHeader.Column.Width = eddWidth;
                            }
                            else if (index == (getTreeListView.Columns.Count - 2))
                            {
                                getHeader.Column.Width = unitWidth;
                            }
                            else if (index == (getTreeListView.Columns.Count - 3))
                            {
                                getHeader.Column.Width = gaWidth;
                            }
                            else
                            {
                                getHeader.Column.Width = valueWidth;
                            }
                        }

                        // Odd indexes take the second brush and even ones the third. This includes
                        // the trailing columns, whatever their width.
                        if (index % 2 != 0)
                        {
                            return secondBrush;
                        }
                        return thirdBrush;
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
