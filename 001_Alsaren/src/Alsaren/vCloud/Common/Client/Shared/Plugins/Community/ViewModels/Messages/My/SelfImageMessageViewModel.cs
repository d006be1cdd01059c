/*
 * View model for an image the current account sent, shown with a translated "Myself" label and the
 * account's own avatar. The content parses into a full-image token and a preview token. If the
 * preview already sits at the received-image path for the table, it is read at once; otherwise a
 * placeholder is shown while a preview download is queued. That download's handler is removed
 * after the first matching success, at which point the real preview bytes replace the placeholder.
 * Tapping a downloaded preview raises ImageTapped, and CreateFullImage opens a full-size view that
 * fetches the full token on demand.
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
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.Other;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.My
{
    /// <summary>
    /// 自己发出去的图片
    /// </summary>
    internal class SelfImageMessageViewModel : UserMessageBaseViewModel, IImageMessageViewModel
    {
        /// <summary>
        /// Plain field with no change notification; it only gates OnTouch.
        /// </summary>
        private bool _hasDownloaded;

        private byte[] _previewImage;

        public byte[] PreviewImage
        {
            get
            {
                return _previewImage;
            }
            set
            {
                // Compared by reference, so a new byte array always notifies, even with identical
                // contents.
                if (value != _previewImage)
                {
                    _previewImage = value;
                    OnPropertyChanged(nameof(PreviewImage));
                }
            }
        }

        public byte[] SendStatusImage => LoadImageHelper.LoadImageBytes("SendSuccess", true);

        private readonly IMessageManager _messageManager;
        private TransferId _transferId;
        private readonly string _previewImageToken;
        private readonly string _previewImagePath;
        private readonly string _imageToken;

        public event EventHandler ImageTapped;

        public SelfImageMessageViewModel(LocalMessage message)
            : base(message.TableId, message.Id, message.UpdateTime,
                   message.SenderId, TranslateHelper.Translate("Myself"), UserAvatarHelper.GetMyAvatar())
        {
            _messageManager = AppManager.Instance.GetManager<IMessageManager>();

            string imageToken;
            string previewImageToken;
            if (vCloudClient.ImageMessageParameter.TryParseSelfSendContent(message.Content,
                                            out imageToken, out previewImageToken))
            {
                _imageToken = imageToken;
                _previewImageToken = previewImageToken;
                _previewImagePath = vCloudClient.ImageMessageParameter.GetReceivedImagePath(TableId, _previewImageToken);

                if (File.Exists(_previewImagePath))
                {
                    PreviewImage = File.ReadAllBytes(_previewImagePath);
                    _hasDownloaded = true;
                }
                else
                {
                    DownloadPreviewImage();
                }
            }
        }

        public IFullImageViewModel CreateFullImage()
        {
            // Uses the downloading full-image view keyed by the full-image token rather than the
            // preview token, even for the account's own message.
            return new OtherFullImageViewModel(TableId, MessageId, _imageToken);
        }

        protected override void OnTouch(object obj)
        {
            // Before the preview exists, a touch only requests this message's download right away.
            if (!_hasDownloaded)
            {
                _messageManager.ReceiveFileDataQueue.DownloadDataImmediatelly(MessageId);
                return;
            }

            if (File.Exists(_previewImagePath))
            {
                ImageTapped?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnFileReceived(object sender, MessageData e)
        {
            if (_transferId == e.TransferId && e.Status == MessageStatus.ReceiveSuccess)
            {
                // Unsubscribing before reading the file means later events for other transfers no
                // longer reach this instance.
                _messageManager.ReceiveFileDataQueue.FileDataReceived -= OnFileReceived;
                PreviewImage = File.ReadAllBytes(_previewImagePath);
                _hasDownloaded = true;
            }
        }

        private void DownloadPreviewImage()
        {
            // The placeholder is set before subscribing and enqueuing, so the view has an image
            // even if the download never completes.
            PreviewImage = LoadImageHelper.LoadImageBytes("ImageDownloading", false);
            _messageManager.ReceiveFileDataQueue.FileDataReceived += OnFileReceived;
            _transferId = _messageManager.ReceiveFileDataQueue.Enqueue(TableId, MessageId, _previewImageToken,
                                                                       DownloadDataType.Image);
        }

        public override void Dispose()
        {
            // Also covers a download that never finished, when the handler is still attached.
            _messageManager.ReceiveFileDataQueue.FileDataReceived -= OnFileReceived;
            base.Dispose();
        }
    }
}
