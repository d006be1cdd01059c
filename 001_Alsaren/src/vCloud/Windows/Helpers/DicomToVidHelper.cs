/*
 * Converts one DICOM file into a vid file at targetPath and returns the frame information the
 * writer collected. Store first makes sure the account folder's AlsarenDicom subfolder exists;
 * this runs outside the try, so a failure there propagates. After that, any failure in opening,
 * decoding or writing returns null. The patient ID, empty when unreadable, goes to the image
 * writer, and the result is read before the writer is disposed.
 */
using Dicom;
using Dicom.Imaging;
using System;
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Helpers
{
    public class DicomToVidHelper
    {
        public const string OriginalDicomFolder = "OriginalDicom";
        public const string AlsarenDicomFolder = "AlsarenDicom";
        public const string VidFileName = "vid";

        public static object Store(string dicomFilePath, string targetPath)
        {
            string vidPath = string.Empty;
            // The per-account AlsarenDicom folder is created even though the output goes to
            // targetPath.
            var filePath = Path.Combine(AppManager.Instance.GetManager<IPlatformManager>().AccountIdFolder, AlsarenDicomFolder);

            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
            
            try
            {
                var dicomFile = DicomFile.Open(dicomFilePath);

                vidPath = dicomFile.GetPatientId();
                var dataset = dicomFile.Dataset;
                var image = new DicomImage(dataset);
                int frameCount = image.NumberOfFrames;
                using (VidFile vidFile = new VidFile(targetPath))
                {
                    vidFile.AddExtendedData(dataset);
                    vidFile.AddProbe(dataset);
                    vidFile.AddImages(image, vidPath);
                    return vidFile.DicomFrameInfo;
                }
            }
            catch (Exception)
            {
                return null;
            }

        }
    }
}
