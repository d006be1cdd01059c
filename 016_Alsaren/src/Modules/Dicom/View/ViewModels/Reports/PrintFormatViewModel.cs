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
        /// Formats without a case are labelled as 1X1, which matches the grid used for them.
        /// </summary>
        private string GetFormatDescription(PrintFormat format)
        {
            switch (format)
            {
                case PrintFormat.Image_1X1: return "Images 1X1";
                case PrintFormat.Image_1X2: return "Images 1X2";
                case PrintFormat.Image_2X1: return "Images 2X1";
                case PrintFormat.Image_2X2: return "Images 2X2";
                case PrintFormat.Image_1X3: return "Images 1X3";
                case PrintFormat.Image_3X1: return "Images 3X1";
                case PrintFormat.Image_3X2: return "Images 3X2";
                case PrintFormat.Image_2X3: return "Images 2X3";
                case PrintFormat.Image_3X3: return "Images 3X3";
                case PrintFormat.Image_3X4: return "Images 3X4";
                case PrintFormat.Image_3X5: return "Images 3X5";
                default:
                    return "Images 1X1";
            }
        }
    }
}
