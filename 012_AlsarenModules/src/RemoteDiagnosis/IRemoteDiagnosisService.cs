/*
 * Declares the remote diagnosis service: an enable switch, connection setup and a connection test,
 * and work-order requests over a date range with optional patient filters. It also holds lists of
 * work-order patients and diagnosis packages, creation of a work order from package ids and
 * patient info, and execution of work orders.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.RemoteDiagnosis
{
    public interface IRemoteDiagnosisService
    {
        bool Enable { get; set; }
        bool WorkOrderEnable { get; }
        bool Test(bool isManualCheck = false);
        void SetConnection(string host, int port, String account, String password);
        /// <summary>
        /// Returns an IDisposable, so a caller can scope the lock with a using block.
        /// </summary>
        IDisposable LockConnectionChange();
        ReadOnlyObservableCollection<PatientInfoProxy> WorkOrderPatients { get; }
        ReadOnlyObservableCollection<DiagnosisPackageProxy> DiagnosisPackages { get; }
        ReadOnlyObservableCollection<DiagnosisPackageProxy> WorkOrderDiagnosisPackages { get; }
        void RequestWorkOrders(DateTime dateTimeMin, DateTime dateTimeMax, String patientId = null, String patientName = null);
        String CreateWorkOrder(IEnumerable<String> packageIds, PatientInfo patientInfo);
        bool ExecuteWorkOrder();
        void RequestDiagnosisPackages();
        void RequestWorkOrderDiagnosisPackages(String workOrderId);
        void CloseWorkOrderRequest();

        event EventHandler WorkOrderEnableChanged;
    }
}
