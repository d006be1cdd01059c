/*
 * Holds the consultation record it was built with, for one list item. The property cannot be set
 * again after construction, and a null record is not checked.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.RemoteConsultation;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels
{
    /// <summary>
    /// A consultation shown in a list.
    /// </summary>
    public class AppointmentExamRecodViewModel : ViewModel
    {
        public AppointmentExamRecodViewModel(ConsultationRecord consultationRecord)
        {
            ConsultationRecord = consultationRecord;
        }

        public ConsultationRecord ConsultationRecord { get; }
    }
}
