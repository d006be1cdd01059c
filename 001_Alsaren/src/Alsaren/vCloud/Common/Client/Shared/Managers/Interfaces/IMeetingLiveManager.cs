using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.RemoteConsultation;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// The consultation meeting this client is in, if any.
    /// </summary>
    public interface IMeetingLiveManager : IClientManager
    {
        /// <summary>
        /// The consultation held in the meeting (its terminal is the one whose live is shown), or
        /// null.
        /// </summary>
        ConsultationRecord ConsultationInfo { get; }
    }
}
