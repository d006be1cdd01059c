/*
 * Builds a new GridViewColumnCollection for the OB items worksheet from a value count, through one
 * shared converter obtained in XAML. Columns are added in a fixed order: name, one numbered column
 * per value, statistic, unit, GA and, when the SupportEDD product setting reads 1, EDD. A count of
 * n therefore yields n + 5 columns with EDD and n + 4 without. The boolean converter parameter
 * puts every cell template selector except the name one, and the statistic header, into edit mode.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.Infrastructure;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    /// <summary>
    /// 把子类别判图数量转换成TreeView/ListView控件的Columns属性
    /// </summary>
    public class WorkSheetOBItemsColumnsProviderConverterExtension : MarkupExtension,IValueConverter
    {
        /// <summary>
        /// Created on the first ProvideValue call and shared afterwards. Each conversion still
        /// returns a new collection.
        /// </summary>
        private static WorkSheetOBItemsColumnsProviderConverterExtension _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new WorkSheetOBItemsColumnsProviderConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Without a boxed int value, including null, three value columns are built.
            var number = 3;
            if (value is int)
            {
                number = (int)value;
            }

            // Convert.ToBoolean gives false for null and true for a string such as "True". An
            // unparseable string throws.
            var editMode = System.Convert.ToBoolean(parameter);

            //添加项目标题
            var columns = new GridViewColumnCollection();
            var column = new GridViewColumn { Header = "MeasureName", CellTemplateSelector = new NameCellTemplateSelector() };
            columns.Add(column);

            //添加数值列
            for (var i = 0; i < number; i++)
            {
                // Headers are 1-based and culture-invariant, while each value selector gets the
                // 0-based index.
                var header = (i + 1).ToString(CultureInfo.InvariantCulture);
                column = new GridViewColumn { Header = header, CellTemplateSelector = new ValueCellTemplateSelector(editMode, i) };
                columns.Add(column);
            }

            //添加判图结果
            column = new GridViewColumn { CellTemplateSelector = new ResultCellTemplateSelector(editMode) };
            if (editMode)
            {
                // The edit-mode header is looked up in application resources, and FindResource
                // throws if the key is missing.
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

            //添加孕周信息
            column = new GridViewColumn { Header = "GA", CellTemplateSelector = new GACellTemplateSelector(editMode) };
            columns.Add(column);

            //添加EDD信息

            if (ResourceManager.GetValue<int>("Product-GeneralSpecification", "SupportEDD", 1) == 1)
            {
                // Added only when the setting reads 1, so any other value leaves the row one
                // column shorter. The background converter reads the same setting to choose its
                // trailing-column layout.
                column = new GridViewColumn { Header = "EDD", CellTemplateSelector = new EDDCellTemplateSelector(editMode) };
                columns.Add(column);
            }

            return columns;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
