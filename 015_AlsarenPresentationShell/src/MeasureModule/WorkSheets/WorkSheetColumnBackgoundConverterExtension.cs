/*
 * Shared multi-value converter, exposed as a markup extension, for header rows with a variable
 * number of columns. Given a header and its TreeListView, it gives the first column 18% of the
 * view's actual width and the last column 10%. The remaining 72% is split evenly among the columns
 * in between. The first column gets the first brush, and the others alternate the second and third
 * brushes by odd or even index. The brushes come from a three-value AlternationConverter
 * parameter.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    /// <summary>
    /// 转换列标题背景色和项目宽度
    /// </summary>
    public class WorkSheetColumnBackgoundConverterExtension : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Created on the first ProvideValue call, then shared by every XAML use.
        /// </summary>
        private static WorkSheetColumnBackgoundConverterExtension _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new WorkSheetColumnBackgoundConverterExtension());
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly two bound values are expected: the header, then the TreeListView. Any other
            // shape, an unmeasured view or a bad parameter returns Binding.DoNothing.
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
                        var nameWidth = 0.18 * getTreeListView.ActualWidth;
                        var resultsWidth = 0.1 * getTreeListView.ActualWidth;
                        // The share is divided by the count of middle columns. With 7 columns in a
                        // view 1000 wide, each middle column gets 720 / 5 = 144, the first gets
                        // 180 and the last gets 100.
                        var valuesWidth = 0.72 * getTreeListView.ActualWidth / (getTreeListView.Columns.Count - 2);
                        var index = getTreeListView.Columns.IndexOf(getHeader.Column);

                        // The first column returns early, so it never takes the alternating
                        // brushes below.
                        if (index == 0)
                        {
                            getHeader.Column.Width = nameWidth;
                            return firstBrush;
                        }
                        if (index == (getTreeListView.Columns.Count - 1))
                        {
                            getHeader.Column.Width = resultsWidth;
                        }
                        else
                        {
                            getHeader.Column.Width = valuesWidth;
                        }

                        // Odd indexes take the second brush and even ones the third. The last
                        // column also follows this rule by its index, after its width is set.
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
