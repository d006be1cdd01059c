/*
 * Builds a fresh GridViewColumn set for the worksheet table on every conversion. The bound value
 * gives the number of measurement value columns, and the parameter is read as a bool edit flag.
 * The set holds a name column, then one column per value headed "1" to "n", then Statistic, Number
 * and Unit. Each column gets its own cell template selector, and the edit flag is passed to every
 * one except the name column. A single cached converter is handed out by ProvideValue.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.WorkSheets
{
    public class WorkSheetColumnsProviderConverterExtension : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            // Creates the converter on first use and returns that same static instance afterwards.
            return _converter ?? (_converter = new WorkSheetColumnsProviderConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Five value columns are used when the bound value is not a boxed int, including null.
            int count = 5;

            if (value is int)
            {
                count = (int)value;
            }

            // Convert.ToBoolean turns null into false and parses strings such as "True"; a string
            // it cannot parse throws FormatException.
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
                // Headers are one-based and culture-invariant, while the selector gets the
                // zero-based index i; a count of zero or less adds no value columns.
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
                CellTemplateSelector = new ResultCellTemplateSelector(isEdit, false, true),
            };
            column.Header = "Statistic";
            columns.Add(column);

            // Number
            column = new GridViewColumn
            {
                CellTemplateSelector = new ResultCellTemplateSelector(isEdit, false, false),
            };
            // Only this header goes through TranslateHelper; the others are fixed text.
            column.Header = TranslateHelper.Translate("Number");
            columns.Add(column);

            // Unit
            column = new GridViewColumn
            {
                Header = "Unit",
                CellTemplateSelector = new UnitCellTemplateSelector(isEdit)
            };
            columns.Add(column);

            // A count of 3 yields 7 columns: name, three values, Statistic, Number and Unit.
            return columns;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static WorkSheetColumnsProviderConverterExtension _converter;

    }
}
