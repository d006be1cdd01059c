/*
 * Builds a fresh GridViewColumn set for the OB items worksheet on every conversion. The bound
 * value sets how many measurement value columns appear, and the parameter is read as a bool edit
 * flag. The set holds a name column, then value columns headed "1" to "n", then Statistic, Unit,
 * GA and EDD. The edit flag reaches every cell template selector except the name column's. It also
 * decides whether the Statistic header is plain text or a template from application resources.
 * ProvideValue returns one cached converter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.WorkSheets
{
    public class WorkSheetOBItemsColumnsProviderConverterExtension : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            // Shared static converter, created the first time XAML requests it.
            return _converter ?? (_converter = new WorkSheetOBItemsColumnsProviderConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Three value columns are used when the bound value is not a boxed int.
            int count = 3;  // 测量结果个数

            if (value is int)
            {
                count = (int)value;
            }

            // A null parameter gives false (read-only); a string that is not a boolean throws
            // FormatException.
            bool isEdit = System.Convert.ToBoolean(parameter);

            GridViewColumnCollection columns = new GridViewColumnCollection();

            // Name
            GridViewColumn column = new GridViewColumn
            {
                Header = "MeasureName",
                CellTemplateSelector = new NameCellTemplateSelector(),
            };
            columns.Add(column);

            // Value
            for (int i = 0; i < count; i++)
            {
                // One-based invariant header text, while the selector receives the zero-based
                // index.
                string header = (i + 1).ToString(CultureInfo.InvariantCulture);
                column = new GridViewColumn
                {
                    Header = header,
                    CellTemplateSelector = new ValueCellTemplateSelector(isEdit, i),
                };
                columns.Add(column);
            }

            // Average
            column = new GridViewColumn
            {
                CellTemplateSelector = new ResultCellTemplateSelector(isEdit, true, false),
            };
            if (isEdit)
            {
                // In edit mode the header stays unset and is drawn from an application-level
                // template; FindResource throws if that key is missing, and a resource of another
                // type becomes null.
                column.HeaderTemplate = Application.Current.FindResource("WorkSheet.Header.Statistic.Template") as DataTemplate;
            }
            else
            {
                column.Header = "Statistic";
            }
            columns.Add(column);

            // Unit
            column = new GridViewColumn
            {
                Header = "Unit",
                CellTemplateSelector = new UnitCellTemplateSelector(isEdit)
            };
            columns.Add(column);

            // GA
            column = new GridViewColumn
            {
                Header = "GA",
                CellTemplateSelector = new GACellTemplateSelector(isEdit)
            };
            columns.Add(column);

            // EDD
            column = new GridViewColumn
            {
                Header = "EDD",
                CellTemplateSelector = new EDDCellTemplateSelector(isEdit)
            };
            columns.Add(column);

            // A count of 3 yields 8 columns: name, three values, Statistic, Unit, GA and EDD.
            return columns;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static WorkSheetOBItemsColumnsProviderConverterExtension _converter;
    }
}
