// Stand-in for the cloud server's work-order service (the server is not in the sources): the work orders on the
// account's terminals, listed, made, changed and removed, and an organization's diagnosis packages and doctors, all
// from the data folder.
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Client;
using Alsaren.vCloud.Protocol.Messages.Client.WorkOrder;
using Alsaren.vCloud.Protocol.Messages.Common;

namespace vCloud.Server
{
    /// <summary>
    /// An account sees and changes the work orders on the terminals assigned to it; a changed order must still be ready.
    /// The doctors of an organization are the accounts a terminal of it is assigned to. A filter's empty list leaves
    /// all; its times, and the times of a new or changed order, are the client's local times. A page size of 0 gives all.
    /// </summary>
    internal partial class CloudServerLeaf
    {
        /// <summary>
        /// A logged-on account's requests on work orders, packages and doctors; null for any other request.
        /// </summary>
        private Message AnswerWorkOrders(Message m)
        {
            if (LoadWorkOrdersRequest.Convert(m) is LoadWorkOrdersRequest load) return WorkOrders(load);
            if (CreateWorkOrderRequest.Convert(m) is CreateWorkOrderRequest create) return CreateWorkOrder(create);
            if (ModifyWorkOrderRequest.Convert(m) is ModifyWorkOrderRequest modify) return ModifyWorkOrder(modify);
            if (RemoveWorkOrderRequest.Convert(m) is RemoveWorkOrderRequest remove)
            {
                if (Data.WorkOrders.RemoveAll(w => w.Id == remove.WorkOrderId && Me.Terminals.Contains(w.TerminalId)) == 0)
                {
                    return new ErrorResult(1, "Work order not found.");
                }
                Data.SaveWorkOrders();
                return CCR.OK;
            }
            if (LoadDiagnosisPackagesRequest.Convert(m) is LoadDiagnosisPackagesRequest packages)
            {
                var found = Data.Packages.Where(p => p.OrganizationId == packages.OrganizationId && Matches(packages.Keyword, p.Name, p.Description)).ToList();
                return new LoadDiagnosisPackagesSuccess(found.Count,
                    (packages.PageSize == 0 ? found : Page(found, packages.PageIndex, packages.PageSize)).Select(PackageMessage));
            }
            if (GetUsersByOrganizationRequest.Convert(m) is GetUsersByOrganizationRequest users)
            {
                var doctors = Data.Accounts.Select(a => Tuple.Create(a, a.Terminals.Where(t => Terminal(t).OrganizationId == users.OrganizationId).ToList()))
                    .Where(d => d.Item2.Any()).ToList();
                return new GetUsersByOrganizationSuccess(doctors.Count,
                    doctors.Select(d => new DiagnosisDoctorMessage(d.Item1.Id, d.Item1.Name, d.Item1.FirstName, d.Item1.LastName, d.Item2)));
            }
            return null;
        }

        /// <summary>
        /// A page of the account's work orders that pass the filter, newest first.
        /// </summary>
        private Message WorkOrders(LoadWorkOrdersRequest request)
        {
            var f = request.Filter;
            var start = Utc(f.StartDateTime);
            var end = Utc(f.EndDateTime);
            var found = Data.WorkOrders.Where(w => Me.Terminals.Contains(w.TerminalId)
                    && In(f.TerminalIds, w.TerminalId) && In(f.OrganizationIds, w.OrganizationId) && In(f.States, w.State) && In(f.Sources, w.Source)
                    && w.AppointmentTime >= start && w.AppointmentTime <= end
                    && Matches(f.PatientName, w.FirstName, w.LastName, $"{w.FirstName} {w.LastName}") && Matches(f.PatientId, w.PatientId)
                    && Matches(f.SourceName, SourceName(w)) && Matches(request.Keyword, w.PatientId, w.FirstName, w.LastName))
                .OrderByDescending(w => w.CreateTime).ToList();
            return new LoadWorkOrdersSuccess(found.Count, (request.LoadAll ? found : Page(found, request.PageIndex, request.PageSize)).Select(OrderMessage), DateTime.UtcNow);
        }

