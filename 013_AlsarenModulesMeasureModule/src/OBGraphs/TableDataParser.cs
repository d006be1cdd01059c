/*
 * Reads an obstetric table XML file into an OBTable. Parse takes the Table root's attributes
 * (column names in ValuePattern, display names in TableFormat, units in TableUnit, plus type,
 * ranges, template, tool type and step). It then splits the Data element's text into
 * colon-separated records with a regex built from the column count. Each record becomes a row
 * keyed by its MEAS column, with the other columns as FloatValue entries. Any exception or
 * malformed data is logged, and OBTable.Empty is returned instead.
 */
using System.Text;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml;

    internal class TableDataParser
    {
        /// <summary>
        /// OBTable also uses this to turn day values into weeks.
        /// </summary>
        public const int DaysOfWeek = 7;

        /// <summary>
        /// One field: any run of digits, spaces, '|', '.' and '+', so both plain numbers and
        /// week+day values such as 20+3 match.
        /// </summary>
        private const string PartPattern = "[0-9 | . | +]*";

        /// <summary>
        /// Reads a field as a float; a week+day value becomes a count of days. Example: "20+3"
        /// gives 20 * 7 + 3 = 143.
        /// </summary>
        private static float StringToFloat(string valueRepresentation)
        {
            if (valueRepresentation.Contains('+'))
            {
                var strings = valueRepresentation.Split(new[] { '+' }, StringSplitOptions.RemoveEmptyEntries);

                float result = float.Parse(strings[0], CultureInfo.InvariantCulture) * 7 + Int32.Parse(strings[1]);
                return result;
            }
            else
            {
                var result = float.Parse(valueRepresentation, CultureInfo.InvariantCulture);
                return result;
            }
        }

        /// <summary>
        /// Splits a colon list into doubles and drops empty parts; "10:20:30" gives 10, 20 and 30.
        /// </summary>
        private static List<double> StringToDoubleList(string valueRepresentation)
        {
            var result = valueRepresentation.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => Double.Parse(x,CultureInfo.InvariantCulture)).ToList();
            return result;
        }

        /// <summary>
        /// Case-insensitive enum lookup; an unknown name throws ArgumentException, which Parse
        /// catches. By default DAY_OF_YEAR is mapped to day, so OBTable can convert row entries to
        /// weeks.
        /// </summary>
        private static Unit StringToUnit(string unitRepresentation, bool convertWeekDay = true)
        {
            var result = (Unit)Enum.Parse(typeof(Unit), unitRepresentation, true);
            if (convertWeekDay)
            {
                if (result == Unit.DAY_OF_YEAR)
                {
                    result = Unit.day;
                }
            }

            return result;
        }

        public static OBTable Parse(string tablePath)
        {
            try
            {
                // Parse file.
                var doc = new XmlDocument();
                // With no resolver, the loader does not fetch external DTDs or entities referenced
                // by the file.
                doc.XmlResolver = null;
                doc.Load(tablePath);

                // Evaluate node.
                var tableAttr = doc.SelectSingleNode("Table");
                if (tableAttr == null || tableAttr.Attributes== null)
                {
                    throw new InvalidOperationException("Invalid ob table file.");
                }

                var tableName = tableAttr.Attributes["TableName"];
                var strTableName = string.Empty;
                if (tableName != null)
                {
                    strTableName = tableName.Value;
                }

                // Evaluate attribute.
                var valuePattern = tableAttr.Attributes["ValuePattern"].Value;
                var tableFormat = tableAttr.Attributes["TableFormat"].Value;
                var tableUnit = tableAttr.Attributes["TableUnit"].Value;
                
                var template = tableAttr.Attributes["Template"];
                var step = tableAttr.Attributes["Step"]!=null? tableAttr.Attributes["Step"].Value: string.Empty;
                string strTemplate = null;
                if (template != null)
                {
                    strTemplate = template.Value;
                }

                // MeasureToolType is optional and defaults to Distance; a given value must match a
                // member name exactly.
                var type = OBTable.MeasureToolType.Distance;
                var measureToolTypeAttr = tableAttr.Attributes["MeasureToolType"];
                if (measureToolTypeAttr!=null)
                {
                    type = (OBTable.MeasureToolType)Enum.Parse(typeof(OBTable.MeasureToolType), measureToolTypeAttr.Value);
                }

                // TableType is required, like ValuePattern, TableFormat and TableUnit: a missing
                // attribute throws NullReferenceException on .Value, which the catch below turns
                // into OBTable.Empty.
                var tableType = (TableType)Enum.Parse(typeof(TableType), tableAttr.Attributes["TableType"].Value);
                var tableRange = new List<double>();
                var graphRange = new List<double>();
                // Only non-Mean tables must carry TableRange and GraphRange; Mean tables keep
                // empty lists.
                if (tableType != TableType.Mean)
                {
                    tableRange = StringToDoubleList(tableAttr.Attributes["TableRange"].Value);
                    graphRange = StringToDoubleList(tableAttr.Attributes["GraphRange"].Value);
                }

                // Evaluate data.
                var dataAttr = doc.SelectSingleNode("Table/Data");
                if (dataAttr == null)
                {
                    throw new InvalidOperationException("Invalid ob table file.");
                }

                var dataString = dataAttr.InnerText;

                // The regex has one field pattern per column, each followed by a colon. Example:
                // ValuePattern "MEAS:MEAN:SD" has two colons, so three field patterns are joined,
                // and each record in Data must be written as a:b:c: with a trailing colon.
                var patternCnt = valuePattern.Count(x => x == ':');
                var tablePattern = new StringBuilder();
                for (int i = 0; i <= patternCnt; i++)
                {
                    tablePattern.Append(PartPattern).Append(':');
                }

                // If Data has text but no record matches, the else branch logs a format error and
                // OBTable.Empty is returned; empty Data gives a table with no rows.
                var regex = new Regex(tablePattern.ToString());

                // Match ':' characters
                if (regex.IsMatch(dataString) || String.IsNullOrEmpty(dataString))
                {
                    // Parse pattern
                    var patterns = valuePattern.Split(new[] {':'}, StringSplitOptions.RemoveEmptyEntries);

                    var representations = tableFormat.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

                    var units = tableUnit.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    var patternToUnitMapping = new Dictionary<string, Unit>();
                    for (int i = 0; i < patterns.Length; i++)
                    {
                        // Column units keep DAY_OF_YEAR as read, unlike the row entries below.
                        // TableUnit needs at least as many parts as ValuePattern, or the index
                        // throws.
                        patternToUnitMapping[patterns[i]] = StringToUnit(units[i], false);
                    }

                    // Parse data.
                    var tableData = new List<OBTable.TableLine>();
                    if (!String.IsNullOrEmpty(dataString))
                    {
                        var matches = regex.Matches(dataString);
                        foreach (Match match in matches)
                        {
                            var items =
                                match.Value.Split(new[] {':'}, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim())
                                    .ToList();
                            // ValuePattern must name a MEAS column; otherwise IndexOf gives -1,
                            // the index throws, and the catch returns OBTable.Empty.
                            var indexOfMeas = Array.IndexOf(patterns, "MEAS");
                            var e = StringToFloat(items[indexOfMeas]);

                            tableData.Add(new OBTable.TableLine { MeasuredValue = e, Datas = new List<FloatValue>() });

                            for (int i = 0; i < patterns.Length; i++)
                            {
                                if (i == indexOfMeas)
                                {
                                    continue;
                                }

                                var data = tableData.Last();
                                // Each non-MEAS column becomes a FloatValue named by the
                                // TableFormat entry at the same position. Its Description is set
                                // to the column name that OBTable searches for, such as MEAN or
                                // SD.
                                data.Datas.Add(new FloatValue(representations[i]) { Unit = StringToUnit(units[i]), Value = StringToFloat(items[i]), Description=patterns[i] });
                            }
                        }

                    }

                    // Step is NaN when absent, empty or the text NaN; otherwise it is parsed with
                    // the invariant culture.
                    return new OBTable(tableData, patternToUnitMapping)
                    {
                        ValuePattern = valuePattern,
                        TableType = tableType,
                        TableRange = tableRange,
                        GraphRange = graphRange,
                        TemplateName = strTemplate,
                        ToolType = type,
                        TableName = strTableName,
                        Step = string.IsNullOrEmpty(step) ? double.NaN : (step.Equals("NaN") ? double.NaN : double.Parse(step, CultureInfo.InvariantCulture))
                    };
                }
                else
                {
                    Logger.WriteLineError("File data format error. table path:{0}.", tablePath);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("{0}", e);
            }

            return OBTable.Empty;
        }
    }
}
