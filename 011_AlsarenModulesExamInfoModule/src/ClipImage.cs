using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.ClipboardModule.Utilities;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    ///     Clip Image.
    /// </summary>
    public class ClipImage : ClipImageSource, IInstantPreview
    {
        /// <summary>
        /// The hospital folder prefix.
        /// </summary>
        public const string HospitalFolderPrefix = "Hospital-";
        /// <summary>
        /// Backing field for Scan; the constructor sets it directly rather than through the
        /// property, so Scan's setter and its AddClipImage call are not run a second time.
        /// </summary>
        private ScanInfo _scan;
        /// <summary>
        ///     Prevents a default instance of the <see cref="ClipImage" /> class from being created.
        ///     Image Addition, used in case of saving MultiImageDisplayFormat as non-able format.
        /// </summary>
        protected ClipImage()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClipImage" /> class.
        ///     Clip Image.
        /// </summary>
        /// <param name="scan"></param>
        /// <param name="imageType"></param>
        internal ClipImage(ScanInfo scan, string imageType = null)
        {
            Validator.CheckArgumentNotNull(scan, "scan");

            //Initialize with property value directly to avoid nested object save.
            _scan = scan;
            // A null image type is stored as an empty string, so callers never see null here.
            ImageType = imageType ?? string.Empty;
            // Registers this clip with its scan before Index is computed, so InitializeIndex sees
            // this clip too; it starts at Index 0 and does not raise the maximum.
            _scan.AddClipImage(this);
            var exam = ServiceManager.Instance.GetService<IRunningExam>();
            ImageId = exam.GenerateUid();
            // Must run after _scan is set, because it walks Scan.Exam.Patient; a scan without an
            // exam or patient throws here.
            InitializeIndex();
        }

        #region App config settings and default values

        private static string _defaultRepository;

        /// <summary>
        /// Gets the default repository.
        /// </summary>
        /// <value>
        /// The default repository.
        /// </value>
        private static string DefaultRepository
        {
            get
            {
                // Read from app settings once and kept for the process; later changes to the
                // setting are not seen.
                if (_defaultRepository == null)
                {
                    _defaultRepository = ResourceManager.AppSettings("PathManager", "ImageRepository", string.Empty);
                }
                return _defaultRepository;
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the cached thumbnail.
        /// </summary>
        BitmapSource IInstantPreview.ThumbnailCache { get; set; }

        /// <summary>
        /// Gets or sets the cached preview.
        /// </summary>
        BitmapSource IInstantPreview.PreviewCache { get; set; }

        /// <summary>
        /// Gets or sets the index within exam.
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        public long Index { get; set; }

        /// <summary>
        /// Gets or sets the scan info on which this clip generated.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [IgnoreDataMember]
        public virtual ScanInfo Scan
        {
            get
            {
                return _scan;
            }

            set
            {
                // Setting the same scan again does nothing, so the clip is not added twice;
                // setting null only detaches the reference and never removes the clip from the old
                // scan's list.
                if (_scan != value)
                {
                    _scan = value;
                    if (_scan != null)
                    {
                        _scan.AddClipImage(this);
                    }
                }
            }
        }

        #region Virtual members
        /// <summary>
        /// Gets the scan info.
        /// </summary>
        /// <value>
        /// The scan info.
        /// </value>
        protected override IScanInfo ScanInfo
        {
            get
            {
                return Scan;
            }
        }

        /// <summary>
        /// Gets the instance number.
        /// </summary>
        /// <value>
        /// The instance number.
        /// </value>
        protected override int InstanceNumber
        {
            get
            {
                // Index is a long, and this cast keeps only the low 32 bits if it ever passes
                // int.MaxValue.
                return (int)Index;
            }
        }

        /// <summary>
        /// Gets or sets the image addition.
        /// </summary>
        /// <value>
        /// The image addition.
        /// </value>
        public ClipImageAddition ClipImageAddition { get; set; }
        #endregion Virtual members

        /// <summary>
        /// Images the size changed.
        /// </summary>
        public override void ImageSizeChanged()
        {
            // fire size changed
            Scan.ImageSize = Scan.ClipboardImages.Aggregate(0L, (sum, next) => sum + next.ImageSize);
        }

        /// <summary>
        /// Clones the specified scan.
        /// </summary>
        /// <param name="scan">The scan.</param>
        /// <returns></returns>
        public ClipImage Clone(ScanInfo scan)
        {
            // Setting Scan in the initializer runs its setter, so the copy is added to the given
            // scan's clip list; the copy keeps the same ImageId and Index as the source.
            var ret = new ClipImage
                {
                    ImageId = ImageId,
                    ActiveArea = ActiveArea,
                    ImageSize = ImageSize,
                    IsCine = IsCine,
                    Index = Index,
                    MultiDisplayFormat = MultiDisplayFormat,
                    TimeStamp = TimeStamp,
                    ImageType = ImageType,
                    Scan = scan
                };
            if (ClipImageAddition != null)
            {
                // The copy gets its own addition that points back at the new clip rather than at
                // this one.
                ret.ClipImageAddition = ClipImageAddition.Clone(ret);
            }

            return ret;
        }

        /// <summary>
        /// Gets the image file path pattern.
        /// </summary>
        /// <param name="imageRepository">The image repository.</param>
        /// <returns></returns>
        public override string GetImageFilePathPattern(string imageRepository = null)
        {
            if (imageRepository == null)
            {
                imageRepository = DefaultRepository;
            }

            var hospitalId = this.HospitalId();
            if (hospitalId.HasValue)
            {
                // Example: repository "D:\Images" with hospital id 7 becomes
                // "D:\Images\Hospital-7".
                imageRepository = Path.Combine(imageRepository, HospitalFolderPrefix + hospitalId);
            }

            string dataFolder;
            // Index -1 picks a folder named after the patient's creation date, with the ImageId as
            // the file name, e.g. "20240105\<ImageId>".
            if (Index == -1)
            {
                dataFolder = Scan.Exam.Patient.CreateTime.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                return Path.Combine(imageRepository, dataFolder, ImageId);
            }

            dataFolder = PatientUtilities.GetPatientDataFolder(Scan.Exam.Patient);
            // A saved addition file name takes priority over the numeric index as the file name.
            if (ClipImageAddition != null && !string.IsNullOrEmpty(ClipImageAddition.FileName))
            {
                return Path.Combine(imageRepository, dataFolder, ClipImageAddition.FileName);
            }
            // Example: Index 12 gives "<repository>\<patient folder>\12".
            return Path.Combine(imageRepository, dataFolder, Index.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Initializes the index.
        /// </summary>
        private void InitializeIndex()
        {
            long clipId = 0;
            // Numbers clips across all exams of the patient, not only this scan, so indices are
            // unique per patient.
            foreach (var examInfo in Scan.Exam.Patient.ExamInfos)
            {
                foreach (var scanInfo in examInfo.ScanInfos)
                {
                    foreach (var clipImageSource in scanInfo.ClipboardImages)
                    {
                        clipId = Math.Max(clipId, clipImageSource.Index);
                    }
                }
            }

            // One past the largest index found; with no clips yet the first index is 1. Two clips
            // made before either is registered could get the same value.
            Index = ++clipId;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format(
                "<{0}, display:{1}, date:{2}>",
                Index,
                MultiDisplayFormat,
                TimeStamp.ToLocalTime().ToString(CultureInfo.InvariantCulture)
            );
        }

        /// <summary>
        /// Gets the hospital id.
        /// </summary>
        /// <returns></returns>
        public long? HospitalId()
        {
            // Each link is checked, so a detached clip returns null and no hospital folder is
            // added.
            if (Scan != null && Scan.Exam != null && Scan.Exam.Patient != null)
            {
                return Scan.Exam.Patient.HospitalId;
            }

            return null;
        }
    }
}
