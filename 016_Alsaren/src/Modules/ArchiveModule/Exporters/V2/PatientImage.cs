using System.Collections.Generic;
using System.Linq;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule.Exporters.V2
{
    /// <summary>
    /// Written from its callers: a patient of an export and the images the user left out of it.
    /// </summary>
    public class PatientImage
    {
        private readonly HashSet<string> _needIgnoreImages = new HashSet<string>();

        public PatientImage(PatientInfoProxy patientProxy)
        {
            PatientProxy = patientProxy;
        }

        public PatientInfoProxy PatientProxy { get; private set; }

        public IEnumerable<string> NeedIgnoreImages
        {
            get { return _needIgnoreImages; }
        }

        /// <summary>
        /// An image taken in (state true) leaves the ignore list; one left out joins it.
        /// </summary>
        public void UpdateNeedIgnoreImages(bool state, string imageId)
        {
            if (state)
            {
                _needIgnoreImages.Remove(imageId);
            }
            else
            {
                _needIgnoreImages.Add(imageId);
            }
        }

        /// <summary>
        /// The images of the loaded patient that are not left out.
        /// </summary>
        public IEnumerable<ClipImage> Images
        {
            get
            {
                var patient = PatientProxy.Patient;
                if (patient == null)
                {
                    return Enumerable.Empty<ClipImage>();
                }
                return from exam in patient.ExamInfos
                       from scan in exam.ScanInfos
                       from image in scan.ClipboardImages
                       where !_needIgnoreImages.Contains(image.ImageId)
                       select image;
            }
        }
    }
}
