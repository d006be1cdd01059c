/*
 * Patient info field: its type and a settable name, with an untyped value read through GetValue.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces
{
    public interface IPatientInfoViewModel
    {
        PatientInfoType PatientInfoType { get; set; }

        object GetValue();

        string Name { get; set; }
    }
}
