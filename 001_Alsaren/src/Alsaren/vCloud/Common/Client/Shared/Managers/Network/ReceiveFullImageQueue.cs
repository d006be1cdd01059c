/*
 * Downloads full-size chat images through a private ReceiveFileDataQueue. Enqueue passes each
 * request on with the Image data type, and each download that queue finishes is raised again as
 * FullImageReceived.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Network
{
    /// <summary>
    /// Downloads full-size chat images, apart from the previews and audio of ReceiveFileDataQueue.
    /// </summary>
    public class ReceiveFullImageQueue
    {
        private readonly ReceiveFileDataQueue _queue = new ReceiveFileDataQueue();

        public event EventHandler<MessageData> FullImageReceived;

        public ReceiveFullImageQueue()
        {
            // The sender is replaced by this wrapper, so handlers never see the inner queue.
            _queue.FileDataReceived += (sender, e) => FullImageReceived?.Invoke(this, e);
        }

        public TransferId Enqueue(string chatTableId, string messageId, string imageToken)
        {
            return _queue.Enqueue(chatTableId, messageId, imageToken, DownloadDataType.Image);
        }

        public void Dispose()
        {
            _queue.Dispose();
        }
    }
}
