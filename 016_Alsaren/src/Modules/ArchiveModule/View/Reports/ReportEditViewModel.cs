/*
 * Holds the state of the report editor: six fixed report sections, kept in one named list, and a
 * list of template sections in which one becoming visible hides every other. The constructor
 * builds the sections, registers four report templates with ReportTemplate and adds a
 * DefaultTemplateSection. Update passes an exam to each section. Activation copies IsActive to
 * every section, deletes .xps files from the report repository, and can switch the default
 * section's template to OB or REPRO. CreateFixedReport hands this view model to the selected
 * template of the visible default section, or returns null.
 */
using System;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ArchiveModule.View.Reports.Sections;
using Alsaren.Modules.ArchiveModule.View.Reports.Templates;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule.View.Reports
{
    public class ReportEditViewModel : ActivableViewModel
    {
        /// <summary>
        /// Registered template sections; OnTemplateSectionIsVisibleChanged hides the others when
        /// one is shown.
        /// </summary>
        private readonly NotificationList<TemplateSection> _templateSections = new NotificationList<TemplateSection>();

        private readonly NamedList<ReportSectionBase> _sections;

        public WorkSheetSection WorkSheetSection { get; private set; }

        public ClipImagesSection ClipImageSection { get; private set; }

        public OBGraphsSection ObGraphsSection { get; private set; }

        public CommentsSection CommentSection { get; private set; }

        public HospitalInfoSection HospitalInfoSection { get; private set; }

        public PatientInfoSection PatientInfoSection { get; private set; }

        public TemplateSection TemplateSection
        {
            get
            {
                // Yields null when no template section is visible, which makes CreateFixedReport
                // return null.
                return _templateSections.FirstOrDefault(x => x.IsVisible);
            }
        }

        public INamedList<ReportSectionBase> Sections
        {
            get
            {
                return _sections;
            }
        }

        public IReadableList<TemplateSection> TemplateSections
        {
            get
            {
                return _templateSections;
            }
        }

        public ReportEditViewModel()
        {
            PatientInfoSection = new PatientInfoSection();    
            HospitalInfoSection = new HospitalInfoSection();
            CommentSection = new CommentsSection();
            ClipImageSection = new ClipImagesSection();
            ObGraphsSection = new OBGraphsSection();
            WorkSheetSection = new WorkSheetSection();

            // Update and OnIsActiveChanged reach the sections only by iterating this list, so a
            // section left out of it gets neither exam data nor activation.
            _sections = new NamedList<ReportSectionBase>()
            {
                HospitalInfoSection,
                PatientInfoSection,
                ClipImageSection,
                ObGraphsSection,
                WorkSheetSection,
                CommentSection
            };

            //Template
            ReportTemplate.RegisterTemplate(GeneralReportTemplate.TypeName, GeneralReportTemplate.CreateTemplate);
            ReportTemplate.RegisterTemplate(OBReportTemplate.TypeName, OBReportTemplate.CreateTemplate);
            ReportTemplate.RegisterTemplate(ImageOnlyTemplate.TypeName, ImageOnlyTemplate.CreateTemplate);
            ReportTemplate.RegisterTemplate(PrintOnlyTemplate.TypeName, PrintOnlyTemplate.CreateTemplate);
            // Template Section
            RegisterTemplateSection(new DefaultTemplateSection());
        }

        public void RegisterTemplateSection(TemplateSection templateSection)
        {
            // The handler is what hides the other template sections; a section added without it
            // would not take part in the exclusive visibility.
            templateSection.IsVisibleChanged += this.OnTemplateSectionIsVisibleChanged;
            _templateSections.Add(templateSection);
        }

        private void OnTemplateSectionIsVisibleChanged(object sender, EventArgs eventArgs)
        {
            var templateSection = (TemplateSection) sender;
            // Hiding a section does nothing here. The assignments in the loop below re-enter this
            // handler with IsVisible false and return at once, so there is no recursion.
            if (templateSection.IsVisible)
            {
                foreach (var otherTemplateSection in _templateSections.Where(x => !(x == templateSection)))
                {
                    otherTemplateSection.IsVisible = false;
                }
                // Raised after the others are hidden, so TemplateSection now resolves to this
                // section.
                RaisePropertyChanged(() => TemplateSection);
            }
        }

        protected override void OnIsActiveChanged()
        {
            foreach (var section in _sections)
            {
                section.IsActive = IsActive;
            }
            
            if (IsActive)
            {
                CleanUpReportRepository();
                
                // Applies only when the visible template section is the default one and a non-null
                // scan node has category exactly "OB" or a category containing "REPRO", such as
                // "REPRO_1".
                var defaultSection = TemplateSection as DefaultTemplateSection;
                if(defaultSection!=null
                    && WorkSheetSection.WorkSheet.ScanNodes.Any(x=>x!=null 
                        && (x.CategoryName=="OB" || x.CategoryName.Contains("REPRO"))))
                {
                    if(defaultSection.SelectedTemplate!=null)
                    {
                        // Replaces a selection only when one already exists. The new value is the
                        // first template named exactly "OB" or "REPRO", or null when none matches.
                        defaultSection.SelectedTemplate =
                            defaultSection.Templates.FirstOrDefault(
                                x => x != null && (x.TemplateName == "OB" || x.TemplateName == "REPRO"));
                    }
                }
            }
            // The base handler runs after the sections and the template choice are updated.
            base.OnIsActiveChanged();
        }

        internal void Update(ExamInfo exam)
        {
            foreach (var section in Sections)
            {
                section.Update(exam);
            }
        }

        public FixedReportDocument CreateFixedReport()
        {
            var defaultSection = TemplateSection as DefaultTemplateSection;
            if (defaultSection != null)
            {
                if (defaultSection.SelectedTemplate != null)
                {
                    // The template receives this whole view model and builds the report from its
                    // sections.
                    return defaultSection.SelectedTemplate.CreateFixedReport(this);
                }
            }

            return null;
        }

        /// <summary>
        /// 创建XPS报告文档时，先清除报告仓库中现有的XPS文件
        /// </summary>
        private void CleanUpReportRepository()
        {
            string reportRepositoryPath = ResourceManager.AppSettings("PathManager", "ReportRepository", @"d:\ReportRepository");
            if (Directory.Exists(reportRepositoryPath))
            {
                try
                {
                    var directoryInfo = new DirectoryInfo(reportRepositoryPath);
                    // GetFiles without a SearchOption looks only in the top directory, so .xps
                    // files in subfolders stay.
                    var xpsFileInfos = directoryInfo.GetFiles("*.xps");
                    foreach (var fileInfo in xpsFileInfos)
                    {
                        // Each delete has its own try, so one file that cannot be removed is
                        // logged and the rest are still deleted.
                        try
                        {
                            File.Delete(fileInfo.FullName);
                        }
                        catch(Exception ex)
                        {
                            Logger.WriteLineError("Failed delete file{0}! ex:{1}", fileInfo, ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Catches failures while listing the directory. Errors are logged, not
                    // rethrown, so activation carries on.
                    Logger.WriteLineError("Failed CleanUpReportRepository! ex:{0}", ex);
                }
            }
        }
    }
}
