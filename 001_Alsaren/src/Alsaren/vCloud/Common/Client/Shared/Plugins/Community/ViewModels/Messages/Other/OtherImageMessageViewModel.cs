/*
 * View model for an image received from another user, shown with that user's name and avatar. The
 * content parses into a full-image token and a preview token. If the preview is already on disk at
 * the received-image path, it is read at once; otherwise a placeholder is shown and a preview
 * download is queued, with a handler that stays attached only until this transfer succeeds.
 * Tapping a downloaded preview raises ImageTapped, and CreateFullImage hands the full token to a
 * view that downloads the full picture on demand.
 */
using System;
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.Other
{
    /// <summary>
    /// 对方发来的图片
    /// </summary>
    internal class OtherImageMessageViewModel : UserMessageBaseViewModel, IImageMessageViewModel
    {
        /// <summary>
        /// Set on a disk hit or a successful transfer; it has no notification and only gates
        /// OnTouch.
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
                if (value != _previewImage)
                {
                    _previewImage = value;
                    OnPropertyChanged(nameof(PreviewImage));
                }
            }
        }

        private readonly IMessageManager _messageManager;
        /// <summary>
        /// Id from Enqueue; FileDataReceived events carrying any other id are ignored.
        /// </summary>
        private TransferId _transferId;
        private readonly string _previewImageToken;
        private readonly string _previewImagePath;
        private readonly string _imageToken;

        public event EventHandler ImageTapped;

        public OtherImageMessageViewModel(LocalMessage message, string userId, string userName,
                                          byte[] userAvatar) : base(message.TableId, message.Id, message.UpdateTime,
                                                                    userId, userName, userAvatar)
        {
            _messageManager = AppManager.Instance.GetManager<IMessageManager>();

            string imageToken;
            string previewImageToken;
            if (vCloudClient.ImageMessageParameter.TryParseReceiveContent(message.Content,
                                            out imageToken, out previewImageToken))
            {
                _imageToken = imageToken;
                _previewImageToken = previewImageToken;
                _previewImagePath = vCloudClient.ImageMessageParameter.GetReceivedImagePath(TableId,
                                                    _previewImageToken);

                // If parsing fails, neither branch runs: PreviewImage stays null and
                // _hasDownloaded stays false, so each touch requests a download by message id.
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
            return new OtherFullImageViewModel(TableId, MessageId, _imageToken);
        }

        protected override void OnTouch(object obj)
        {
            if (!_hasDownloaded)
            {
                _messageManager.ReceiveFileDataQueue.DownloadDataImmediatelly(MessageId);
                return;
            }

            // Even when downloaded, the file is checked again, so a preview deleted since loading
            // raises no tap.
            if (File.Exists(_previewImagePath))
            {
                ImageTapped?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnFileReceived(object sender, MessageData e)
        {
            if (_transferId == e.TransferId && e.Status == MessageStatus.ReceiveSuccess)
            {
                // The handler is removed on the first success, so no later event rereads the file.
                _messageManager.ReceiveFileDataQueue.FileDataReceived -= OnFileReceived;
                PreviewImage = File.ReadAllBytes(_previewImagePath);
                _hasDownloaded = true;
            }
        }

        private void DownloadPreviewImage()
        {
            // The placeholder stays until OnFileReceived swaps in the downloaded preview.
            PreviewImage = LoadImageHelper.LoadImageBytes("ImageDownloading", false);
            _messageManager.ReceiveFileDataQueue.FileDataReceived += OnFileReceived;
            _transferId = _messageManager.ReceiveFileDataQueue.Enqueue(TableId, MessageId, _previewImageToken,
                                                                       DownloadDataType.Image);
        }

        public override void Dispose()
        {
            // Covers a download still pending at disposal, when the handler is still attached.
            _messageManager.ReceiveFileDataQueue.FileDataReceived -= OnFileReceived;
            base.Dispose();
        }
    }
}
