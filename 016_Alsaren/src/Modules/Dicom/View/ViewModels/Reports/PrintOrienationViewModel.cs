/*
 * Pairs a PrintOrienation with its display label; Horizontal is labelled "Horizontal" and every
 * other value is labelled "Vertical".
 */
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.Dicom.Print;

namespace Alsaren.Modules.Dicom.View.ViewModels.Reports
{
    public class PrintOrienationViewModel : ViewModel
    {
        public PrintOrienation Orienation { get; private set; }
        public PrintOrienationViewModel(PrintOrienation orienation)
        {
            this.Orienation = orienation;
            this.Description = this.GetOrienationDescription(orienation);
        }

        public string GetOrienationDescription(PrintOrienation orienation)
        {
            if (orienation == PrintOrienation.Horizontal)
                return "Horizontal";
            return "Vertical";
        }
    }
}
