/*
 * Contract for a print job that collects images for a grid layout and prints them, or prints a
 * report document. In DicomPrintJob, IsReady reports whether enough images were added for the
 * chosen Format.
 */
using System.Windows.Media.Imaging;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.PrintModule
{
    public interface IPrintJob
    {
        int NumberOfCopies { get; set; }
        PrintFormat Format { get; set; }
        bool IsDrawBackground { get; set; }
        int ImageCount { get; }
        void AddImage(BitmapSource image);
        void Print();
        void PrintReport(ReportDocument reportDocument);
        bool IsReady { get; }
        void Clear();
        IReadableList<BitmapSource> Images { get; }
    }
}
