using System;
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
    /// CaptureSource. A DICOM image is the picture written as DICOM with the exam's patient.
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

        public IDisposable CreateStoreImageTranscation(IVisual visual, BaseState visualState)
        {
            return CaptureSource.StartCaptureSession();
        }
    }
}
