// Stand-in for fo-dicom's image rendering (Dicom.Imaging.DicomImage). Decoding and rendering pixel
// data is a renderer's work and is not rebuilt here: rendering fails with NotSupportedException.
using System;

namespace Dicom.Imaging
{
    public class DicomImage
    {
        private readonly string _fileName;

        public DicomImage(string fileName)
        {
            _fileName = fileName;
        }

        public object RenderImageSource(int frame)
        {
            throw new NotSupportedException(string.Format("Rendering frame {0} of {1}: no DICOM renderer in this build", frame, _fileName));
        }
    }
}
