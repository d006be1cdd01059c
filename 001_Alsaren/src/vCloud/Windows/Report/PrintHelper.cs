/*
 * Lists the printer queues known to this machine and sends a report file to a printer through the
 * shell's print verbs, either to the default printer or to one the caller names.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Printing;

namespace vCloud.Windows.Report
{
    /// <summary>
    /// 打印助手
    /// </summary>
    public class PrintHelper
    {
        /// <summary>
        /// 获取打印机列表
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<string> GetPrinters()
        {
            List<string> printers = new List<string>();
            using (var ps = new LocalPrintServer())
            {
                // The two flags are combined into one value, so locally installed queues and
                // connections to shared printers come back in a single enumeration.
                var print = ps.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local | EnumeratedPrintQueueTypes.Connections});

                printers.AddRange(print.Select(physicalPrinter => physicalPrinter.FullName));
            }
            return printers;
        }

        /// <summary>
        /// 打印报告
        /// </summary>
        /// <param name="reportFilePath"></param>
        /// <param name="printerName"></param>
        public static void PrintReport(string reportFilePath, string printerName)
        {
            if(string.IsNullOrEmpty(reportFilePath))
            {
                return;
            }
            // With a printer name, the PrintTo verb gets the name in quotes so that a name with
            // spaces stays one argument; without a name, Print goes to the default printer.
            var process = new Process
            {
                StartInfo =
                {
                    FileName = reportFilePath,
                    Verb = string.IsNullOrEmpty(printerName) ? "Print" : "PrintTo",
                    UseShellExecute = true,
                    Arguments = string.IsNullOrEmpty(printerName) ? printerName : "\"" + printerName + "\""
                }
            };
            process.Start();
        }
    }
}
