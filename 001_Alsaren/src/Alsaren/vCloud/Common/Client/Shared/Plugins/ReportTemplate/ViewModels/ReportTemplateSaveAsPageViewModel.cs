/*
 * Asks for a name for a template and saves it as custom on Submit. The page's object is held by
 * reference, not copied, so the name and the custom flag are written onto that same object. Submit
 * stays disabled while the name is empty.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;
using Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels
{
    public class ReportTemplateSaveAsPageViewModel : ModalPageViewModel, IReportTemplateSaveAsPageViewModel
    {
        private string _name;
        private readonly ReportTemplateInfo _reportTemplateInfo;

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(() => Name);
                    // Changing the name re-evaluates whether OK is enabled.
                    SubmitCommand.OnCanExecuteChanged();
                    // This writes at once onto the shared template object, before any Submit.
                    _reportTemplateInfo.Name = _name;
                }
            }
        }

        public ReportTemplateSaveAsPageViewModel(ReportTemplateInfo reportTemplateInfo)
        {
            _reportTemplateInfo = reportTemplateInfo;
            SubmitCommand = new ButtonCommand(OnExecuteSubmitCommand, "OK", o => !string.IsNullOrEmpty(Name));
        }

        protected override void OnExecuteSubmitCommand(object o)
        {
            // The template is marked custom before it is saved, so it is stored as a user
            // template.
            _reportTemplateInfo.IsCustom = true;
            AppManager.Instance.GetManager<IReportTemplateManager>().SaveReportTemplate(_reportTemplateInfo);
            base.OnExecuteSubmitCommand(o);
        }
    }
}
