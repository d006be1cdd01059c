/*
 * Holds the patient-information part of a report as one paragraph view model per field, built once
 * in the constructor and refilled each time the section is updated with exam data. The constructor
 * creates every paragraph and adds it to a named list whose order is the order consumers see.
 * OnUpdate, reached through the base Update method, copies patient and obstetric values from an
 * exam into those paragraphs, or clears them when no exam is given, and decides which optional
 * rows are visible. Whether the species, breed and owner rows are shown depends on a scene mode:
 * the product setting when clearing, and the patient's own value when filling.
 */
using System;

using Alsaren.Mode.Interfaces;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.View;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Modules.ArchiveModule.View.Reports.Sections
{
	public class PatientInfoSection : ReportSectionBase
	{
        private readonly NamedList<ParagraphVM> _informations;
        public  ParagraphNameVM FullName { get; private set; }
        public ParagraphStringVM PatientId { get; private set; }
        public ParagraphVM<GenderType> Gender { get; private set; }
        public ParagraphNameVM PerformingPhysician { get; private set; }
        public ParagraphNameVM ReferringPhysician { get; private set; }
        public ParagraphNameVM Operator { get; private set; }
        public ParagraphAgeVM Age { get; private set; }
        public ParagraphVM<DateTime> ExamDate { get; private set; }
        public ParagraphVM<DateTime> LMP { get; private set; }
        public ParagraphStringVM GestationalAge { get; private set; }
        public ParagraphVM<DateTime> EstimateDueDate { get; private set; }
        public INamedList<ParagraphVM> Informations
        {
            get { return _informations; }
        }
        /// <summary>
        /// Returns FullName whenever it has non-whitespace text and otherwise PatientId, so a name
        /// of "   " falls back to the ID paragraph.
        /// </summary>
        public ParagraphStringVM PatientUniqueCode
        {
            get
            {
                if (! string.IsNullOrWhiteSpace(FullName.Value)) return FullName;
                else return PatientId;
            }
        }
        public ParagraphVM<SpeciesType> Species { get; private set; }
        public ParagraphStringVM Breed { get; private set; }
        public ParagraphNameVM Owner { get; private set; }
		public PatientInfoSection ()
            : base("PatientInformation")
		{
            _informations = new NamedList<ParagraphVM>(null, 4);
            // PatientId, ExamDate, LMP, GestationalAge and EstimateDueDate are created with
            // IsEnabled false, while the other paragraphs keep their default.
            PatientId = new ParagraphStringVM("PatientID", null, null,1024){IsEnabled=false};
            Gender = new ParagraphVM<GenderType>("Gender", null, null);
            FullName = new ParagraphNameVM("Name", null, null,20);
            PerformingPhysician = new ParagraphNameVM("PerformingPhysician", null, null,20);
            ReferringPhysician = new ParagraphNameVM("ReferringPhysician", null, null,20);
            Operator = new ParagraphNameVM("Operator", null, null,20);
            Age = new ParagraphAgeVM("Age", null, null);
            ExamDate = new ParagraphVM<DateTime>("ExamDate", null, null){IsEnabled=false};
            LMP = new ParagraphVM<DateTime>("LMP", null, null){IsEnabled=false};
            GestationalAge = new ParagraphStringVM("GestationalAge", null, "LMP",1024);
            GestationalAge.IsEnabled = false;
            EstimateDueDate = new ParagraphVM<DateTime>("EstimateDueDate", null, "LMP"){IsEnabled=false};
            Species = new ParagraphVM<SpeciesType>("Species", null, null);
            Breed = new ParagraphStringVM("Breed", null, null,1024);
            Owner = new ParagraphNameVM("Owner", null, null,20);
            // The order of these Add calls is the order in which Informations exposes the
            // paragraphs, so reordering here reorders the section.
            _informations.Add(FullName);
            _informations.Add(PatientId);
            _informations.Add(Gender);
            _informations.Add(Age);
            _informations.Add(Species);
            _informations.Add(Breed);
            _informations.Add(Owner);
            _informations.Add(GestationalAge);
            _informations.Add(EstimateDueDate);
            _informations.Add(LMP);
            _informations.Add(ExamDate);
            _informations.Add(PerformingPhysician);
            _informations.Add(ReferringPhysician);
            _informations.Add(Operator);
		}
        /// <summary>
        /// This section reports itself as working regardless of its contents.
        /// </summary>
        public override bool IsWorking
        {
            get { return true; }
        }
        protected override void OnUpdate(ExamInfo examInfo)
		{
            
            base.OnUpdate(examInfo);
            // With no exam, every field is reset to a "no value" marker: empty text, NotSelected
            // for enums, int.MinValue for age and DateTime.MinValue for dates. The three obstetric
            // rows are hidden.
            if (examInfo == null)
            {
                PatientId.Value = string.Empty;
                Gender.Value = GenderType.NotSelected;
                FullName.Value = string.Empty;
                PerformingPhysician.Value = string.Empty;
                ReferringPhysician.Value = string.Empty;
                Operator.Value = string.Empty;
                Age.Value = int.MinValue;
                ExamDate.Value = DateTime.MinValue;
                LMP.Value = DateTime.MinValue;
                LMP.IsVisible = false;
                GestationalAge.Value =string.Empty;
                GestationalAge.IsVisible = false;
                EstimateDueDate.Value=DateTime.MinValue;
                EstimateDueDate.IsVisible=false;
                Species.Value = SpeciesType.NotSelected;
                Breed.Value = string.Empty;
                Owner.Value = string.Empty;
                // Uses the product-level SceneMode because there is no patient to read one from;
                // the animal rows show only when it equals 1.
                Species.IsVisible = Breed.IsVisible = Owner.IsVisible = (SceneMode == 1);
            }
            else
            {
                PatientId.Value = examInfo.Patient.PatientId;
                Gender.Value = examInfo.Patient.Gender;
                FullName.Value = examInfo.Patient.FullName;
                PerformingPhysician.Value = examInfo.PerformingPhysician;
                ReferringPhysician.Value = examInfo.ReferringPhysician;
                Operator.Value = examInfo.Operator;
                // A missing age maps to int.MinValue, the same marker used in the cleared case
                // above.
                Age.Value = examInfo.Patient.Age ?? int.MinValue;
                ExamDate.Value = examInfo.ExamDate;
                // LMP, gestational age and due date are each shown only when the exam actually
                // holds that value. Their missing values still get the same markers as the cleared
                // case.
                LMP.Value = examInfo.OBInfo.LMP ?? DateTime.MinValue;
                LMP.IsVisible=examInfo.OBInfo.LMP.HasValue;
                // Passes the gestational age with the day unit and the unit chosen in the measure
                // settings. A missing age is passed as int.MinValue, but the next line hides the
                // row.
                GestationalAge.UpdateValue(examInfo.OBInfo.GestationalAge ?? int.MinValue ,Unit.day, MeasureSettingVM.Instance.GAUnit);
                GestationalAge.IsVisible = examInfo.OBInfo.GestationalAge.HasValue;
                EstimateDueDate.Value = examInfo.OBInfo.EstimateDueDate ?? DateTime.MinValue;
                EstimateDueDate.IsVisible = examInfo.OBInfo.EstimateDueDate.HasValue;
                Species.Value = examInfo.Patient.Species;
                Breed.Value = examInfo.Patient.Breed;
                Owner.Value = examInfo.Patient.Owner;
                // This check must stay after the visibility lines above because it overrides them.
                // A patient SceneMode of 0 hides the animal rows. Any other value shows those rows
                // and hides gestational age and due date even when the exam has them, while LMP
                // keeps the visibility set earlier.
                if (examInfo.Patient.SceneMode == 0)
                {
                    Species.IsVisible = Breed.IsVisible = Owner.IsVisible  = false;
                }
                else
                {
                    Species.IsVisible = Breed.IsVisible = Owner.IsVisible = true;
                    GestationalAge.IsVisible = false;
                    EstimateDueDate.IsVisible = false;
                }
            }
		}
	}
}
