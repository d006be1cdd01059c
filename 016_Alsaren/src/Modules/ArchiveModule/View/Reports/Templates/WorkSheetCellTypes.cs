/*
 * Cell kinds for report worksheets: a default, name, value and unit cells for header rows and for
 * body rows, and a title, numbered 0 to 7.
 */
using System.Xml.Serialization;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.ArchiveModule.View.Reports.Templates
{
    enum WorkSheetCellTypes
    {
        Default = 0,
        HeaderRowName = 1,
        HeaderRowValue = 2,
        HeaderRowUnit = 3,
        Name = 4,
        Value = 5,
        Unit = 6,
        Title = 7,
    }
}
