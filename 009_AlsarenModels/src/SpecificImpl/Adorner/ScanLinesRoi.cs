// Written for the build: declared nowhere in the sources. The pulse wave velocity's sample box: a rectangular ROI
// with the number of scan lines it holds.
using Alsaren.Models.Adorners.Rois;

namespace Alsaren.Models.SpecificImpl.Adorner
{
    public class ScanLinesRoi : LinearRoi
    {
        private int _scanLineCount;

        public ScanLinesRoi() : base("ScanLinesRoi")
        {
        }

        public int ScanLineCount
        {
            get { return _scanLineCount; }
            set
            {
                if (_scanLineCount != value)
                {
                    _scanLineCount = value;
                    TryUpdate();
                }
            }
        }
    }
}
