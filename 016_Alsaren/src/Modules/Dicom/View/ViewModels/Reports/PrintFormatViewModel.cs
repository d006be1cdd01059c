/*
 * Pairs a PrintFormat with a fixed display label that is set once at construction and never
 * updated.
 */
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.PrintModule;

namespace Alsaren.Modules.Dicom.View.ViewModels.Reports
{
    public class PrintFormatViewModel : ViewModel
    {
        public PrintFormat Format { get; private set; }
        public PrintFormatViewModel(PrintFormat format)
        {
            this.Format = format;
            this.Description = this.GetFormatDescription(format);
        }

        /// <summary>
        /// Each listed grid format maps to its own label. Any other format is labelled "Images
        /// 1X1", which matches the 1 by 1 default in DicomTemplateSection.UpdateRowsAndColumns, so
        /// the label and the preview grid agree for such formats.
        /// </summary>
        private string GetFormatDescription(PrintFormat format)
        {
            switch (format)
            {
                case PrintFormat.Images1X1: return "Images 1X1";
                case PrintFormat.Images1X2: return "Images 1X2";
                case PrintFormat.Images2X1: return "Images 2X1";
                case PrintFormat.Images2X2: return "Images 2X2";
                case PrintFormat.Images1X3: return "Images 1X3";
                case PrintFormat.Images3X1: return "Images 3X1";
                case PrintFormat.Images3X2: return "Images 3X2";
                case PrintFormat.Images2X3: return "Images 2X3";
                case PrintFormat.Images3X3: return "Images 3X3";
                case PrintFormat.Images3X4: return "Images 3X4";
                case PrintFormat.Images3X5: return "Images 3X5";
                default:
                    return "Images 1X1";
            }
        }
    }
}
