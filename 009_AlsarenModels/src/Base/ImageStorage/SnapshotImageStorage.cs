using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Dicom.Storage;

namespace Alsaren.Models.Base.ImageStorage
{
    /// <summary>
    /// Stands in for the acquisition engine's raw-data (VRD) storage, which is not in these
    /// sources: it stores the image the capture source shows for the visual at the target path
    /// and raises Stored, with the exception when storing failed. The start registers it for
    /// the image types it serves (ImageStorageFactory.RegisterImageStorage) and sets
    /// CaptureSource. A DICOM image is the picture written as DICOM with the exam's patient, a
    /// picture type's (PictureImageType) the picture in its format.
    /// </summary>
    public class SnapshotImageStorage : IImageStorage
    {
        public event EventHandler<StoredEventArgs> Stored;

        public bool IsCreatingFile { get; private set; }

        public double StoreTimeLine { get; set; }

        public ISnapshotSource CaptureSource { get; set; }

        public void StoreImage(IVisual visual, string filePath, BaseState visualState,
            IStoreConfiguration configuration, ExtraCommand extraCommand)
        {
            Exception exception = null;
            IsCreatingFile = true;
            try
            {
                var snapshot = CaptureSource.TakeSnapshot();
                if (ImageTypes.CurrentType == DicomImageType.Instance)
                {
                    var patient = visual.ExamInfo == null ? null : visual.ExamInfo.Patient;
                    DicomImageWriter.Write(filePath, snapshot.PixelWidth, snapshot.PixelHeight, 32, snapshot.ToBytes(), "Modality=US",
                        "PatientName=" + (patient == null ? null : string.Join("^", patient.FamilyName, patient.FirstName, patient.MiddleName).TrimEnd('^')),
                        "PatientID=" + (patient == null ? null : patient.PatientId),
                        "AccessionNumber=" + (visual.ExamInfo == null ? null : visual.ExamInfo.AccessionNumber));
                }
                else if (ImageTypes.CurrentType is PictureImageType)
                {
                    SavePicture(snapshot, filePath, ((PictureImageType)ImageTypes.CurrentType).Format);
                }
                else
                {
                    snapshot.SaveBitmapToFile(filePath);
                }
            }
            catch (Exception ex)
            {
                exception = ex;
                Logger.WriteLineError("Failed to store image {0}. ex:{1}", filePath, ex);
            }
            finally
            {
                IsCreatingFile = false;
            }

            var handler = Stored;
            if (handler != null)
            {
                handler(this, new StoredEventArgs(filePath, visual.AreaIndicator, ImageTypes.CurrentType.Id, configuration, exception)
                {
                    ExtraCommand = extraCommand
                });
            }
        }

        /// <summary>
        /// The snapshot's pixels (32 bits a pixel, premultiplied) written in the format given.
        /// </summary>
        private static void SavePicture(IBitmapSource snapshot, string filePath, ImageFormat format)
        {
            var pixels = GCHandle.Alloc(snapshot.ToBytes(), GCHandleType.Pinned);
            try
            {
                using (var bitmap = new System.Drawing.Bitmap(snapshot.PixelWidth, snapshot.PixelHeight, snapshot.PixelWidth * 4,
                    PixelFormat.Format32bppPArgb, pixels.AddrOfPinnedObject()))
                {
                    bitmap.Save(filePath, format);
                }
            }
            finally
            {
                pixels.Free();
            }
        }

        public IDisposable CreateStoreImageTranscation(IVisual visual, BaseState visualState)
        {
            return CaptureSource.StartCaptureSession();
        }
    }
}
