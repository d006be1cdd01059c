using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule.Exporters.V2
{
    /// <summary>
    /// Written from its callers: the patients of an export (data and their images not left out).
    /// </summary>
    public class PatientExportItemGroup : SaveItemGroup
    {
        public PatientExportItemGroup(IReadableList<PatientImage> patients)
        {
            Patients = patients.ToList();
        }

        public IList<PatientImage> Patients { get; private set; }

        public override IEnumerable<ClipImage> Images
        {
            get { return Patients.SelectMany(x => x.Images); }
        }
    }
}
