/*
 * Adds an AddRange helper to WPF table row collections; it appends each row of the list in list
 * order.
 */
namespace Alsaren.Modules.ArchiveModule.View.Reports.Templates
{
    using System.Collections.Generic;
    using System.Windows.Documents;

    internal static class TableExtension
    {
        public static void AddRange(this TableRowCollection tableRowCollection, List<TableRow> rows)
        {
            foreach (var row in rows)
            {
                tableRowCollection.Add(row);
            }
        }
    }
}
