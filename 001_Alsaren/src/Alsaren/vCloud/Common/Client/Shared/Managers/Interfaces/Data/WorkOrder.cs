/*
 * Models an exam work order with its patient, terminal, organization and schedule, plus lists of
 * exam packages and medical histories that it owns; each package in turn owns its exam items. The
 * lists are private, changed through the add and remove methods, and exposed as IEnumerable views
 * of the same lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Alsaren.vCloud.Common.Client.Shared.Common.Models;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class WorkOrder : LocalDbModelBase
    {
        private readonly List<ExamPackage> _examPackages;
        private readonly List<MedicalHistory> _medicalHistories;

        public DateTime AppointmentTime { get; set; }

        public int Number { get; set; }

        public WorkOrderSource Source { get; set; }

        public WorkOrderState State { get; set; }

        public string TerminalId { get; set; }

        public string TerminalDesc { get; set; }

        public string OrganizationId { get; set; }

        public string OrganizationDesc { get; set; }

        public string IdentityCardId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public DateTime Birthday { get; set; }

        public GenderType GenderType { get; set; }

        public string DoctorId { get; set; }

        public DateTime CreateTime { get; set; }

        /// <summary>
        /// Returns the backing list itself typed as IEnumerable, so callers see later additions and
        /// removals.
        /// </summary>
        [IgnoreDataMember]
        public IEnumerable<ExamPackage> Packages => _examPackages;

        [IgnoreDataMember]
        public IEnumerable<MedicalHistory> MedicalHistories => _medicalHistories;

        public WorkOrder()
        {
            _examPackages = new List<ExamPackage>();
            _medicalHistories = new List<MedicalHistory>();
            // DateTime.MinValue is also DateTime's default value, so an unset birthday reads as
            // this value.
            Birthday = DateTime.MinValue;
        }

        public void AddPackage(ExamPackage package)
        {
            // Packages are unique by Id: adding a second package with an existing Id is ignored
            // without notice.
            var existedPackage = _examPackages.FirstOrDefault(x => x.Id == package.Id);
            if (existedPackage == null)
                _examPackages.Add(package);
        }

        public void AddMedicalHistory(MedicalHistory medicalHistory)
        {
            // No duplicate check here, unlike AddPackage.
            _medicalHistories.Add(medicalHistory);
        }

        public void RemovePackage(string packageId)
        {
            // Removes the first package with the Id; an unknown Id does nothing.
            var package = _examPackages.FirstOrDefault(x => x.Id == packageId);
            if (package != null)
            {
                _examPackages.Remove(package);
            }
        }

        public void RemoveMedicalHistory(string medicalHistoryId)
        {
            var medicalHistory = _medicalHistories.FirstOrDefault(x => x.Id == medicalHistoryId);
            if (medicalHistory != null)
            {
                _medicalHistories.Remove(medicalHistory);
            }
        }
    }

    public class MedicalHistory : LocalDbModelBase
    {
        public string Description { get; set; }

        public System.DateTime CreateTime { get; set; }

        public System.DateTime UpdateTime { get; set; }

    }

    public class ExamPackage : LocalDbModelBase
    {
        private List<ExamItem> _examItems;

        public string WorkOrderId { get; set; }

        public string Description { get; set; }

        public string OrganizationId { get; set; }

        public IEnumerable<ExamItem> Items => _examItems;

        public ExamPackage()
        {
            _examItems = new List<ExamItem>();
        }

        public void AddExamItem(ExamItem examItem)
        {
            // Stamps the item with the package's current Id, so set the package Id before adding
            // items; a later Id change does not reach items already added.
            examItem.PackageId = Id;
            _examItems.Add(examItem);
        }
    }

    public class ExamItem : LocalDbModelBase
    {
        public string PackageId { get; set; }
        public string Description { get; set; }
    }
}
