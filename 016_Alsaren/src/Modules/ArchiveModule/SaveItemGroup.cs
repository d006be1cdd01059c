using System.Collections.Generic;
using System.Linq;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule
{
    /// <summary>
    /// Written from its callers: what a save or an export writes, as the clip images it holds.
    /// </summary>
    public abstract class SaveItemGroup
    {
        public abstract IEnumerable<ClipImage> Images { get; }
    }

    /// <summary>
    /// The clip images the user picked (exam review, transfer windows).
    /// </summary>
    public class ImageItemGroup : SaveItemGroup
    {
        private readonly List<ClipImage> _images;

        public ImageItemGroup(IEnumerable<ClipImage> images)
        {
            _images = images.ToList();
        }

        public override IEnumerable<ClipImage> Images
        {
            get { return _images; }
        }
    }

    /// <summary>
    /// The patients an import takes, with all their exams.
    /// </summary>
    public class PatientItemGroup : SaveItemGroup
    {
        public PatientItemGroup(IEnumerable<PatientInfoProxy> patients)
        {
            Patients = patients.ToList();
        }

        public IList<PatientInfoProxy> Patients { get; private set; }

        public override IEnumerable<ClipImage> Images
        {
            get
            {
                return Patients.Where(x => x.Patient != null).SelectMany(x => x.Patient.ExamInfos)
                    .SelectMany(x => x.ScanInfos).SelectMany(x => x.ClipboardImages);
            }
        }
    }

    /// <summary>
    /// The exams an import takes.
    /// </summary>
    public class ExamItemGroup : SaveItemGroup
    {
        public ExamItemGroup(IEnumerable<ExamInfo> exams)
        {
            Exams = exams.ToList();
        }

        public IList<ExamInfo> Exams { get; private set; }

        public override IEnumerable<ClipImage> Images
        {
            get { return Exams.SelectMany(x => x.ScanInfos).SelectMany(x => x.ClipboardImages); }
        }
    }
}
