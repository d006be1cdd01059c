/*
 * Turns a CSV table into an XML table file and writes it under a per-category user folder.
 * ParserFile reads the file line by line: the second line holds the table description, a later
 * line whose first field contains "Index" is the title row, and every non-empty line after it is a
 * data row. ParserDescription and ValidateFirstRow fill instance state (descriptions, category and
 * which optional columns exist) that ValidateRow, UpdateTableData and ToXml then depend on, so one
 * instance handles one file at a time. When the target file already exists in the user folder, the
 * built document is kept so that SaveToXml can write it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    public class CsvFileParser
    {
        /// <summary>
        /// Joins values inside the flat Data text and inside the TableFormat, ValuePattern,
        /// TableUnit and TableRange attributes.
        /// </summary>
        internal static string PartSeparator = ":";
        private static int ColDescTableType = 0;
        private static int ColDescMeasureItem = 1;
        private static int ColDescAuthorName = 2;
        private static int ColDescTableRange = 3;
        private static int ColDescMeasuredValueUnit = 4;
        private static int ColDescGAUnit = 5;
        private static int ColDescSDUnit = 6;
        /// <summary>
        /// Indexes into data rows: column 0 is the index column and is never copied; columns 1 to 5
        /// hold the GA or measured value, min, mean, max and SD.
        /// </summary>
        private static int ColIndex = 0;
        private static int ColGAorMeasuredValue = 1;
        private static int ColMin = 2;
        private static int ColMean = 3;
        private static int ColMax = 4;
        private static int ColSD = 5;
        /// <summary>
        /// Line number, counted from 1, of the description row.
        /// </summary>
        private static int DescRowIndex = 2;
        /// <summary>
        /// Minimum field count of the description row; fields 0 to 6 must all be non-empty.
        /// </summary>
        private static int ColumnCount = 7;
        private static string XmlExtension = ".xml";

        /// <summary>
        /// Holds every XML path written by ToXml or SaveToXml and keeps growing across calls on the
        /// same instance.
        /// </summary>
        private List<string> _cachedFiles = new List<string>();

        private string[] _descriptions;
        private string _tableData;
        private OBTableCategory _currentCategory;
        /// <summary>
        /// Set from the first data row only; they decide which columns every later row must fill
        /// and which parts go into the output.
        /// </summary>
        private bool _hasMinValue;
        private bool _hasMaxValue;
        private bool _hasSDValue;

        /// <summary>
        /// Holds a built document only when ToXml found the target already in the user folder;
        /// SaveToXml consumes it.
        /// </summary>
        private XmlDocument _xmlDocument;
        private string _userFilePath;
        private string _filePath;

        /// <summary>
        /// Returns false with a message key or a translated message on any failure. A blank line
        /// ends reading, because ReadRow returns false for it. If no title row is found, no data
        /// row is read and ToXml still runs with empty data. Any exception, such as a missing
        /// description line leaving _descriptions null, ends in the catch below.
        /// </summary>
        public bool ParserFile(string filePath, out string errorMessage)
        {
            try
            {
                // Resets the accumulated rows and the descriptions. The min, max and SD flags are
                // reset by ValidateFirstRow.
                _tableData = "";
                _descriptions = null;
                _filePath = filePath;
                using (var streamReader = new StreamReader(filePath, Encoding.Default))
                {
                    var csvRow = new CsvRow();
                    // Line counter starting at 1, so it matches DescRowIndex and the title-row
                    // check.
                    var index = 1;
                    var tableStartRowIndex = 0;
                    var firstRowRead = false;
                    while (this.ReadRow(streamReader, csvRow))
                    {
                        if (index == DescRowIndex)
                        {
                            if (!ParserDescription(csvRow, out errorMessage))
                                return false;
                        }

                        if (IsDataTitle(csvRow, index))
                        {
                            tableStartRowIndex = index + 1;
                        }
                        
                        if (tableStartRowIndex == index)
                        {
                            if (!ValidateFirstRow(csvRow, index, out errorMessage))
                                return false;
                            UpdateTableData(csvRow);
                            firstRowRead = true;
                            // Leaves the header loop after the first data row; the loop below
                            // reads the rest of the stream with the stricter ValidateRow.
                            break;
                        }

                        index++;
                        csvRow = new CsvRow();
                    }

                    // A fresh CsvRow is made for every line so that no row object is shared
                    // between lines.
                    csvRow = new CsvRow();
                    while (firstRowRead && ReadRow(streamReader, csvRow))
                    {
                        index++;
                        if (!ValidateRow(csvRow, index, out errorMessage))
                            return false;
                        UpdateTableData(csvRow);
                        csvRow = new CsvRow();
                    }
                }

                if (!ToXml(out errorMessage))
                    return false;
            }
            catch (Exception ex)
            {
                var msg = TranslateHelper.Translate("FailToParserCsvFile", true);
                errorMessage = string.Format(msg, ex.Message);
                Alsaren.Infrastructure.Logger.WriteLineError(errorMessage);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the document kept by ToXml when the user-folder file already existed, overwriting
        /// that file. The document is cleared after saving, so a second call fails with the
        /// "FailToSaveOBTableFile" key until another ParserFile call keeps a new one.
        /// </summary>
        public bool SaveToXml(out string errorMessage)
        {
            errorMessage = "";
            try
            {
                if (_xmlDocument != null && !string.IsNullOrEmpty(_userFilePath))
                {
                    _xmlDocument.Save(_userFilePath);
                    _xmlDocument = null;
                    _cachedFiles.Add(_userFilePath);
                    return true;
                }
                errorMessage = "FailToSaveOBTableFile";
                return false;
            }
            catch (Exception ex)
            {
                errorMessage = string.Format("SaveToXml, exception = {0}", ex.Message);
                Logger.WriteLineError(errorMessage);
                return false;
            }
        }

        /// <summary>
        /// Returns the list itself, not a copy, so callers see later additions.
        /// </summary>
        public List<string> GetParserSucceedFiles()
        {
            return _cachedFiles;
        }

        /// <summary>
        /// Splits one line into fields and reuses the row's existing slots, trimming leftovers at
        /// the end. A quoted field runs to the first quote that is not doubled, and a doubled quote
        /// becomes a single one. For example, a,"b""c", gives the fields a, b"c and an empty
        /// string. Returns false at end of stream or on an empty line.
        /// </summary>
        private bool ReadRow(StreamReader streamReader, CsvRow row)
        {
            row.LineText = streamReader.ReadLine();
            if (string.IsNullOrEmpty(row.LineText))
                return false;

            var pos = 0;
            var rows = 0;

            while (pos < row.LineText.Length)
            {
                string value;
                // Quoted field: pos moves past the opening quote, and the inner loop leaves pos on
                // the closing quote.
                if (row.LineText[pos] == '"')
                {
                    pos++;

                    var start = pos;
                    while (pos < row.LineText.Length)
                    {
                        if (row.LineText[pos] == '"')
                        {
                            pos++;

                            // A quote followed by another quote is an escaped quote and is
                            // skipped. Any other quote closes the field, and pos steps back onto
                            // it.
                            if (pos >= row.LineText.Length || row.LineText[pos] != '"')
                            {
                                pos--;
                                break;
                            }
                        }
                        pos++;
                    }
                    value = row.LineText.Substring(start, pos - start);
                    value = value.Replace("\"\"", "\"");
                }
                else
                {
                    var start = pos;
                    while (pos < row.LineText.Length && row.LineText[pos] != ',')
                        pos++;
                    value = row.LineText.Substring(start, pos - start);
                }

                if (rows < row.Count)
                    row[rows] = value;
                else
                    row.Add(value);
                rows++;

                // Skips the closing quote and any text up to the next comma, which is dropped.
                while (pos < row.LineText.Length && row.LineText[pos] != ',')
                    pos++;
                if (pos < row.LineText.Length)
                {
                    pos++;
                    // A comma at the end of the line is followed by one more, empty field.
                    if (pos == row.LineText.Length)
                    {
                        if (rows < row.Count)
                            row[rows] = "";
                        else
                            row.Add("");
                        rows++;
                    }
                }
            }

            // Drops fields left over from a longer line read earlier into the same row object.
            while (row.Count > rows)
                row.RemoveAt(rows);

            return row.Count > 0;
        }

        /// <summary>
        /// Copies the seven description fields, sets the category from field 0 (only "FG" or "GA"
        /// in exact case), and normalizes each unit name to its Unit enum name. The SD unit must
        /// come from the measured-value set for FG and from the time set for GA. It must also equal
        /// the measured-value unit (FG) or the GA unit (GA).
        /// </summary>
        private bool ParserDescription(CsvRow descripRow, out string errorMessage)
        {
            errorMessage = "";
            if (descripRow == null)
            {
                errorMessage = "InvalidTableRowTwo";
                return false;
            }

            if (descripRow.Count < ColumnCount)
            {
                errorMessage = "InvalidTableColumnCount";
                return false;
            }

            _descriptions = new string[ColumnCount];
            for (int index = 0; index < ColumnCount; index++)
            {
                // An empty field in any of the first seven columns rejects the whole file.
                if (descripRow[index] == string.Empty)
                {
                    var msg = TranslateHelper.Translate("FillCSVFileByRules", true);
                    errorMessage = string.Format(msg, _filePath);
                    return false;
                }
                _descriptions[index] = descripRow[index];
            }

            if (_descriptions[ColDescTableType] == OBTableCategory.FG.ToString())
            {
                _currentCategory = OBTableCategory.FG;
            }
            else if (_descriptions[ColDescTableType] == OBTableCategory.GA.ToString())
            {
                _currentCategory = OBTableCategory.GA;
            }
            else
            {
                var msg = TranslateHelper.Translate("InvalidTableCategory", true);
                errorMessage = string.Format(msg, _filePath);
                return false;
            }

            Unit measuredValueUnit;
            if (!ValidateUnit(_descriptions[ColDescMeasuredValueUnit], true, out measuredValueUnit))
            {
                var msg = TranslateHelper.Translate("InvalidMeasuredValueUnit", true);
                errorMessage = string.Format(msg, _filePath);
                return false;
            }
            // Stores the enum's own spelling, so a different case in the CSV becomes the enum name
            // in the XML TableUnit.
            _descriptions[ColDescMeasuredValueUnit] = measuredValueUnit.ToString();

            Unit gaUnit;
            if (!ValidateUnit(_descriptions[ColDescGAUnit], false, out gaUnit))
            {
                var msg = TranslateHelper.Translate("InvalidGAUnit", true);
                errorMessage = string.Format(msg, _filePath);
                return false;
            }
            _descriptions[ColDescGAUnit] = gaUnit.ToString();

            Unit sdUnit;
            // For FG tables the SD is measured in the value's unit, and for GA tables in the time
            // unit, so the allowed set switches here.
            var isMeasuredValueUnit = _currentCategory == OBTableCategory.FG;
            if (!ValidateUnit(_descriptions[ColDescSDUnit], isMeasuredValueUnit, out sdUnit))
            {
                var msg = TranslateHelper.Translate("InvalidSDUnit", true);
                errorMessage = string.Format(msg, _filePath);
                return false;
            }
            _descriptions[ColDescSDUnit] = sdUnit.ToString();

            if (_currentCategory == OBTableCategory.FG &&
                sdUnit != measuredValueUnit)
            {
                var msg = TranslateHelper.Translate("SDUnitSameAsMeasuredValueUnit", true);
                errorMessage = string.Format(msg, _filePath);
                return false;
            }

            if (_currentCategory == OBTableCategory.GA &&
                sdUnit != gaUnit)
            {
                var msg = TranslateHelper.Translate("SDUnitSameAsGAUnit", true);
                errorMessage = string.Format(msg, _filePath);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// The first data row needs a GA or measured value and a mean. Whether min, max and SD are
        /// filled here fixes the table layout for every following row.
        /// </summary>
        private bool ValidateFirstRow(CsvRow csvRow, int rowIndex, out string errorMessage)
        {
            errorMessage = "";
            if (string.IsNullOrEmpty(csvRow[ColGAorMeasuredValue]))
            {
                var msg = TranslateHelper.Translate("FillCSVFileByRules", true);
                errorMessage = string.Format(msg, _filePath);
                return false;
            }
            if (string.IsNullOrEmpty(csvRow[ColMean]))
            {
                var msg = TranslateHelper.Translate("FillCSVFileByRules", true);
                errorMessage = string.Format(msg, _filePath);
                return false;
            }
            _hasMinValue = !string.IsNullOrEmpty(csvRow[ColMin]);
            _hasMaxValue = !string.IsNullOrEmpty(csvRow[ColMax]);
            _hasSDValue = !string.IsNullOrEmpty(csvRow[ColSD]);
            return true;
        }

        /// <summary>
        /// Later rows must fill every column the first row had. Values in columns the first row
        /// left empty are accepted and then ignored by UpdateTableData.
        /// </summary>
        private bool ValidateRow(CsvRow csvRow, int rowIndex, out string errorMessage)
        {
            errorMessage = "";
            if (string.IsNullOrEmpty(csvRow[ColGAorMeasuredValue]) ||
                string.IsNullOrEmpty(csvRow[ColMean]) ||
                _hasMinValue && string.IsNullOrEmpty(csvRow[ColMin]) ||
                _hasMaxValue && string.IsNullOrEmpty(csvRow[ColMax]) ||
                _hasSDValue && string.IsNullOrEmpty(csvRow[ColSD]))
            {
                var msg = TranslateHelper.Translate("FillCSVFileByRules", true);
                errorMessage = string.Format(msg, _filePath);
                return false;
            }
            return true;
        }

        private bool IsDataTitle(CsvRow row, int rowIndex)
        {
            if (row[0].Contains("Index"))
                return true;
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Appends the row's values in column order, skipping absent optional columns, each
        /// followed by a separator. For example, 1,20,1.2,1.5,1.8,0.2 with all optional columns
        /// present adds "20:1.2:1.5:1.8:0.2:" to _tableData.
        /// </summary>
        private void UpdateTableData(CsvRow row)
        {
            var sb = new StringBuilder();
            sb.Append(row[ColGAorMeasuredValue]); sb.Append(PartSeparator);
            if (_hasMinValue)
            {
                sb.Append(row[ColMin]); sb.Append(PartSeparator);
            }
            sb.Append(row[ColMean]); sb.Append(PartSeparator);
            if (_hasMaxValue)
            {
                sb.Append(row[ColMax]); sb.Append(PartSeparator);
            }
            if (_hasSDValue)
            {
                sb.Append(row[ColSD]); sb.Append(PartSeparator);
            }
            _tableData += sb.ToString();
        }

        /// <summary>
        /// Parses the name into Unit without regard to case, with "week day" mapped to week_day
        /// first. In the measured-value set, true means g, kg, mmHg, ml_per_kg or p. In the time
        /// set, true means day, week or week_day. A name that does not parse returns false with
        /// unit set to p.
        /// </summary>
        private bool ValidateUnit(string unitRepresentation, bool isMeasuredValueUnit, out Unit unit)
        {
            var result = false;
            if (string.Equals(unitRepresentation, "week day", StringComparison.OrdinalIgnoreCase))
                unitRepresentation = "week_day";

            try
            {
                unit = (Unit)Enum.Parse(typeof(Unit), unitRepresentation, true);
            }
            catch (Exception)
            {
                unit = Unit.p;
                return false;
            }

            if (isMeasuredValueUnit)
            {
                if (!(unit != Unit.g && unit != Unit.kg &&
                    unit != Unit.mmHg && unit != Unit.ml_per_kg) ||
                    unit == Unit.p)
                    result = true;
            }
            else
            {
                if (!(unit != Unit.day && unit != Unit.week) ||
                    unit == Unit.week_day)
                    result = true;
            }
            return result;
        }

        /// <summary>
        /// Converts the range text into separator-joined numbers. Entries split on "~" are
        /// percentages divided by 100: "3%~97%" gives "0.03:0.97". Entries split on "," have "SD"
        /// removed: "-2SD,2SD" gives "-2:2". A single value such as "2SD" gives "2". Numbers are
        /// parsed and printed in the current culture.
        /// </summary>
        private string ParseTableRange(string rangeRepresentation)
        {
            var range = "";
            if (rangeRepresentation.Contains("~"))
            {
                var percentages = rangeRepresentation.Split(new[] { '~' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                for (int i = 0; i < percentages.Count; i++)
                {
                    var per = double.Parse(percentages[i].Replace("%", "")) / 100;
                    range += per.ToString();
                    if (i != percentages.Count - 1)
                        range += PartSeparator;
                }
            }
            else if (rangeRepresentation.Contains(","))
            {
                var percentages = rangeRepresentation.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                for (int i = 0; i < percentages.Count; i++)
                {
                    var per = double.Parse(percentages[i].Replace("SD", ""));
                    range += per.ToString();
                    if (i != percentages.Count - 1)
                        range += PartSeparator;
                }
            }
            else
            {
                range = double.Parse(rangeRepresentation.Replace("SD", "")).ToString();
            }
            
            return range;
        }

        /// <summary>
        /// Builds a Table element whose attributes describe the column layout and whose Data child
        /// holds the flat value text. It checks both target paths and saves to the user folder,
        /// unless a file with the same measure item and author already exists in either folder.
        /// </summary>
        private bool ToXml(out string errorMessage)
        {
            errorMessage = "";
            var xmlDoc = new XmlDocument();
            var xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            xmlDoc.AppendChild(xmlDeclaration);
            var tableElement = xmlDoc.CreateElement("", "Table", "");
            xmlDoc.AppendChild(tableElement);


            var category = _currentCategory.ToString();
            var tableFormat = new StringBuilder();

            var valuePattern = new StringBuilder();
            var tableUnit = new StringBuilder();

            // In GA tables, column 1 is labeled MEAS with the measured-value unit and the other
            // columns use the GA unit. TableFormat is the same as ValuePattern.
            if (_currentCategory == OBTableCategory.GA)
            {
                valuePattern.Append("MEAS");
                tableUnit.Append(_descriptions[ColDescMeasuredValueUnit]);
                if (_hasMinValue)
                {
                    valuePattern.Append(PartSeparator); valuePattern.Append("MIN");
                    tableUnit.Append(PartSeparator); tableUnit.Append(_descriptions[ColDescGAUnit]);
                }
                valuePattern.Append(PartSeparator); valuePattern.Append("MEAN");
                tableUnit.Append(PartSeparator); tableUnit.Append(_descriptions[ColDescGAUnit]);
                if (_hasMaxValue)
                {
                    valuePattern.Append(PartSeparator); valuePattern.Append("MAX");
                    tableUnit.Append(PartSeparator); tableUnit.Append(_descriptions[ColDescGAUnit]);
                }
                if (_hasSDValue)
                {
                    valuePattern.Append(PartSeparator); valuePattern.Append("SD");
                    tableUnit.Append(PartSeparator); tableUnit.Append(_descriptions[ColDescSDUnit]);
                }
                tableFormat.Append(valuePattern);
            }
            else if (_currentCategory == OBTableCategory.FG)
            {
                valuePattern.Append("MEAN");
                tableUnit.Append(_descriptions[ColDescGAUnit]);
                tableFormat.Append("AGE");
                if (_hasMinValue)
                {
                    valuePattern.Append(PartSeparator); valuePattern.Append("MIN");
                    tableUnit.Append(PartSeparator); tableUnit.Append(_descriptions[ColDescMeasuredValueUnit]);
                    tableFormat.Append(PartSeparator); tableFormat.Append("MIN");
                }
                valuePattern.Append(PartSeparator); valuePattern.Append("MEAS");
                tableUnit.Append(PartSeparator); tableUnit.Append(_descriptions[ColDescMeasuredValueUnit]);
                tableFormat.Append(PartSeparator); tableFormat.Append("MEAN");
                if (_hasMaxValue)
                {
                    valuePattern.Append(PartSeparator); valuePattern.Append("MAX");
                    tableUnit.Append(PartSeparator); tableUnit.Append(_descriptions[ColDescMeasuredValueUnit]);
                    tableFormat.Append(PartSeparator); tableFormat.Append("MAX");
                }
                if (_hasSDValue)
                {
                    valuePattern.Append(PartSeparator); valuePattern.Append("SD");
                    tableUnit.Append(PartSeparator); tableUnit.Append(_descriptions[ColDescSDUnit]);
                    tableFormat.Append(PartSeparator); tableFormat.Append("SD");
                }
            }

            // Mean is the default, SD when an SD column exists, and Percentage whenever both min
            // and max exist, even with an SD column.
            var tableType = TableType.Mean.ToString();
            if (_hasSDValue)
                tableType = TableType.SD.ToString();

            if (_hasMinValue & _hasMaxValue)
                tableType = TableType.Percentage.ToString();

            tableElement.SetAttribute("Category", _currentCategory.ToString());
            tableElement.SetAttribute("TableFormat", tableFormat.ToString());
            tableElement.SetAttribute("ValuePattern", valuePattern.ToString());
            tableElement.SetAttribute("TableUnit", tableUnit.ToString());
            tableElement.SetAttribute("TableType", tableType);
            var parsedTableRange = ParseTableRange(_descriptions[ColDescTableRange]);
            tableElement.SetAttribute("TableRange", parsedTableRange);
            tableElement.SetAttribute("GraphRange", parsedTableRange);

            var data = xmlDoc.CreateElement("Data");
            data.InnerText = _tableData;
            tableElement.AppendChild(data);

            // Target is <user folder>/<OBTables folder>/<category>/<measure item>/<author>.xml.
            // The shipped-table path below is built the same way under the root path.
            var userPath = Path.Combine(ServiceManager.UserDefinedPath, ResourceManager.GetValue<string>("PathManager", "OBTableFolder", "OBTables"), category);
            var userFilePath =
                    Path.Combine(userPath, _descriptions[ColDescMeasureItem], _descriptions[ColDescAuthorName] + XmlExtension);

            var rootPath =
                Path.Combine(ServiceManager.RootPath, ResourceManager.GetValue<string>("PathManager", "OBTableFolder", "..\\etc\\OBTables"), category);
            var rootFilePath =
                Path.Combine(rootPath, _descriptions[ColDescMeasureItem], _descriptions[ColDescAuthorName] + XmlExtension);

            // Rejects measure item or author names that would resolve outside their category
            // folder, for example a measure item of "..\..\x".
            if (!IsInsideFolder(userPath, userFilePath) || !IsInsideFolder(rootPath, rootFilePath))
            {
                var msg = TranslateHelper.Translate("FillCSVFileByRules", true);
                errorMessage = string.Format(msg, _filePath);
                return false;
            }

            var directoryName = Path.GetDirectoryName(userFilePath);
            if (directoryName != null && !Directory.Exists(directoryName))
                Directory.CreateDirectory(directoryName);
            
            // The document and path are kept so SaveToXml can overwrite the existing user file.
            // The untranslated key is returned instead of a formatted message.
            if (File.Exists(userFilePath))
            {
                errorMessage = "OBTableExistsInUserDefinedFolder";
                _xmlDocument = xmlDoc;
                _userFilePath = userFilePath;
                return false;
            }

            // A table with the same name among the root-path tables is never written, and nothing
            // is kept for SaveToXml.
            if (File.Exists(rootFilePath))
            {
                var msg =
                    TranslateHelper.Translate(
                        "OBTableAlreadyExists",
                        true);
                errorMessage = string.Format(msg,
                    _filePath);
                return false;
            }
            xmlDoc.Save(userFilePath);
            _cachedFiles.Add(userFilePath);
            return true;
        }

        /// <summary>
        /// Compares full paths without regard to case. A trailing separator is forced on the
        /// folder, so a sibling such as "OBTablesX" does not count as inside "OBTables".
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            var basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) +
                           Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
