/*
 * An empty internal client model with only a parameterless constructor.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Models;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    internal class ReportUploadInfo : ClientModel
    {
        public ReportUploadInfo()
        {
        }
    }
}
