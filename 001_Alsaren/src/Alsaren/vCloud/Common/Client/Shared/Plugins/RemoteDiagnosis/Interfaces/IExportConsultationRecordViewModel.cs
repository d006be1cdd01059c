using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.Interfaces
{
    /// <summary>
    /// Page key the UI manager shows this page under.
    /// </summary>
    public interface IExportConsultationRecordViewModel : IPageViewModel
    {
    }
}
