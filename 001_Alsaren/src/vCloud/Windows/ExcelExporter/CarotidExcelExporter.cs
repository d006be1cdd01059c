/*
 * Exports an array of models to one spreadsheet sheet by reflection, with each public property of
 * T as a column. The first row holds the translated property names, and each model then adds one
 * data row. Header and data rows walk the same property array in the same order, which keeps
 * columns aligned. Column widths come from ColWidthAttribute or default to 8. The rows and widths
 * go to ExcelBuilder, which creates the sheet and saves it to the given path.
 */
using System; 
using System.Collections.Generic; 
using System.Reflection; 
using System.Windows; 
using vCloud.Windows.Utilities; 
using Alsaren.IUS.Common.Utilities; 
using Alsaren.vCloud.Common.Client.Shared.Plugins.Statistics.Models;  

namespace vCloud.Windows.ExcelExporter 
{  
    internal class CarotidExcelExporter 
    {  
        /// <summary>
        /// Maps an exact runtime type to a cell factory; lookup uses value.GetType(), so a derived
        /// type never matches a base entry. Dates and ints become text cells rather than numeric
        /// ones.
        /// </summary>
        private static Dictionary<Type, Func<object, ExcelCell>> _createDic = new Dictionary<Type, Func<object, ExcelCell>>
        {  
            {  
                typeof(string), (value) => { return new StringCell((string) value); } 
            },  
            { 
                typeof(double), (value) => { return new DoubleCell((double) value); } 
            },  
            { 
                typeof(DateTime), (value) => { return new StringCell(((DateTime) value).ToString("yyyy-MM-dd HH:mm:ss")); }
            },  
            { 
                typeof(int), (value) => { return new StringCell(Convert.ToString(value)); } 
            },  
            { 
                typeof(bool), (value) => { return new BoolCell((bool) value); } 
            } 
        };  
        
        public static void Export<T>(T[] models, string savePath, string sheetName) 
        { 
            var builder = new ExcelBuilder(); 
            // Capacity is one header row plus one row per model.
            var rows = new List<IExcelRow>(models.Length + 1);
            var props = typeof(T).GetProperties();
            var headerRow = new ExcelRow();  
            
            rows.Add(headerRow); 
            var colWidth = new List<double?>();
            foreach (var prop in props) 
            {  
                var name = TranslateHelper.Translate(prop.Name); 
                // Drops one trailing ASCII or full-width colon, so a translation "Name:" becomes
                // the header "Name".
                if (name.EndsWith(":") || name.EndsWith("：")) 
                {
                    name = name.Substring(0, name.Length - 1); 
                }

                var width = 8; 
                // The search includes inherited attributes, and only the first one found sets the
                // width.
                var atts = prop.GetCustomAttributes(typeof(ColWidthAttribute), true); 
                if (atts.Length > 0)
                {  
                    var att = atts[0] as ColWidthAttribute;

                    if (att != null) width = att.Width;
                } 
                    
                // One width per property, in the same order as the header cells.
                colWidth.Add(width); 
                headerRow.Add(new StringCell(name)); 
            } 
            
            for (int i = 0; i < models.Length; i++) 
            {  
                var row = new ExcelRow(); 
                AddCell(row, props, models[i]); 
                rows.Add(row); 
            } 

            builder.CreateSheet(rows, sheetName, colWidth);
            builder.Save(savePath); 
        } 
        
        /// <summary>
        /// Adds one cell per property in array order; the caller must pass the array used for the
        /// header row, or cells shift under the wrong headings.
        /// </summary>
        private static void AddCell<T>(ExcelRow row, PropertyInfo[] infos, T model) 
        { 
            foreach (var info in infos) 
            {  
                var value = info.GetValue(model, null);
                // A null value gets typeof(object), which has no entry, so null properties and any
                // type not in the table get a plain text cell.
                var type = value?.GetType() ?? typeof(object);
                if (_createDic.ContainsKey(type)) 
                {  
                    row.Add(_createDic[type](value));
                } 
                else
                {
                    row.Add(new StringCell(Convert.ToString(value)));
                }
            } 
        } 
    } 
}
