// Stand-in for the in-house DICOM library's print SCU (basic grayscale/color print management)
// and its film job. The film printer is another machine: a job keeps its settings and images,
// and sending it (film session, film box, image boxes, N-ACTION print) fails with
// DicomNetworkUnavailableException (see DicomScu.cs).
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace Alsaren.Models.Dicom.Network.SCU
{
    public class DicomPrintScu : DicomScu
    {
        /// <summary>Milliseconds a print may take.</summary>
        public int PrintTimeout { get; set; }

        /// <summary>Color (true) or grayscale print management.</summary>
        public bool Color { get; set; }

        /// <summary>The printer this SCU prints on: the SCP of its settings, in its color mode.</summary>
        public Printer GetPrinter()
        {
            return new Printer(this, ScpAet, Color);
        }
    }

    public class Printer
    {
        private readonly DicomPrintScu _printScu;

        public Printer(DicomPrintScu printScu, string printerName, bool colorPrinting)
        {
            _printScu = printScu;
            PrinterName = printerName;
            ColorPrinting = colorPrinting;
        }

        public string PrinterName { get; private set; }

        public bool ColorPrinting { get; private set; }

        public Scu.Print.PrintJobs.PrintJob CreatePrintJob()
        {
            return new Scu.Print.PrintJobs.PrintJob(_printScu);
        }
    }
}

namespace Alsaren.Models.Dicom.Network.Scu.Print.PrintJobs
{
    public enum PaperFormat
    {
        Images1X1, Images1X2, Images2X1, Images2X2, Images1X3, Images3X1, Images2X3, Images3X2, Images3X3, Images3X4, Images3X5,
    }

    public enum PaperOrienation
    {
        Vertical, Horizontal,
    }

    public enum PaperSize
    {
        S810, S8511, S1012, S1014, S1114, S1117, S1414, S1417, S2424, S2430, A4, A3,
    }

    public enum MediumType
    {
        PAPER, CLEAR_FILM, BLUE_FILM, MAMMO_BLUE_FILM, MAMMO_CLEAR_FILM,
    }

    public class PrintJob
    {
        private readonly SCU.DicomPrintScu _printScu;
        private readonly List<BitmapSource> _images = new List<BitmapSource>();

        public PrintJob(SCU.DicomPrintScu printScu)
        {
            _printScu = printScu;
            NumberOfCopies = 1;
        }

        public int NumberOfCopies { get; set; }

        public PaperFormat Format { get; set; }

        public PaperOrienation Orienation { get; set; }

        public PaperSize Size { get; set; }

        public MediumType MediumType { get; set; }

        public void AddImage(BitmapSource image)
        {
            _images.Add(image);
        }

        public void ClearImage()
        {
            _images.Clear();
        }

        /// <summary>Sends the film with its images to the printer SCP.</summary>
        public void Print()
        {
            throw new SCU.DicomNetworkUnavailableException(string.Format("Film print of {0} image(s) to {1}@{2}:{3}: no DICOM network service in this build",
                _images.Count, _printScu.ScpAet, _printScu.ScpHost, _printScu.ScpPort));
        }
    }
}
