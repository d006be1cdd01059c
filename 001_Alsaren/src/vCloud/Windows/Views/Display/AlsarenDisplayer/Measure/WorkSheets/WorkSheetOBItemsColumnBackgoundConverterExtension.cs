/*
 * Supplies a shared multi-value converter to XAML that takes a grid column header and its
 * TreeListView, sizes that header's column as a fixed share of the view's width, and returns the
 * header's background brush. The brushes come from an AlternationConverter passed as the converter
 * parameter, and input of any other shape leaves the target unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Alsaren.Presentation.Controls.Primitives;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.WorkSheets
{
    /// <summary>
    /// 转换器，用于处理夹层手术条目与其他条目混合显示样式的背景
    /// </summary>
    public class WorkSheetOBItemsColumnBackgoundConverterExtension : MarkupExtension, IMultiValueConverter
    {
        private static WorkSheetOBItemsColumnBackgoundConverterExtension _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Creates one static instance on first use and returns it from every markup use, so
            // all bindings share one converter, which keeps no per-use state.
            return _converter ?? (_converter = new WorkSheetOBItemsColumnBackgoundConverterExtension());
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values != null && values.Length == 2)
            {
                GridViewColumnHeader h = values[0] as GridViewColumnHeader;
                TreeListView treeview = values[1] as TreeListView;
                AlternationConverter bk_converter = parameter as AlternationConverter;

                // Every operand must be present, the view must have a positive laid-out width, and
                // the header's column must belong to this view.
                if (h != null && treeview != null && treeview.ActualWidth > 0 && treeview.Columns != null && treeview.Columns.Contains(h.Column) && bk_converter != null)
                {
                    // 设置column的宽度
                    if (bk_converter.Values != null && bk_converter.Values.Count == 3)
                    {
                        // The parameter must hold exactly three brushes: the first for column 0,
                        // the second for odd indexes, the third for even indexes after 0.
                        Brush oddbrush = bk_converter.Values[0] as Brush;
						Brush yesbrush = bk_converter.Values[1] as Brush;
						Brush nobrush = bk_converter.Values[2] as Brush;
						if (oddbrush != null && yesbrush != null && nobrush != null) {
                            double ActualWidth = 0.18 * treeview.ActualWidth;
                            double ActualWidth1 = 0.14 * treeview.ActualWidth;
                            double ActualWidth2 = 0.1 * treeview.ActualWidth;
                            double ActualWidth3 = 0.12 * treeview.ActualWidth;
                            double ActualWidth4 = 0.06 * treeview.ActualWidth;
                            // The named shares add up to 60 percent of the width, and the other 40
                            // percent is split evenly over the columns between the first and the
                            // last four; for a 1000-wide view with 7 columns, each middle column
                            // gets 400 / 2 = 200.
                            double alias = (0.4 * treeview.ActualWidth) / (treeview.Columns.Count - 5);
                            int index = treeview.Columns.IndexOf(h.Column);
                            if (index == 0)
                            {
                                h.Column.Width = ActualWidth;
                                return oddbrush;
                            }
                            
                            // Checks run from the last column inward, so with fewer than five
                            // columns the first matching check wins; with exactly five, every
                            // index matches a named case and the even split is never used.
                            if (index == treeview.Columns.Count - 1)
                            {
                                h.Column.Width = ActualWidth3;
                            }
                            else if (index == treeview.Columns.Count - 2)
                            {
                                h.Column.Width = ActualWidth2;
                            }
                            else if (index == treeview.Columns.Count - 3)
                            {
                                h.Column.Width = ActualWidth4;
                            }
                            else if (index == treeview.Columns.Count - 4)
                            {
                                h.Column.Width = ActualWidth1;
                            }
                            else
                            {
                                h.Column.Width = alias;
                            }
                            
                            // In the 7-column example, index 1 gets the second brush and index 2
                            // the third, so headers alternate after the fixed first one.
                            if (index % 2 != 0)
                            {
                                return yesbrush;
                            }

                            return nobrush;
                        }
                    }
                }
            }

            // Binding.DoNothing keeps the header's current background instead of clearing it.
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