        /// <summary>
        /// A new ready order numbered after the last, on a terminal of the account in the organization given.
        /// </summary>
        private Message CreateWorkOrder(CreateWorkOrderRequest request)
        {
            var t = Terminal(request.TerminalId);
            if (!Me.Terminals.Contains(t.Id) || t.OrganizationId != request.OrganizationId) return CCR.TerminalAlreadyDeleted;
            var w = new WorkOrder
            {
                Id = Guid.NewGuid().ToString("N"), Number = Data.WorkOrders.Select(x => x.Number).DefaultIfEmpty().Max() + 1, CreateTime = DateTime.UtcNow,
                OrganizationId = request.OrganizationId, Source = request.Source, SourceId = request.SourceId
            };
            Fill(w, request.TerminalId, request.DoctorId, request.AppointmentTime, request.DiagnosisPackageIds, request.Patient, request.MedicalHistories);
            Data.WorkOrders.Add(w);
            Data.SaveWorkOrders();
            return new CreateWorkOrderSuccess(w.Id, w.Number, w.AppointmentTime, SourceName(w), w.CreateTime,
                new TerminalBaseInfoMessage(t.Id, t.Name, t.Description, t.OrganizationId));
        }

        private Message ModifyWorkOrder(ModifyWorkOrderRequest request)
        {
            var w = Data.WorkOrders.FirstOrDefault(x => x.Id == request.Id && Me.Terminals.Contains(x.TerminalId));
            if (w == null) return new ErrorResult(1, "Work order not found.");
            if (w.State != WorkOrderState.Ready) return CCR.WorkOrderIsNotInReadyState;
            if (!Me.Terminals.Contains(request.TerminalId) || Terminal(request.TerminalId).OrganizationId != w.OrganizationId) return CCR.TerminalAlreadyDeleted;
            Fill(w, request.TerminalId, request.DoctorId, request.AppointmentTime, request.DiagnosisPackageIds, request.Patient, request.MedicalHistories);
            Data.SaveWorkOrders();
            return new ModifyWorkOrderSuccess(w.Number);
        }

        /// <summary>
        /// What a new or changed order takes from its request; packages not of the order's organization are left out.
        /// </summary>
        private void Fill(WorkOrder w, string terminalId, string doctorId, DateTime appointmentTime, IEnumerable<string> packageIds,
            WorkOrderPatientMessage patient, IEnumerable<WorkOrderPatientMedicalHistoryMessage> histories)
        {
            w.TerminalId = terminalId;
            w.DoctorId = doctorId;
            w.AppointmentTime = Utc(appointmentTime);
            w.Packages = Data.Packages.Where(p => p.OrganizationId == w.OrganizationId && packageIds.Contains(p.Id)).Select(p => p.Id).ToList();
            w.PatientId = patient.PatientId;
            w.FirstName = patient.FirstName;
            w.LastName = patient.LastName;
            w.Gender = patient.GenderType;
            w.Birthday = patient.Birthday == null ? (DateTime?)null : Utc(patient.Birthday.Value);
            w.MedicalHistories = histories.Select(h => new MedicalHistoryEntry
            {
                Id = string.IsNullOrEmpty(h.Id) ? Guid.NewGuid().ToString("N") : h.Id, Description = h.MedicalHistory,
                CreateTime = h.CreateTime == default(DateTime) ? DateTime.UtcNow : Utc(h.CreateTime)
            }).ToList();
        }

        private WorkOrderMessage OrderMessage(WorkOrder w)
        {
            var t = Terminal(w.TerminalId);
            return new WorkOrderMessage(w.Id, w.AppointmentTime, w.Number, w.SourceId, SourceName(w), w.DoctorId, string.Empty, w.Source, w.State,
                new WorkOrderPatientMessage(w.PatientId, w.FirstName, w.LastName, w.Gender, w.Birthday),
                Data.Packages.Where(p => w.Packages.Contains(p.Id)).Select(PackageMessage),
                w.MedicalHistories.Select(h => new WorkOrderPatientMedicalHistoryMessage(h.Id, w.PatientId, h.Description, h.CreateTime)),
                new OrganBaseInfoMessage(w.OrganizationId, t.OrganizationName, t.OrganizationDescription),
                new TerminalBaseInfoMessage(t.Id, t.Name, t.Description, t.OrganizationId));
        }

        private static WorkOrderDiagPkgMessage PackageMessage(DiagnosisPackage p)
        {
            return new WorkOrderDiagPkgMessage(p.Id, p.Name, p.Description, p.OrganizationId, p.Items.Select(i => new WorkOrderDiagItmMessage(i.Id, i.Name, i.Description)));
        }

        /// <summary>
        /// The name of who made the order: the account, or the terminal.
        /// </summary>
        private string SourceName(WorkOrder w)
        {
            return w.Source == WorkOrderSource.Terminal ? Terminal(w.SourceId).Name : Data.Accounts.FirstOrDefault(a => a.Id == w.SourceId)?.Name ?? string.Empty;
        }

        private static bool In<T>(IReadOnlyList<T> chosen, T value) => chosen.Count == 0 || chosen.Contains(value);

        private static DateTime Utc(DateTime local) => DateTime.SpecifyKind(local, DateTimeKind.Local).ToUniversalTime();
    }
}
