/*
 * Patient info entry typed as GenderType, labelled "Gender" and tagged PatientInfoType.Gender, so
 * that consumers can tell it apart from the other entries.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section
{
    /// <summary>
    /// 性别SectionViewModel 继承病人信息ViewModel
    /// </summary>
    public class GenderPatientInfoViewModel : PatientInfoViewModel<GenderType>
    {
        /// <summary>
        /// 构造
        /// </summary>
        public GenderPatientInfoViewModel()
            : base("Gender")
        {
            PatientInfoType = PatientInfoType.Gender;
        }
    }
}
