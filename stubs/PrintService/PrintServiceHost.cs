// Stand-in for the print service program (not in the sources): the calls of IPrinteSerivice that the
// workstation makes (012 PrinterBase, PrintServiceImpl), done with System.Printing as 002 PrintApp
// prints a report: images as a grid of the chosen format, the image-only templates with their header,
// an XPS file, the printer's own dialog. The files handed over are deleted once printed, as PrintApp
// deletes its report. A failure comes back as the fault the workstation catches.
using System;
using System.IO;
using System.Linq;
using System.Printing;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using Alsaren.Modules.IO.RemotePrintService;

namespace PrintService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class PrintServiceHost : IPrinteSerivice
    {
        private const double Dpi = 96;

        public bool Ping()
        {
            return true;
        }

        public void PrintImage(string[] images, string printName, ImageFormat format, PrintConfig config)
        {
            // "ImagesRxC": R rows of C images, as the workstation's print job counts them.
            var grid = format.ToString().Substring("Images".Length).Split('X');
            Run(images, () => Print(printName, config, size => Pages(images, int.Parse(grid[0]), int.Parse(grid[1]), size, config, null)));
        }

        public void PrintTemplate(string[] images, string printName, TemplateImageFormat format, PrintConfig config, TemplateInfo info)
        {
            // The template's paper (inches) and its grid: A4 2x3, 6R (6x8) 2x3, S8R (8x12) 2x4.
            var paper = format == TemplateImageFormat.ImageOnly6R2X3 ? new Size(6 * Dpi, 8 * Dpi)
                : format == TemplateImageFormat.ImageOnlyS8R2X4 ? new Size(8 * Dpi, 12 * Dpi) : new Size(210 / 25.4 * Dpi, 297 / 25.4 * Dpi);
            var rows = format == TemplateImageFormat.ImageOnlyS8R2X4 ? 4 : 3;
            Run(images, () => Print(printName, config, size => Pages(images, rows, 2, paper, config, info)));
        }

        public void PrintXpsFile(string file, string printName, PrintConfig config)
        {
            Run(new[] { file }, () =>
            {
                using (var xps = new XpsDocument(file, FileAccess.Read))
                {
                    var document = xps.GetFixedDocumentSequence();
                    if (document == null)
                    {
                        throw new InvalidDataException("No document in " + file);
                    }
                    Print(printName, config, size => document);
                }
            });
        }

        public void OpenPrintDialog(string printName)
        {
            using (var server = new LocalPrintServer())
            using (var queue = server.GetPrintQueue(printName))
            {
                var dialog = new PrintDialog { PrintQueue = queue, PrintTicket = queue.UserPrintTicket ?? queue.DefaultPrintTicket };
                // The printer's settings chosen in its dialog become the user's ticket of the queue.
                if (dialog.ShowDialog() == true)
                {
                    queue.UserPrintTicket = dialog.PrintTicket;
                    queue.Commit();
                }
            }
        }

        private static void Run(string[] files, Action print)
        {
            try
            {
                print();
            }
            catch (Exception ex)
            {
                throw new FaultException<PrintServiceError>(
                    new PrintServiceError { ErrorLevel = PrintErrorLevelEnum.Error, ErrorMessage = ex.Message, BackTrace = ex.ToString() }, ex.Message);
            }
            finally
            {
                foreach (var file in files.Where(File.Exists))
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// Writes the document made for the page size of the job's ticket: the printer's default
        /// ticket with the copies, orientation, paper size and type asked for.
        /// </summary>
        private static void Print(string printName, PrintConfig config, Func<Size, object> document)
        {
            using (var server = new LocalPrintServer())
            using (var queue = server.GetPrintQueue(printName))
            {
                var ticket = queue.DefaultPrintTicket;
                ticket.CopyCount = Math.Max(1, config.NumberOfCopies);
                if (config.PageOrientation != PageOrientation.Unknown)
                {
                    ticket.PageOrientation = config.PageOrientation;
                }
                // "ReferToPrinter" (or a name the printer schema doesn't know) keeps the printer's own.
                PageMediaSizeName sizeName;
                if (Enum.TryParse(config.PageSize, out sizeName))
                {
                    ticket.PageMediaSize = new PageMediaSize(sizeName);
                }
                PageMediaType type;
                if (Enum.TryParse(config.PaperType, out type))
                {
                    ticket.PageMediaType = type;
                }
                var media = ticket.PageMediaSize;
                var size = media != null && media.Width.HasValue && media.Height.HasValue ? new Size(media.Width.Value, media.Height.Value) : new Size(210 / 25.4 * Dpi, 297 / 25.4 * Dpi);
                var writer = PrintQueue.CreateXpsDocumentWriter(queue);
                var pages = document(ticket.PageOrientation == PageOrientation.Landscape ? new Size(size.Height, size.Width) : size);
                if (pages is FixedDocument)
                {
                    writer.Write((FixedDocument)pages, ticket);
                }
                else
                {
                    writer.Write((FixedDocumentSequence)pages, ticket);
                }
            }
        }

        /// <summary>
        /// The images in rows of columns, page after page; the page is black when the background is
        /// drawn. A template page carries its header (hospital, patient, date, physician, operator).
        /// </summary>
        private static FixedDocument Pages(string[] images, int rows, int columns, Size size, PrintConfig config, TemplateInfo info)
        {
            var document = new FixedDocument();
            var foreground = config.IsDrawBackground ? Brushes.White : Brushes.Black;
            for (var first = 0; first < images.Length; first += rows * columns)
            {
                var page = new FixedPage { Width = size.Width, Height = size.Height, Background = config.IsDrawBackground ? Brushes.Black : Brushes.White };
                var panel = new DockPanel { Width = size.Width - Dpi / 2, Height = size.Height - Dpi / 2, Margin = new Thickness(Dpi / 4) };
                if (info != null)
                {
                    var header = new TextBlock { Foreground = foreground, Margin = new Thickness(0, 0, 0, Dpi / 8),
                        Text = string.Join(Environment.NewLine, new[] { info.HospitalName, info.PatientName, info.Date, info.ReferringPhysician, info.Operator }.Where(x => !string.IsNullOrEmpty(x))) };
                    DockPanel.SetDock(header, Dock.Top);
                    panel.Children.Add(header);
                }
                var grid = new UniformGrid { Rows = rows, Columns = columns };
                foreach (var file in images.Skip(first).Take(rows * columns))
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.UriSource = new Uri(Path.GetFullPath(file));
                    bitmap.EndInit();
                    grid.Children.Add(new Image { Source = bitmap, Stretch = Stretch.Uniform, Margin = new Thickness(Dpi / 16) });
                }
                panel.Children.Add(grid);
                page.Children.Add(panel);
                page.Measure(size);
                page.Arrange(new Rect(size));
                var content = new PageContent();
                ((System.Windows.Markup.IAddChild)content).AddChild(page);
                document.Pages.Add(content);
            }
            return document;
        }
    }
}
