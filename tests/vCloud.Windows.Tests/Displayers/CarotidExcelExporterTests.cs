using System;
using System.IO;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Statistics.Models;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using vCloud.Windows.ExcelExporter;
using Xunit;

namespace vCloud.Windows.Tests.Displayers
{
    /// <summary>
    /// The statistics page exports its rows with CarotidExcelExporter: one header row of the
    /// property names, then one row a model, written by NPOI as an .xls file.
    /// </summary>
    public class CarotidExcelExporterTests
    {
        public class Row
        {
            [ColWidth(20)]
            public string PatientName { get; set; }
            public double Imt { get; set; }
            public int Age { get; set; }
            public bool Plaque { get; set; }
            public DateTime ExamTime { get; set; }
        }

        [Fact]
        public void ResultsAreWrittenToASheetAndReadBack()
        {
            var path = Path.Combine(Path.GetTempPath(), "carotid-" + Guid.NewGuid().ToString("N") + ".xls");
            try
            {
                CarotidExcelExporter.Export(new[]
                {
                    new Row { PatientName = "Li", Imt = 0.85, Age = 61, Plaque = true, ExamTime = new DateTime(2024, 1, 31, 14, 23, 5) },
                    new Row { PatientName = "Wang", Imt = 1.2, Age = 58, Plaque = false, ExamTime = new DateTime(2024, 2, 1, 8, 0, 0) }
                }, path, "PatientInfoSheet");

                using (var stream = File.OpenRead(path))
                {
                    var sheet = new HSSFWorkbook(stream).GetSheet("PatientInfoSheet");
                    Assert.Equal(2, sheet.LastRowNum);
                    var header = sheet.GetRow(0);
                    Assert.Equal(new[] { "PatientName", "Imt", "Age", "Plaque", "ExamTime" },
                        new[] { 0, 1, 2, 3, 4 }.Select(i => header.GetCell(i).StringCellValue));
                    Assert.Equal(21 * 256, sheet.GetColumnWidth(0));
                    Assert.Equal(9 * 256, sheet.GetColumnWidth(1));

                    var row = sheet.GetRow(1);
                    Assert.Equal("Li", row.GetCell(0).StringCellValue);
                    Assert.Equal(CellType.Numeric, row.GetCell(1).CellType);
                    Assert.Equal(0.85, row.GetCell(1).NumericCellValue);
                    Assert.Equal("61", row.GetCell(2).StringCellValue);
                    Assert.True(row.GetCell(3).BooleanCellValue);
                    Assert.Equal("2024-01-31 14:23:05", row.GetCell(4).StringCellValue);
                    Assert.False(sheet.GetRow(2).GetCell(3).BooleanCellValue);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AMissingValueLeavesNoCell()
        {
            var path = Path.Combine(Path.GetTempPath(), "carotid-" + Guid.NewGuid().ToString("N") + ".xls");
            try
            {
                CarotidExcelExporter.Export(new[] { new Row { PatientName = null, Imt = 2 } }, path, "S");
                using (var stream = File.OpenRead(path))
                {
                    var row = new HSSFWorkbook(stream).GetSheet("S").GetRow(1);
                    Assert.Equal(4, row.LastCellNum);
                    Assert.Equal(2, row.GetCell(0).NumericCellValue);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
