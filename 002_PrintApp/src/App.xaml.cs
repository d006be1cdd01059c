/*
 * Prints an XPS file to a named printer when the application starts, then deletes that file and
 * shuts the application down. The first command-line argument carries the file path and the
 * printer name separated by '|'. OnStartup splits it and hands both parts to PrintReport, which
 * loads the document, sets a borderless single-copy ticket and writes the document to the
 * printer's queue. Once PrintReport has obtained the local print server, its finally block deletes
 * the file and requests shutdown whether printing succeeded or not.
 */
using System;
using System.IO;
using Alsaren.IUS.Common.Log;
using System.Printing;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace PrintApp
{
    public partial class App
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                // With no arguments, e.Args[0] throws, and without a '|' args[1] throws; both are
                // caught below. Example: "report.xps|Office" gives printFile "report.xps" and
                // printerName "Office".
                string[] args = e.Args[0].Split('|');

                string printFile = args[0];
                string printerName = args[1];
                PrintReport(printFile, printerName);

                base.OnStartup(e);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("PrintReport Startup Error: {0}", ex));
                // Reached only on failure, so base.OnStartup is skipped.
                Current.Shutdown();
            }
        }

        public static void PrintReport(string printFile, string printerName)
        {
            Logger.WriteLineInfo("PrintReport start");
            using (LocalPrintServer localPrintServer = new LocalPrintServer())
            {
                try
                {
                    var printQueue = localPrintServer.GetPrintQueue(printerName);

                    using (XpsDocument xpsDocument = new XpsDocument(printFile, FileAccess.Read))
                    {
                        FixedDocumentSequence fixedDocumentSeq = xpsDocument.GetFixedDocumentSequence();
                        if (fixedDocumentSeq != null)
                        {
                            // The settings are made on the queue's default ticket, which is the
                            // ticket passed to Write below.
                            printQueue.DefaultPrintTicket.PageBorderless = PageBorderless.Borderless;
                            printQueue.DefaultPrintTicket.CopyCount = 1;
                            XpsDocumentWriter xpsDocumentWriter = PrintQueue.CreateXpsDocumentWriter(printQueue);
                            xpsDocumentWriter.Write(fixedDocumentSeq, printQueue.DefaultPrintTicket);
                        }
                        else
                        {
                            Logger.WriteLineError("PrintReport: Can not load xps file.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError(string.Format("PrintReport Error:, {0}", ex));
                }
                finally
                {
                    // Runs after success, a null sequence or a caught error, so the file is
                    // removed even when nothing printed.
                    DeleteFile(printFile);
                    Logger.WriteLineInfo("PrintReport end");
                    Current.Shutdown();
                }
            }
        }

        private static void DeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    // Clears attributes such as read-only, which would make File.Delete fail.
                    File.SetAttributes(filePath, FileAttributes.Normal);
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("DeleteFile Error: {0}", ex));
            }
        }
    }
}
