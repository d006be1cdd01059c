using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.Dicom.Print;

namespace Alsaren.Modules.Dicom.View.ViewModels.Reports
{
    public class PrintSizeViewModel : ViewModel
    {
        public PrintSize Size { get; private set; }
        public PrintSizeViewModel(PrintSize size)
        {
            this.Size = size;
            this.Description = this.GetSizeDescription(size);
        }

        /// <summary>
        /// Sizes without a case are labelled as 8INX10IN.
        /// </summary>
        private string GetSizeDescription(PrintSize size)
        {
            switch (size)
            {
                case PrintSize.P8INX10IN: return "8INX10IN";
                case PrintSize.P8_5INX11IN: return "8.5INX11IN";
                case PrintSize.P10INX12IN: return "10INX12IN";
                case PrintSize.P10INX14IN: return "10INX14IN";
                case PrintSize.P11INX14IN: return "11INX14IN";
                case PrintSize.P11INX17IN: return "11INX17IN";
                case PrintSize.P14INX14IN: return "14INX14IN";
                case PrintSize.P14INX17IN: return "14INX17IN";
                case PrintSize.P24CMX24CM: return "24CMX24CM";
                case PrintSize.P24CMX30CM: return "24CMX30CM";
                case PrintSize.P_A4: return "A4";
                case PrintSize.P_A3: return "A3";
                default:
                    return "8INX10IN";
            }
        }
    }
}
