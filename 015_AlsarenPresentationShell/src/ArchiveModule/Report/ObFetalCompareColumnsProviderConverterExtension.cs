/*
 * Turns a list of fetus numbers into the column set of a comparison grid. It builds one name
 * column, then one value column per fetus in list order, then a unit column, each with its own
 * cell template selector. XAML uses it as a markup extension that hands out one shared converter,
 * and conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.Infrastructure.Collections;
using System.Windows.Controls;
using Alsaren.Presentation.Shell.MeasureModule.WorkSheets;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Presentation.Shell.ArchiveModule.Report
{
    public class ObFetalCompareColumnsProviderConverterExtension : MarkupExtension, IValueConverter
    {
        override public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Created on first use and cached in a static field, so every XAML usage gets the same
            // instance; Convert keeps no instance state.
            return _converter ?? (_converter = new ObFetalCompareColumnsProviderConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null, or any value that is not an IReadableList<int>, gives back an empty collection
            // rather than an error.
            IReadableList<int> fetuslis = value as IReadableList<int>;
            GridViewColumnCollection cols = new GridViewColumnCollection();
            if(fetuslis != null)
            {
                GridViewColumn col =  new System.Windows.Controls.GridViewColumn()
                {
                    Header = "MeasureName",
                    CellTemplateSelector = new NameCellTemplateSelector()
                };
                cols.Add(col);
                // For a list {1, 2} this yields four columns: MeasureName, the two fetus columns,
                // then Unit.
                foreach (var fetus in fetuslis)
                {
                    string desc = FetusNode.ParseFetusDescription(fetus, true, true);
                    col =  new System.Windows.Controls.GridViewColumn()
                    {
                        Header = desc,
                        CellTemplateSelector = new ValueCellTemplateSelector(false,fetus)
                    };
                    cols.Add(col);
                }

                col =  new System.Windows.Controls.GridViewColumn()
                {
                    Header = "Unit",
                    CellTemplateSelector = new UnitCellTemplateSelector(false)
                };
                cols.Add(col);
            }

            return cols;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotSupportedException();
        }

        private static ObFetalCompareColumnsProviderConverterExtension _converter = null;

    }
}
