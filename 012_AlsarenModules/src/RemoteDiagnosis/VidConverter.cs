/*
 * IDataConverter with source and destination types chosen by the caller and a fixed output
 * extension. Convert reads the DICOM file from the source URI's local path and writes the
 * converted image into the destination path.
 */
using System;
using System.IO;
using Alsaren.vCloud.Common.Lorvizo.ImageData;
using Alsaren.vCloud.Common.Lorvizo.ImageData.Converters;
using Alsaren.vCloud.SDK.Lorvizo.Terminal;

namespace Alsaren.Modules.RemoteDiagnosis
{
    /// <summary>
    /// Converts a Alsaren DICOM file into the cloud image format. The output always uses the
    /// extension ".vid".
    /// </summary>
    public class VidConverter : IDataConverter
    {
        public VidConverter(string sourceType, string destType)
        {
            SourceType = sourceType;
            DestType = destType;
            DestExt = ".vid";
        }

        public string SourceType { get; private set; }

        public string DestType { get; private set; }

        public string DestExt { get; private set; }

        public void Convert(Uri source, Uri dest)
        {
            var dicomFile = new AlsarenDicomFile(source.LocalPath);
            // OpenOrCreate with shared read and write access; the returned image data is closed
            // before the stream is disposed.
            using (var fileStream = new FileStream(dest.LocalPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                var newImageData = AlsarenImageDataConverter.ConvertAlsarenDicom(fileStream, dicomFile.PrivateData, dicomFile.PrivateImage, null);
                newImageData.Close();
            }
            // The DICOM file's private image is disposed only after the output stream has been
            // closed.
            dicomFile.PrivateImage.Dispose();
        }
    }
}
