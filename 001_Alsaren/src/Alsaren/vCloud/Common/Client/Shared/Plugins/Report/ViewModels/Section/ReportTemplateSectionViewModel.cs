using System.Collections.Generic;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section
{
    /// <summary>
    /// Reprents the report template section view model.
    /// </summary>
    /// <seealso cref="Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.ViewModel" />
    public class ReportTemplateSectionViewModel : ViewModel
    {
        private readonly IReportTemplateManager _reportTemplateManager;
        private readonly IUIManager _uiManager;
        private ReportTemplateInfo _selectedTemplate;

        /// <summary>
        /// Gets the templates.
        /// </summary>
        /// <value>
        /// The templates.
        /// </value>
        public IEnumerable<ReportTemplateInfo> Templates { get; private set; }

        /// <summary>
        /// Gets or sets the selected template.
        /// </summary>
        /// <value>
        /// The selected template.
        /// </value>
        public ReportTemplateInfo SelectedTemplate
        {
            get
            {
                return _selectedTemplate;
            }

            set
            {
                // Null is ignored, so once a template is set it cannot be cleared. This also means
                // that when no template matches, the previous value is kept.
                if (!ReferenceEquals(_selectedTemplate, value) && value != null)
                {
                    _selectedTemplate = value;
                    // The gestational-age flag is recomputed before the change notification so
                    // that bindings read the updated value.
                    UpdateHasUserDefinedGestationalAge();
                    this.OnPropertyChanged(() => SelectedTemplate);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has user defined gestational age.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has user defined gestational age; otherwise, <c>false</c>.
        /// </value>
        public bool HasUserDefinedGestationalAge { get; private set; }

        /// <summary>
        /// Gets the set default template command.
        /// </summary>
        /// <value>
        /// The set default command.
        /// </value>
        public ButtonCommand SetDefaultTemplateCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportTemplateSectionViewModel"/> class.
        /// </summary>
        /// <param name="reportData">The report data.</param>
        public ReportTemplateSectionViewModel(ReportData reportData)
        {
            Description = "ReportTemplate";
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _reportTemplateManager = AppManager.Instance.GetManager<IReportTemplateManager>();
            // The templates are read once at construction; later changes in the manager are not
            // reflected here.
            Templates = _reportTemplateManager.GetAllTemplates();

            // An empty stored template name falls back to the first template. A name that matches
            // no template yields null, which the setter ignores.
            SelectedTemplate = string.IsNullOrEmpty(reportData.ReportInfo.Template) ? 
                Templates.FirstOrDefault() : Templates.FirstOrDefault(t => t.Name == reportData.ReportInfo.Template);
            SetDefaultTemplateCommand = new ButtonCommand(SetDefaultReportTemplate, "SetDefault");
            this.OnPropertyChanged(() => SetDefaultTemplateCommand);
        }

        /// <summary>
        /// Sets the default report template.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void SetDefaultReportTemplate(object obj)
        {
            // If no template was ever selected, SelectedTemplate is null and the failure message is shown.
            _uiManager.ShowHintMessage(SelectedTemplate != null && _reportTemplateManager.SetDefaultReportTemplate(SelectedTemplate.Name) ? "DefaultTemplateSetSuccessful" : "DefaultTemplateSetFailed");
        }

        /// <summary>
        /// Updates the has user defined gestational age.
        /// </summary>
        private void UpdateHasUserDefinedGestationalAge()
        {
            // If the template has no PatientInfo section, the flag keeps its previous value rather
            // than being reset to false.
            if(_selectedTemplate.Sections.FirstOrDefault(s=>s.SectionType == ReportSectionType.PatientInfo) is PatientInfoSection section)
            {
                // The flag is true only when the template has a user-defined patient field named
                // "GestationalWeeksWithoutColon".
                HasUserDefinedGestationalAge = section.PatientInfos.Any(p => p.Name == "GestationalWeeksWithoutColon" && p.PatientInfoType == PatientInfoType.UserDefined);
            }
        }
    }
}
