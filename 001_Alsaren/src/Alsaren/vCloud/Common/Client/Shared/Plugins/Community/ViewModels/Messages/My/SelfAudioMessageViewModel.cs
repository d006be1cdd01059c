/*
 * View model for a voice message sent by the current account, shown through the user-message base
 * with a translated "Myself" label and the account's own avatar. It parses the content into an
 * audio token and duration and maps the token to the received-audio path for the chat table; if
 * that file is absent, it enqueues a Wav download on the message manager's receive queue. The
 * FileDataReceived handler, attached in the constructor until Dispose, sets HasDownloaded once the
 * matching transfer succeeds. A touch before then requests this message's download; afterwards it
 * raises Play with the path.
 */
using System;
using System.IO;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.Other;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.My
{
    /// <summary>
    /// 自己发出去的语音
    /// </summary>
    internal class SelfAudioMessageViewModel : UserMessageBaseViewModel, IAudioMessageViewModel
    {
        private readonly IMessageManager _messageManager;
        /// <summary>
        /// Id returned by Enqueue; incoming FileDataReceived events are compared against it so that
        /// other messages' transfers are ignored.
        /// </summary>
        private TransferId _transferId;

        private readonly string _audioToken;

        private bool _hasDownloaded;

        public bool HasDownloaded
        {
            get
            {
                return _hasDownloaded;
            }
            set
            {
                if (_hasDownloaded != value)
                {
                    _hasDownloaded = value;
                    OnPropertyChanged(nameof(HasDownloaded));
                }
            }
        }

        /// <summary>
        /// Always the send-success icon, loaded again on every read.
        /// </summary>
        public byte[] SendStatusImage => LoadImageHelper.LoadImageBytes("SendSuccess", true);

        public int DurationInSeconds { get; }

        private string _audioPath;

        public string AbsoluteAudioPath => _audioPath;

        public event EventHandler<string> Play;

        public SelfAudioMessageViewModel(LocalMessage message)
            : base(message.TableId, message.Id, message.UpdateTime,
                   message.SenderId, TranslateHelper.Translate("Myself"), UserAvatarHelper.GetMyAvatar())
        {
            _messageManager = AppManager.Instance.GetManager<IMessageManager>();

            // Subscribed before parsing, so the handler is attached even when parsing fails and no
            // download is started.
            _messageManager.ReceiveFileDataQueue.FileDataReceived += OnMessageReceived;

            string audioToken;
            int durationInSeconds;
            if (vCloudClient.AudioMessageParameter.TryParseSelfSendContent(message.Content, out audioToken, out durationInSeconds))
            {
                DurationInSeconds = durationInSeconds;
                _audioToken = audioToken;
                _audioPath = vCloudClient.AudioMessageParameter.GetReceivedAudioPath(TableId, _audioToken);

                if (!File.Exists(_audioPath))
                {
                    DownloadAudio();
                }
                else
                {
                    HasDownloaded = true;
                }
            }
        }

        private void OnMessageReceived(object sender, MessageData e)
        {
            // Only a successful receive of this message's own transfer marks it downloaded;
            // otherwise HasDownloaded stays false, so a later touch requests the file again.
            if (_transferId == e.TransferId && e.Status == MessageStatus.ReceiveSuccess)
            {
                HasDownloaded = true;
            }
        }

        private void DownloadAudio()
        {
            HasDownloaded = false;
            _transferId = _messageManager.ReceiveFileDataQueue.Enqueue(TableId, MessageId, _audioToken,
                                                                       DownloadDataType.Wav);
        }

        protected override void OnTouch(object obj)
        {
            AutoPlayAudioQueue.Instance.Cancel();

            if (!HasDownloaded)
            {
                // A touch on an undownloaded message requests the download of this message id
                // right away and plays nothing this time.
                _messageManager.ReceiveFileDataQueue.DownloadDataImmediatelly(MessageId);
                return;
            }

            if (File.Exists(AbsoluteAudioPath))
            {
                Play?.Invoke(this, AbsoluteAudioPath);
            }
        }

        public override void Dispose()
        {
            _messageManager.ReceiveFileDataQueue.FileDataReceived -= OnMessageReceived;

            _audioPath = null;
            OnPropertyChanged(() => AbsoluteAudioPath);
        }
    }
}
