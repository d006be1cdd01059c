/*
 * Builds a fresh GridViewColumnCollection for a worksheet view from a value count, through one
 * shared converter obtained in XAML. The columns come in a fixed order: a name column, one
 * numbered column per value, a statistic column and a unit column. A count of n therefore yields n
 * + 3 columns, which is the layout the background converter sizes. The converter parameter, read
 * as a boolean, switches the cell template selectors and the statistic header into edit mode.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    /// <summary>
    /// 把子类别判图数量转换成TreeView/ListView控件的Columns属性
    /// </summary>
    public class WorkSheetColumnsProviderConverterExtension : MarkupExtension,IValueConverter
    {
        /// <summary>
        /// Created on the first ProvideValue call and reused by later XAML uses. Each Convert call
        /// still returns a new collection.
        /// </summary>
        private static WorkSheetColumnsProviderConverterExtension _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new WorkSheetColumnsProviderConverterExtension());
        }
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any bound value that is not a boxed int, including null, falls back to five value
            // columns.
            var number = 5;
            if (value is int)
            {
                number = (int)value;
            }

            // Convert.ToBoolean turns null into false and a string such as "True" into true. A
            // string it cannot parse throws.
            var editMode = System.Convert.ToBoolean(parameter);

            //添加项目标题
            var columns = new GridViewColumnCollection();
            var column = new GridViewColumn { Header = "MeasureName", CellTemplateSelector = new NameCellTemplateSelector() };
            columns.Add(column);

            //添加数值列
            for (var i = 0; i < number; i++)
            {
                // Headers are 1-based and culture-invariant, while each value selector receives
                // the 0-based index i. For i = 0 the header is "1".
                var header = (i + 1).ToString(CultureInfo.InvariantCulture);
                column = new GridViewColumn { Header = header, CellTemplateSelector = new ValueCellTemplateSelector(editMode, i) };
                columns.Add(column);
            }

            //添加判图结果
            column = new GridViewColumn { CellTemplateSelector = new ResultCellTemplateSelector(editMode) };
            if (editMode)
            {
                // In edit mode the header comes from an application-level resource, and
                // FindResource throws if the key is missing. Outside edit mode a plain text header
                // is used.
                column.HeaderTemplate = Application.Current.FindResource("WorkSheet.Header.Statistic.Template") as DataTemplate;
            }
            else
            {
                column.Header = "Statistic";
            }
            columns.Add(column);

            //添加单位
            column = new GridViewColumn { Header = "Unit", CellTemplateSelector = new UnitCellTemplateSelector(editMode) };
            columns.Add(column);

            return columns;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
