/*
 * Declares the live video feature, set up through IFeature. It reports a terminal's online status
 * and opens or closes a terminal's live video for a LoginSource. It raises VideoOpend with a
 * collection of UrlNotification.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Client.Live;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public interface ILive : IFeature
    {
        event EventHandler<IEnumerable<UrlNotification>> VideoOpend;

        string AccountId { get; }

        Task<TerminalOnlineStatus> CheckTerminalOnlineStatusAsync(string terminalId);

        Task<bool> PlayLiveVideoAsync(string terminalId, LoginSource source);

        Task<bool> CloseLiveVideoAsync(string terminalId, LoginSource loginSource);
    }
}
