/*
 * Shows hospital name, department and address as three disabled paragraph view models, which are
 * also exposed in that order through Informations. OnUpdate reads the three values from the system
 * setting parameters, using the same keys that serve as the paragraphs' names. If the setting
 * manager service is unavailable, all three are set to empty strings. The section always reports
 * itself as working, whatever the values are.
 */
namespace Alsaren.Modules.ArchiveModule.View.Reports.Sections
{
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Models.Base.Parameters;
    using Alsaren.Modules.ExamInfoModule;
    using Alsaren.Modules.MeasureModule.View.WorkSheets;
    using Alsaren.Services.SystemServices;

    public class HospitalInfoSection : ReportSectionBase
    {
        /// <summary>
        /// Each key is used twice: as the paragraph's name and as the lookup key into the system
        /// setting parameters.
        /// </summary>
        private const string parameterKeyHospitalName = "Hospitalname";
        private const string parameterKeyDepartment = "Department";
        private const string parameterKeyAddress = "Address";

        private readonly NamedList<ParagraphVM> _informations;

        public ParagraphStringVM HospitalName { get; private set; }

        public ParagraphStringVM Department { get; private set; }

        public ParagraphStringVM Address { get; private set; }

        public INamedList<ParagraphVM> Informations
        {
            get { return _informations; }
        }

        public HospitalInfoSection() : base("Report.HospitalInfo")
        {
            _informations = new NamedList<ParagraphVM>();
            HospitalName = new ParagraphStringVM(
                parameterKeyHospitalName,
                null,
                null,
                1024) { IsEnabled = false }; // read only: ReadOnlyStatue.ReadOnly of another version
            Department = new ParagraphStringVM(
                parameterKeyDepartment,
                null,
                null,
                1024) { IsEnabled = false }; // read only: ReadOnlyStatue.ReadOnly of another version
            Address = new ParagraphStringVM(
                parameterKeyAddress,
                null,
                null,
                1024) { IsEnabled = false }; // read only: ReadOnlyStatue.ReadOnly of another version

            // The order of these additions sets the order of the entries in Informations.
            _informations.Add(HospitalName);
            _informations.Add(Department);
            _informations.Add(Address);
        }

        public override bool IsWorking
        {
            // IsWorking is unconditionally true, unlike the sections whose state depends on their
            // content.
            get { return true;  }
        }

        protected override void OnUpdate(ExamInfo examInfo)
        {
            base.OnUpdate(examInfo);

            var systemSettingMgr = ServiceManager.Instance.GetService<ISystemSettingManager>();
            var hospitalName = string.Empty;
            var department = string.Empty;
            var address = string.Empty;
            // Without the service the values stay empty, so values left over from an earlier
            // update are still overwritten.
            if (systemSettingMgr != null)
            {
                hospitalName = systemSettingMgr.Parameters[parameterKeyHospitalName].GetAsString();
                department = systemSettingMgr.Parameters[parameterKeyDepartment].GetAsString();
                address = systemSettingMgr.Parameters[parameterKeyAddress].GetAsString();
            }

            // The values are written on every update, so changes made to the settings show up the
            // next time the section is updated.
            HospitalName.Value = hospitalName;
            Department.Value = department;
            Address.Value = address;
        }
    }
}
