/*
 * Wraps one saved template for the template list, keeping its name and custom flag and deleting it
 * through the manager. The list shows the translated name.
 */
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels
{
    public class ReportTemplateViewModel : ViewModel
    {
        private readonly IReportTemplateManager _reportTemplateManager;
        private ReportTemplateInfo _reportTemplateInfo;

        /// <summary>
        /// IsCustom and Name are copied once in the constructor and do not follow later
        /// replacements of ReportTemplateInfo.
        /// </summary>
        public bool IsCustom { get; set; }

        public string Name { get; private set; }

        public ReportTemplateInfo ReportTemplateInfo { get; set; }

        public ReportTemplateViewModel(ReportTemplateInfo reportTemplateInfo)
        {
            _reportTemplateManager = AppManager.Instance.GetManager<IReportTemplateManager>();
            ReportTemplateInfo = reportTemplateInfo;
            IsCustom = reportTemplateInfo.IsCustom;
            Name = reportTemplateInfo.Name;
        }

        public void Delete()
        {
            // Deletion uses the currently held ReportTemplateInfo.
            _reportTemplateManager.DeleteTemplate(ReportTemplateInfo);
        }

        public override string ToString()
        {
            // The list displays the translated name.
            return TranslateHelper.Translate(Name);
        }
    }
}
