// Stand-in for the cloud server's store of work orders (the server is not in the sources): workorders.json keeps the
// diagnosis packages each organization offers and the work orders made for the terminals; no file, none of either.
using System;
using System.Collections.Generic;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace vCloud.Server
{
    public partial class CloudData
    {
        private WorkOrderBook _workOrderBook;

        private WorkOrderBook Book => _workOrderBook ?? (_workOrderBook = Load<WorkOrderBook>("workorders.json"));

        public List<DiagnosisPackage> Packages => Book.Packages;

        public List<WorkOrder> WorkOrders => Book.WorkOrders;

        public void SaveWorkOrders() => Save("workorders.json", Book);
    }

    /// <summary>
    /// What workorders.json holds.
    /// </summary>
    public class WorkOrderBook
    {
        public List<DiagnosisPackage> Packages { get; set; } = new List<DiagnosisPackage>();
        public List<WorkOrder> WorkOrders { get; set; } = new List<WorkOrder>();
    }

    /// <summary>
    /// A diagnosis package an organization offers, with its exam items.
    /// </summary>
    public class DiagnosisPackage
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; } = string.Empty;
        public string OrganizationId { get; set; }
        public List<DiagnosisItem> Items { get; set; } = new List<DiagnosisItem>();
    }

    public class DiagnosisItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; } = string.Empty;
    }

    /// <summary>
    /// A work order for a patient on a terminal of an organization (times in UTC): DoctorId the account asked to
    /// diagnose, Packages the ids of its diagnosis packages; SourceId the account that made it.
    /// </summary>
    public class WorkOrder
    {
        public string Id { get; set; }
        public int Number { get; set; }
        public DateTime AppointmentTime { get; set; }
        public DateTime CreateTime { get; set; }
        public string OrganizationId { get; set; }
        public string TerminalId { get; set; }
        public string DoctorId { get; set; } = string.Empty;
        public WorkOrderSource Source { get; set; } = WorkOrderSource.User;
        public string SourceId { get; set; } = string.Empty;
        public WorkOrderState State { get; set; } = WorkOrderState.Ready;
        public string PatientId { get; set; } = string.Empty;
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        public GenderType Gender { get; set; } = GenderType.Unassigned;
        public DateTime? Birthday { get; set; }
        public List<string> Packages { get; set; } = new List<string>();
        public List<MedicalHistoryEntry> MedicalHistories { get; set; } = new List<MedicalHistoryEntry>();
    }

    public class MedicalHistoryEntry
    {
        public string Id { get; set; }
        public string Description { get; set; } = string.Empty;
        public DateTime CreateTime { get; set; }
    }
}
