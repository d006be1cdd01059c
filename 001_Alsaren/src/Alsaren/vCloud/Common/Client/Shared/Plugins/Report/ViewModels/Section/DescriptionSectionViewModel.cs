/*
 * Report description section: it reuses the term section base and loads the stored
 * ReportInfo.Descriptions into Text under the Description heading.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section
{
    /// <summary>
    /// 描述SectionViewModel
    /// 继承大病历描述ViewModel复用其功能
    /// </summary>
    public class DescriptionSectionViewModel : TermSectionViewModelBase
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="reportData"></param>
        public DescriptionSectionViewModel(ReportData reportData)
        {
            Description = "Description";
            // Reads ReportInfo directly, so reportData and its ReportInfo must be non-null.
            Text = reportData.ReportInfo.Descriptions;
        }
    }
}
