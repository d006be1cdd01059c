/*
 * Fills the patient section's rows from a report. Initialize first creates the row collection and
 * the two gestational age boxes, and hooks both boxes to one change handler. It then adds the
 * read-only rows through AddPatientInfo and passes the OB part to InitializeDueDate. A report
 * without PatientInfo gets an empty one, so the rows are still built.
 */
using System;
using System.Collections.ObjectModel;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;
using PatientInfo = Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.PatientInfo;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section
{
    public partial class PatientInfoSectionViewModel
    {
        /// <summary>
        /// The report's patient rows, read-only, in the order id, name, age, gender, exam date and
        /// physicians, then the OB dates; the week and day boxes feed the gestational age row.
        /// </summary>
        private void Initialize(ReportInfo reportInfo, Boolean hasUserDefinedGestationalAge)
        {
            PatientInfos = new ObservableCollection<IPatientInfoViewModel>();
            GestationalAgeWeek = new PatientInfoViewModel<Nullable<Int32>>("GestationalAgeWeek");
            GestationalAgeDay = new PatientInfoViewModel<Nullable<Int32>>("GestationalAgeDay");
            // Both boxes share OnGestationalAgeDayPropertyChanged, so a change to either the week
            // or the day goes through the same handler; they are hooked before InitializeDueDate
            // runs.
            GestationalAgeWeek.PropertyChanged += OnGestationalAgeDayPropertyChanged;
            GestationalAgeDay.PropertyChanged += OnGestationalAgeDayPropertyChanged;

            // With no patient info, the id, name and gender rows come from a fresh PatientInfo
            // instead of failing; age, exam date and the physicians are read from reportInfo
            // itself.
            var patientInfo = reportInfo.PatientInfo ?? new PatientInfo();
            AddPatientInfo("PatientID", PatientInfoType.Id, patientInfo.PatientId);
            AddPatientInfo("Name", PatientInfoType.Name, patientInfo.PatientName);
            AddPatientInfo("Age", PatientInfoType.Age, reportInfo.Age);
            // Gender gets its own row type instead of AddPatientInfo: IsMale null gives
            // Unassigned, true gives Male and false gives Female.
            PatientInfos.Add(new GenderPatientInfoViewModel
            {
                IsEnabled = false,
                Value = patientInfo.IsMale == null ? GenderType.Unassigned : patientInfo.IsMale.Value ? GenderType.Male : GenderType.Female
            });
            // ToLocalTime converts by the value's Kind: Utc is shifted to local, Local is kept,
            // and Unspecified is treated as UTC.
            AddPatientInfo("ExamDate", PatientInfoType.ExamDate, reportInfo.ExamDate.ToLocalTime());
            AddPatientInfo("PerformingPhysician", PatientInfoType.PerfPhysician, reportInfo.PerformingPhysician);
            AddPatientInfo("ReferringPhysician", PatientInfoType.RefPhysician, reportInfo.ReferringPhysician);
            AddPatientInfo("Operator", PatientInfoType.Operator, reportInfo.OperatorPhysician);

            InitializeDueDate(patientInfo, hasUserDefinedGestationalAge);
        }

        /// <summary>
        /// The value's type picks the row type, e.g. a string name gives a
        /// PatientInfoViewModel&lt;string&gt;; every row added here is disabled.
        /// </summary>
        private void AddPatientInfo<T>(String name, PatientInfoType patientInfoType, T value)
        {
            PatientInfos.Add(new PatientInfoViewModel<T>(name)
            {
                IsEnabled = false,
                PatientInfoType = patientInfoType,
                Value = value
            });
        }
    }
}
