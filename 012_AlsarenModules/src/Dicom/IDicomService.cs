/*
 * Declares the DICOM service surface: enable flags for print, storage, worklist and MPPS, each
 * paired with a change event, and test calls for each remote peer. It also covers storing a file
 * to the storage peer, and request and close calls for worklist queries and MPPS messages with
 * their response events. DicomPrintJob fetches this service and casts it to IDicomPrintingManager
 * to reach the print task manager.
 */
using System;
using System.Collections.ObjectModel;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.Dicom
{
    public interface IDicomService
    {
        bool PrintEnable { get; }
        bool StorageEnable { get; }
        bool WorklistEnable { get; }
        bool MppsEnable { get; }
        bool EnableUpload { get; set; }
        ReadOnlyObservableCollection<PatientInfoProxy> WorklistPatients { get; }

        event EventHandler PrintEnableChanged;
        event EventHandler StorageEnableChanged;
        event EventHandler WorklistEnableChanged;
        event EventHandler MppsEnableChanged;
        event EventHandler RequestingWorklist;
        event EventHandler<MppsEventArgs> MppsResponse;
        event EventHandler<WorklistEventArgs> WorklistResponse;
        event EventHandler CurrentPatientAchieved;

        bool StoreToScp(string fileName);
        bool TestPrintScp();
        bool TestStorageScp(bool isManualCheck = false);
        bool TestWorklistScp();
        bool TestMppsScp();
        void RequestWorklist(DateTime dateTimeMin, DateTime dateTimeMax, String patientId = null, String patientName = null, String modality = "US");
        void CloseWorklistRequest();
        void RequestMpps(ExamInfo exam);
        void CloseMppsRequest();
    }
}
