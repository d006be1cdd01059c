// Stand-in for the in-house DICOM library's print SCU (basic grayscale/color print management)
// and its film job. The film printer is another machine: a job keeps its settings and images and
// is handed on to dcmtk's print tools: its images, written as DICOM by img2dcm, become a stored
// print with dcmpsprt, which dcmprscu sends (film session, film box, image boxes, N-ACTION
// print). dcmtk prints basic grayscale only, so a color printer gets its images in gray.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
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
            var folder = Path.Combine(Path.GetTempPath(), "film-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // The printer's settings, as dcmtk's print tools read them.
                var config = Path.Combine(folder, "print.cfg");
                File.WriteAllText(config, string.Format("[[GENERAL]]\n[DATABASE]\nDirectory = {0}\n[PRINT]\nDirectory = {0}\n{1}" +
                    "[[COMMUNICATION]]\n[FILM]\nType = PRINTER\nAETitle = {2}\nHostname = {3}\nPort = {4}\nMaxPDU = 32768\n", folder,
                    string.IsNullOrEmpty(_printScu.LocalAet) ? string.Empty : "[NETWORK]\nAETitle = " + _printScu.LocalAet + "\n",
                    _printScu.ScpAet, _printScu.ScpHost, _printScu.ScpPort));

                // Images2X3 is 2 columns, 3 rows.
                var grid = Format.ToString().Substring("Images".Length).Split('X');
                var args = new List<string> { "-c", config, "-p", "FILM", "-l", grid[0], grid[1],
                    Orienation == PaperOrienation.Horizontal ? "--landscape" : "--portrait", "--filmsize", FilmSize() };
                for (var i = 0; i < _images.Count; i++)
                {
                    var gray = new FormatConvertedBitmap(_images[i], PixelFormats.Gray8, null, 0);
                    var pixels = new byte[gray.PixelWidth * gray.PixelHeight];
                    gray.CopyPixels(pixels, gray.PixelWidth, 0);
                    var image = Path.Combine(folder, "image" + i + ".dcm");
                    Alsaren.Models.Dicom.Storage.DicomImageWriter.Write(image, gray.PixelWidth, gray.PixelHeight, 8, pixels);
                    args.Add(image);
                }
                Dcmtk.Check(_printScu, "dcmpsprt", args);

                var storedPrint = Directory.GetFiles(folder, "SP_*.dcm").Single();
                Dcmtk.Check(_printScu, "dcmprscu", new[] { "-c", config, "-p", "FILM", "--copies", NumberOfCopies.ToString(),
                    "--medium-type", MediumType.ToString().Replace('_', ' '), storedPrint });
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>The DICOM film size ID: S810 is 8INX10IN, S8511 8_5INX11IN, S2430 24CMX30CM.</summary>
        private string FilmSize()
        {
            var size = Size.ToString();
            if (size.StartsWith("A")) return size;
            var digits = size.Substring(1);
            if (digits.StartsWith("24")) return "24CMX" + digits.Substring(2) + "CM";
            if (digits == "8511") return "8_5INX11IN";
            var split = digits.Length == 3 ? 1 : 2;
            return digits.Substring(0, split) + "INX" + digits.Substring(split) + "IN";
        }
    }
}
