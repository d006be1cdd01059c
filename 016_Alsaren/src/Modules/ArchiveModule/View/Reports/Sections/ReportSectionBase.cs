/*
 * Defines the common base for report sections: a named view model whose name and description both
 * take the section title. It carries change-notifying IsActive and IsSelected flags and an Update
 * entry point that forwards exam data to an overridable OnUpdate. It also defines snapshot
 * variants of several sections, which report themselves as working and preload placeholder text or
 * force rows visible. ReportTemplateSnapShotContext builds one of each snapshot section together.
 */
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.View;

using System.Linq.Expressions;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.MeasureModule.View.WorkSheets;
using Alsaren.Models.IO;
using Alsaren.Services.InputServices;
namespace Alsaren.Modules.ArchiveModule.View.Reports.Sections
{
    public abstract class ReportSectionBase : ViewModel, INamedObject<string>
    {
        /// <summary>
        /// Read once at construction from the product resource "ApplicableSceneMode", defaulting to
        /// 0 when absent. PatientInfoSection compares it with 1.
        /// </summary>
        protected int SceneMode { get; private set; }
        protected ReportSectionBase(string title)
        {
            Name = title;
            Description = title;
            SceneMode = ResourceManager.GetValue<int>("Product-GeneralSpecification", "ApplicableSceneMode", 0);
        }
        public abstract bool IsWorking { get; }
        public string Name { get; private set; }
        private bool _isActive;
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // An unchanged value is ignored, so the hook and the notification fire only on
                // real changes. The subclass hook runs before PropertyChanged, so listeners see
                // the state after the subclass has reacted.
                if (_isActive != value)
                {
                    _isActive = value;
                    OnIsActiveChanged();
                    RaisePropertyChanged(() => IsActive);
                }
            }
        }
        protected virtual void OnIsActiveChanged() { }
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Same pattern as IsActive: the hook runs first, then the notification, and only
                // when the value differs.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnIsSelectedChanged();
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }
        protected virtual void OnIsSelectedChanged() { }
        /// <summary>
        /// The only way in from outside is this internal method; subclasses put their refresh logic
        /// in OnUpdate, whose base version does nothing.
        /// </summary>
        internal void Update(ExamInfo examInfo)
        {
            OnUpdate(examInfo);
        }

        protected virtual void OnUpdate(ExamInfo examInfo) { }

    }
    public class SnapShotCommentsSection : CommentsSection
    {
        public override bool IsWorking
        {
            get { return true; }
        }
        internal SnapShotCommentsSection()
        {
        }
    }
    public class SnapShotHospitalInfoSection : HospitalInfoSection
    {
        internal SnapShotHospitalInfoSection()
        {
            // The hospital fields are filled with their own translated labels as placeholder text.
            HospitalName.Value = TranslateHelper.Translate("Hospitalname");
            Department.Value = TranslateHelper.Translate("Department");
            Address.Value = TranslateHelper.Translate("Address");
        }
    }
    public class SnapShotPatientInfoSection : PatientInfoSection
    {
        internal SnapShotPatientInfoSection()
        {
            // Forces the obstetric rows visible and puts the translated label in the name field. A
            // later Update(null) hides these rows again, because the inherited OnUpdate clears
            // them.
            LMP.IsVisible = true;
            GestationalAge.IsVisible = true;
            EstimateDueDate.IsVisible = true;
            FullName.Value = TranslateHelper.Translate("Name");
        }
    }
    public class SnapShotClipImagesSection : ClipImagesSection
    {
        public override bool IsWorking
        {
            get { return true; }
        }
        internal SnapShotClipImagesSection()
        {
        }
    }
    public class SnapshotOBGraphsSection : OBGraphsSection
    {
        public override bool IsWorking
        {
            get { return true; }
        }
        internal SnapshotOBGraphsSection()
        {
        }
    }
    public class SnapShotWorkSheetSection : WorkSheetSection
    {
        public override bool IsWorking
        {
            get { return true; }
        }
        internal SnapShotWorkSheetSection()
        {
        }
    }
    public class ReportTemplateSnapShotContext
    {
        public WorkSheetSection WorkSheetSection { get; private set; }
        public ClipImagesSection ClipImageSection { get; private set; }
        public OBGraphsSection ObGraphsSection { get; private set; }
        public CommentsSection CommentSection { get; private set; }
        public HospitalInfoSection HospitalInfoSection { get; private set; }
        public PatientInfoSection  PatientInfoSection { get; private set; }
        /// <summary>
        /// Creates one snapshot section of each kind and exposes each through its base section
        /// type.
        /// </summary>
        internal ReportTemplateSnapShotContext()
        {
            PatientInfoSection = new SnapShotPatientInfoSection();
            HospitalInfoSection = new SnapShotHospitalInfoSection();
            CommentSection = new SnapShotCommentsSection();
            ClipImageSection = new SnapShotClipImagesSection();
            ObGraphsSection = new SnapshotOBGraphsSection();
            WorkSheetSection = new SnapShotWorkSheetSection();
        }
    }
}
