using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Utilities;
using Alsaren.IUS.Common.Utilities.Executors;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Network
{
    /// <summary>
    /// Downloads chat files (images, audio) one at a time from the storage server their token
    /// names ("server/tokenId") and stores them in the chat table's folder. A file asked for at
    /// once moves to the head of the queue.
    /// </summary>
    public class ReceiveFileDataQueue
    {
        private readonly List<ReceiveDataContext> _contexts = new List<ReceiveDataContext>();
        private readonly SequenceExecutor<ReceiveDataContext> _executor = new SequenceExecutor<ReceiveDataContext>("ReceiveFileDataQueue");
        private readonly ILocalDataManager _localDataManager;

        /// <summary>
        /// Raised after each download, with ReceiveSuccess or ReceiveFail.
        /// </summary>
        public event EventHandler<MessageData> FileDataReceived;

        public ReceiveFileDataQueue()
        {
            _localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
        }

        public TransferId Enqueue(string chatTableId, string messageId, string token, DownloadDataType dataType)
        {
            var context = new ReceiveDataContext(new TransferId(IdHelper.Generate<string>()), messageId, chatTableId, token, dataType);
            lock (_contexts)
            {
                _contexts.Add(context);
            }
            // Each job downloads the context at the head of the queue, which need not be its own.
            _executor.Add(DownloadNext, context);
            return context.TransferId;
        }

        public void DownloadDataImmediatelly(string messageId)
        {
            lock (_contexts)
            {
                var context = _contexts.FirstOrDefault(c => c.Id == messageId);
                if (context != null)
                {
                    _contexts.Remove(context);
                    _contexts.Insert(0, context);
                }
            }
        }

        public void Dispose()
        {
            _executor.Dispose();
            lock (_contexts)
            {
                _contexts.Clear();
            }
        }

        private bool DownloadNext(ReceiveDataContext _)
        {
            ReceiveDataContext context;
            lock (_contexts)
            {
                if (!_contexts.Any())
                {
                    return true;
                }
                context = _contexts[0];
                _contexts.RemoveAt(0);
            }

            var status = MessageStatus.ReceiveFail;
            try
            {
                var tokenId = MessageBaseParameter.GetTokenIdFromToken(context.Token);
                var creator = new TcpCreator(MessageBaseParameter.GetStorageServerPathFromToken(context.Token));
                var data = StorageFileHelper.DownloadFile(tokenId, creator);
                if (data.Any())
                {
                    if (context.DataType == DownloadDataType.Wav)
                    {
                        _localDataManager.Store(new AudioDownloadData(context.ChatTableId, tokenId, data));
                    }
                    else
                    {
                        _localDataManager.Store(new ImageDownloadData(context.ChatTableId, tokenId, data));
                    }
                    status = MessageStatus.ReceiveSuccess;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Download chat file {context.Token} failed:{e}");
            }

            FileDataReceived?.Invoke(this, new MessageData(context.TransferId, status));
            return true;
        }
    }
}
