/*
 * Writes configuration sections as JSON-like text by hand with a StringBuilder, indenting four
 * spaces per level. Each writer ends every entry with a comma. The enclosing writer then removes
 * the last comma in its own builder, so only the final entry of each block loses its comma. The
 * layout is chosen by each value's exact runtime type: range and source values become nested
 * objects, lists of parameters become arrays of objects, and numbers, bools and other values
 * become single lines.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Alsaren.IUS.Common.ConfigModel.Serializable.Interface;
using Alsaren.IUS.Common.ConfigModel.Serializable.ParademeterModels;

namespace Alsaren.IUS.Common.Utilities.ConfigHelper
{
    public class FormatSerializableParameter
    {
        /// <summary>
        /// One indent unit; each nesting level adds another copy to fillStr.
        /// </summary>
        private readonly string _emptyStr;
        public FormatSerializableParameter()
        {
            _emptyStr = "    ";
        }
        public string WriteSectionsFormat(List<ISerializableParameterSection> sections)
        {
            if (sections == null)
            {
                throw new ArgumentNullException("sections");
            }

            var builder = new StringBuilder();
            builder.AppendLine("{");
            foreach (var section in sections)
            {
                // Sections must be SerializableParameterSection; any other
                // ISerializableParameterSection throws InvalidCastException here.
                var content = WriteSectionFormat((SerializableParameterSection)section, _emptyStr);
                builder.Append(content);
            }
            // Drops the comma after the last section; with an empty list there is no comma and
            // LastIndexOf returns -1, so nothing is removed.
            var lastComma = builder.ToString().LastIndexOf(',');
            if (lastComma >= 0)
            {
                builder.Remove(lastComma, 1);
            }
            builder.AppendLine("}");
            return builder.ToString();

        }

        private string WriteSectionFormat(SerializableParameterSection section, string fillStr)
        {

            if (section == null)
            {
                throw new ArgumentNullException("section");
            }
            var builder = new StringBuilder();
            // With fillStr equal to one unit, a section named ConnectInfo opens as four spaces,
            // "ConnectInfo": { on its own line.
            builder.AppendLine($"{_emptyStr}\"{section.Name}\": {{");
            foreach (var parameter in section.Parameters)
            {
                if (parameter != null)
                {
                    // Parameters are indented two units, one level deeper than the section header;
                    // null entries are left out.
                    builder.AppendLine(WriteParameterFormat(parameter, fillStr + _emptyStr));
                }
            }
            //last , 
            var lastComma = builder.ToString().LastIndexOf(',');
            if (lastComma >= 0)
            {
                builder.Remove(lastComma, 1);
            }

            // The trailing comma lets each section be followed by another; WriteSectionsFormat
            // removes the comma after the last section.
            builder.AppendLine($"{fillStr}}},");

            return builder.ToString();

        }

       

        private string WriteParameterFormat(ISerializableParameter parameter, string fillStr)
        {
            string content;
            var builder = new StringBuilder();
          

            // Exact type checks are used, so subclasses of these value types fall through to the
            // scalar branch.
            if (parameter.Value.GetType() == typeof(LongRangeValue)|| parameter.Value.GetType()==typeof(IntRangeValue))
            {
                var rangeValue = RangeValueFormatString(parameter.Value, fillStr + _emptyStr);

                builder.AppendLine($"{fillStr}\"{parameter.Name}\": {{");
                builder.Append(rangeValue);
                // No newline is added after the closing brace because WriteSectionFormat writes
                // the result with AppendLine.
                builder.Append($"{fillStr}}},");
                content = builder.ToString();
            }
            else if (parameter.Value.GetType() == typeof(SourceValue))
            {
                var source = SourceValueFormatString(parameter.Value, fillStr + _emptyStr);
                builder.AppendLine($"{fillStr}\"{parameter.Name}\": {{");
                builder.Append(source);
                builder.Append($"{fillStr}}},");
                content = builder.ToString();
            }
            else if (parameter.Value.GetType() == typeof(List<ISerializableParameter>))
            {
                var value = ParameterFormatString((List<ISerializableParameter>)parameter.Value, fillStr + _emptyStr);
                builder.AppendLine($"{fillStr}\"{parameter.Name}\": [");
                builder.Append(value);
                builder.Append($"{fillStr}],");
                content = builder.ToString();
            }
            else
            {
                switch (parameter.Value)
                {
                    case int _:
                    case long _:
                        // Numbers are written without quotes so they read back as numbers.
                        content = $"{fillStr}\"{parameter.Name}\": {parameter.Value},";
                        break;
                    case bool _:
                        // bool.ToString gives True or False; lowercasing turns this into the JSON
                        // literals true and false.
                        content = $"{fillStr}\"{parameter.Name}\": {parameter.Value.ToString().ToLower()},";
                        break;
                    default:
                        // Any other value, strings included, is written in quotes using its
                        // ToString text.
                        content = $"{fillStr}\"{parameter.Name}\": \"{parameter.Value}\",";
                        break;
                }
            }
            return content;
        }
        private string ParameterFormatString(List<ISerializableParameter> parameter,string fillStr)
        {
            var builder=new StringBuilder();
            foreach (var item in parameter)
            {
                // Each list entry's Value must be a List<SerializableParameter>, or the cast
                // throws InvalidCastException; each entry becomes one object in the array.
                var value = ListParameterFormatString((List< SerializableParameter>)item.Value, fillStr + _emptyStr);
                builder.AppendLine($"{fillStr}{{");
                builder.Append(value);
                builder.AppendLine($"{fillStr}}},");
            }
            // Any appended entry makes the length greater than 1. The last comma is then the one
            // after the final closing brace, because the inner commas were already removed.
            if (builder.Length>1)
            {
                builder.Remove(builder.ToString().LastIndexOf(','), 1);
            }
            return builder.ToString();
        }

        private string ListParameterFormatString( List<SerializableParameter> items,string fillStr)
        {
            var builder = new StringBuilder();
            foreach (var item in items)
            {
                // Entries with no name or value are skipped; if every entry is skipped there is
                // no comma and nothing is removed below.
                if (item.Name==null||item.Value==null)
                {
                    continue;
                }
                var value = $"{fillStr}\"{item.Name}\": \"{item.Value}\",";
                builder.AppendLine(value);
                
            }
            var lastComma = builder.ToString().LastIndexOf(',');
            if (lastComma >= 0)
            {
                builder.Remove(lastComma, 1);
            }
            return builder.ToString();
        }

        private string RangeValueFormatString(Object range,string fillStr)
        {
            // Writes every public property as an unquoted name and value pair, for example
            // "MinValue": 1. Their order follows what GetProperties returns.
            var properties = range.GetType().GetProperties();
            var builder  = new StringBuilder();
            foreach (var property in properties)
            {
                var value = property.GetValue(range, null);
                builder.AppendLine($"{fillStr}\"{property.Name}\": {value},");
            }

            // Expects at least one property. With none, LastIndexOf gives -1 and Remove throws
            // ArgumentOutOfRangeException.
            builder.Remove(builder.ToString().LastIndexOf(','), 1);
            return builder.ToString();
        }

        private string SourceValueFormatString(Object source, string fillStr)
        {
            var properties = source.GetType().GetProperties();
            var builder = new StringBuilder();
            foreach (var property in properties)
            {
                var value = property.GetValue(source, null);
                // Only a property whose value is exactly List<object> becomes an array, with each
                // item quoted through ToString. Other values become quoted strings.
                if (value.GetType() == typeof(List<Object>))
                {
                    builder.AppendLine($"{fillStr}\"{property.Name}\": [");
                    foreach (var item in (List<Object>)value)
                    {
                        builder.AppendLine($"{fillStr + _emptyStr}\"{item}\",");
                    }
                    // Removes the comma after the last array item; the comma written after the
                    // closing bracket stays unless this is the last property.
                    builder.Remove(builder.ToString().LastIndexOf(','), 1);
                    builder.AppendLine($"{fillStr}],");
                }
                else
                {
                    builder.AppendLine($"{fillStr}\"{property.Name}\": \"{value}\",");
                }
               
            }
            builder.Remove(builder.ToString().LastIndexOf(','), 1);
            
            return builder.ToString();
        }
    }
}
