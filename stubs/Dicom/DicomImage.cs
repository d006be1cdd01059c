// Stand-in for fo-dicom's image rendering (Dicom.Imaging.DicomImage). Decoding and rendering pixel
// data is a renderer's work and is not rebuilt here: rendering fails with NotSupportedException.
// The frame count is read from the data set (the one given, or the file's).
using System;
using System.Drawing;

namespace Dicom.Imaging
{
    public class DicomImage
    {
        private readonly string _fileName;
        private readonly DicomDataset _dataset;

        public DicomImage(string fileName)
        {
            _fileName = fileName;
        }

        public DicomImage(DicomDataset dataset)
        {
            _dataset = dataset;
        }

        public object RenderImageSource(int frame)
        {
            throw new NotSupportedException(string.Format("Rendering frame {0} of {1}: no DICOM renderer in this build", frame, _fileName));
        }

        /// <summary>Number of Frames (0028,0008); 1 when the file does not give it.</summary>
        public int NumberOfFrames
        {
            get
            {
                var dataset = _dataset ?? DicomFile.Open(_fileName).Dataset;
                var tag = new DicomTag(0x0028, 0x0008);
                return dataset.Contains(tag) ? dataset.GetSingleValue<int>(tag) : 1;
            }
        }

        public IImage RenderImage(int frame)
        {
            throw new NotSupportedException(string.Format("Rendering frame {0} of {1}: no DICOM renderer in this build", frame, _fileName));
        }
    }

    /// <summary>A rendered frame.</summary>
    public interface IImage : IDisposable
    {
        Bitmap AsClonedBitmap();
    }
}
