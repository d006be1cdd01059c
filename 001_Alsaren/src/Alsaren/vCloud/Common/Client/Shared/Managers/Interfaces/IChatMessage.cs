/*
 * Chat message model: id, owning table id, sender id, content, time and whether it came from self.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// Chat message interface
    /// </summary>
    public interface IChatMessage : IClientModel
    {
        string Id { get; }

        string TableId { get; }

        string SenderId { get; }

        string Content { get; }

        DateTime Time { get; }

        bool IsFromSelf { get; }
    }
}
