/*
 * Pairs a PrintSize with an upper-case display label, fixed at construction.
 */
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
        /// Each listed size maps to its own label. Any other size falls back to "8INX10IN", so an
        /// unlisted size shows the same label as Size8Inx10In even though its Size value differs.
        /// </summary>
        private string GetSizeDescription(PrintSize size)
        {
            switch (size)
            {
                case PrintSize.Size8Inx10In: return "8INX10IN";
                case PrintSize.Size85Inx11In: return "8.5INX11IN";
                case PrintSize.Size10Inx12In: return "10INX12IN";
                case PrintSize.Size10Inx14In: return "10INX14IN";
                case PrintSize.Size11Inx14In: return "11INX14IN";
                case PrintSize.Size11Inx17In: return "11INX17IN";
                case PrintSize.Size14Inx14In: return "14INX14IN";
                case PrintSize.Size14Inx17In: return "14INX17IN";
                case PrintSize.Size24Cmx24Cm: return "24CMX24CM";
                case PrintSize.Size24Cmx30Cm: return "24CMX30CM";
                case PrintSize.SizeA4: return "A4";
                case PrintSize.SizeA3: return "A3";
                default:
                    return "8INX10IN";
            }
        }
    }
}
