using System.Collections.Generic;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.RemoteConsultation
{
    /// <summary>
    /// Orders consultations by appointment time: -1 when the first is the earlier, so a list
    /// inserting a record before the first one comparing -1 against it keeps the latest on top.
    /// </summary>
    public class ConsultationRecordCompare : IComparer<ConsultationRecord>
    {
        public int Compare(ConsultationRecord x, ConsultationRecord y)
        {
            return x.AppointmentTime.CompareTo(y.AppointmentTime);
        }
    }
}
