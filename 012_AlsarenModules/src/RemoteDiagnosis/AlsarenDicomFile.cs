/*
 * Reads a DICOM file once in the constructor and keeps two optional private elements: one decoded
 * as text, one passed as raw bytes to AlsarenPrivateImage. A property stays null when its tag is
 * absent.
 */
using System;
using System.Text;
using Dicom;
using Alsaren.vCloud.Common.Lorvizo.ImageData.Converters;

namespace Alsaren.Modules.RemoteDiagnosis
{
    /// <summary>
    /// 略微扩展了Dicom.DicomFile
    /// </summary>
    internal class AlsarenDicomFile
    {
        public AlsarenPrivateImage PrivateImage { get; private set; }
        public string PrivateData { get; private set; }

        /// <summary>
        /// Group 0x0029 is odd, which DICOM reserves for private elements.
        /// </summary>
        private readonly DicomTag _privateDataTag = new DicomTag(0x0029, 0x1050);
        private readonly DicomTag _privateImageDataTag = new DicomTag(0x0029, 0x1060);

        public AlsarenDicomFile(string filePath)
        {
            var dicomFile = DicomFile.Open(filePath);
            var dataset = dicomFile.Dataset;

            if (dataset.Contains(_privateDataTag))
            {
                byte[] d = dataset.Get<byte[]>(_privateDataTag, new byte[1]);
                // Encoding.Unicode is UTF-16 little-endian, so the byte count should be even.
                PrivateData = Encoding.Unicode.GetString(d);
            }

            if (dataset.Contains(_privateImageDataTag))
            {
                // An empty array is the fallback when no value can be read.
                var d = dataset.Get<byte[]>(_privateImageDataTag, new byte[0]);
                PrivateImage = new AlsarenPrivateImage(d);
            }
        }
    }
}
