/*
 * View model for a voice message received from another user. It parses the content into an audio
 * token and duration, resolves the local received-audio path, and queues a Wav download when the
 * file is missing. The FileDataReceived subscription made in the constructor lasts until Dispose.
 * When this message's transfer succeeds, it is marked downloaded and added to the auto-play queue
 * if that queue is running. A touch raises Play with the file and records the first playback both
 * in HasPlayed and through UpdateAudioMessageStatus.
 */
using System;
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Utilities;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.Other
{
    /// <summary>
    /// 对方发来的声音
    /// </summary>
    internal class OtherAudioMessageViewModel : UserMessageBaseViewModel, IAudioMessageViewModel
    {
        private readonly IMessageManager _messageManager;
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

        private bool _hasPlayed;

        public bool HasPlayed
        {
            get
            {
                return _hasPlayed;
            }
            set
            {
                if (_hasPlayed != value)
                {
                    _hasPlayed = value;
                    OnPropertyChanged(nameof(HasPlayed));
                }
            }
        }

        public int DurationInSeconds { get; }

        private string _audioPath;

        public string AbsoluteAudioPath => _audioPath;

        public event EventHandler<string> Play;

        public OtherAudioMessageViewModel(LocalMessage message, string userId, string userName, byte[] userAvatar)
            : base(message.TableId, message.Id, message.UpdateTime, userId, userName, userAvatar)
        {
            // Seeded from the stored message, so a message already played earlier starts as
            // played.
            HasPlayed = message.HasPlayed;

            _messageManager = AppManager.Instance.GetManager<IMessageManager>();

            _messageManager.ReceiveFileDataQueue.FileDataReceived += OnMessageReceived;

            string audioToken;
            int durationInSeconds;
            if (vCloudClient.AudioMessageParameter.TryParseReceiveContent(message.Content,
                                            out audioToken, out durationInSeconds))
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
            if (_transferId == e.TransferId && e.Status == MessageStatus.ReceiveSuccess)
            {
                HasDownloaded = true;
                AutoPlayAudioQueue audioPlayer = AutoPlayAudioQueue.Instance;
                // The freshly downloaded message is handed to the queue only when auto-play is
                // already running; otherwise it waits for a tap.
                if (audioPlayer.IsStarting)
                {
                    audioPlayer.Inqueue(this);
                }
            }
        }

        private void DownloadAudio()
        {
            HasDownloaded = false;
            _transferId = _messageManager.ReceiveFileDataQueue.Enqueue(TableId, MessageId, _audioToken,
                                                                       DownloadDataType.Wav);
        }

        protected override void OnTouch(object autoPlay)
        {
            // autoPlay is a boxed bool. Null or false cancels the auto-play sequence, while true
            // leaves it running.
            if (autoPlay == null || !(bool)autoPlay)
            {
                AutoPlayAudioQueue.Instance.Cancel();
            }

            if (!HasDownloaded)
            {
                // If the audio is not yet downloaded, this requests the message's download now and
                // returns without playing.
                _messageManager.ReceiveFileDataQueue.DownloadDataImmediatelly(MessageId);
                return;
            }

            if (File.Exists(_audioPath))
            {
                // The played flag is written through the message manager only on the first play,
                // so repeated taps cause no further updates.
                if (!HasPlayed)
                {
                    HasPlayed = true;
                    _messageManager.UpdateAudioMessageStatus(TableId, MessageId, true);
                }

                Play?.Invoke(this, _audioPath);
            }
        }

        public override void Dispose()
        {
            _messageManager.ReceiveFileDataQueue.FileDataReceived -= OnMessageReceived;

            // The path is cleared after unsubscribing, and AbsoluteAudioPath is announced so
            // bindings observe null.
            _audioPath = null;
            OnPropertyChanged(() => AbsoluteAudioPath);
        }
    }
}
