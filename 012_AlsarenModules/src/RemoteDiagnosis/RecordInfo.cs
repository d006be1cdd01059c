/*
 * Data holder implementing IRecordInfo with patient identity, exam and order references, birthday,
 * gender and creation time; it has no logic.
 */
using System;
using Alsaren.vCloud.Common.EntityInterfaces;

namespace Alsaren.Modules.RemoteDiagnosis
{
    class RecordInfo : IRecordInfo
    {
        public string PatientId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string ExamId { get; set; }

        public string WorkOrderId { get; set; }

        public string AccessionNumber { get; set; }

        public DateTime? Birthday { get; set; }

        public GenderType Gender { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
