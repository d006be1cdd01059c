using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels
{
    /// <summary>
    /// Page showing a report: the template it is laid out by and the report's content.
    /// </summary>
    public abstract class ReportPageViewModelBase : BasePageViewModel
    {
        private ReportViewModel _reportViewModel = new ReportViewModel();

        public ReportTemplateInfo ReportTemplateInfo { get; set; }

        public ReportViewModel ReportViewModel
        {
            get { return _reportViewModel; }
            set
            {
                if (_reportViewModel != value)
                {
                    _reportViewModel = value;
                    OnPropertyChanged(() => ReportViewModel);
                }
            }
        }
    }
}
