using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Common.Storage.Download
{
    /// <summary>
    /// Sends a message to a server and hands back its answer.
    /// </summary>
    public interface ILeafAgency : IDisposable
    {
        Message AgencySend(Message message);
    }
}
