/*
 * Full-size view of an image that may still need downloading. The constructor resolves the local
 * path for the chat table and image token. If the file exists, it is read at once and IsLoading is
 * cleared; otherwise the view subscribes to the full-image receive queue and enqueues the token.
 * OnImageReceived loads the file when the event carries this view's transfer id and the file is
 * now on disk, then clears IsLoading.
 */
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.Other
{
    internal class OtherFullImageViewModel : ViewModel, IFullImageViewModel
    {
        private byte[] _displayImage;
        /// <summary>
        /// Left at its default when the image was already on disk, since nothing is enqueued then.
        /// </summary>
        private readonly TransferId _transferId;
        private readonly string _imagePath;
        private readonly IMessageManager _messageManager;

        public byte[] DisplayImage
        {
            get
            {
                return _displayImage;
            }
            set
            {
                if (value != _displayImage)
                {
                    _displayImage = value;
                    OnPropertyChanged(nameof(DisplayImage));
                }
            }
        }

        private bool _isLoading;

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            private set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    OnPropertyChanged(nameof(IsLoading));
                }
            }
        }

        public OtherFullImageViewModel(string chatTableId, string messageId, string imageToken)
        {
            // Starts true, so the view reports loading until one of the two paths has produced
            // bytes.
            IsLoading = true;

            _messageManager = AppManager.Instance.GetManager<IMessageManager>();
            _imagePath = vCloudClient.ImageMessageParameter.GetReceivedImagePath(chatTableId, imageToken);

            if (!File.Exists(_imagePath))
            {
                _messageManager.ReceiveFullImageQueue.FullImageReceived += OnImageReceived;
                _transferId = _messageManager.ReceiveFullImageQueue.Enqueue(chatTableId, messageId, imageToken);
            }
            else
            {
                DisplayImage = File.ReadAllBytes(_imagePath);
                IsLoading = false;
            }
        }

        public override void Dispose()
        {
            _messageManager.ReceiveFullImageQueue.FullImageReceived -= OnImageReceived;
            base.Dispose();
        }

        private void OnImageReceived(object sender, MessageData e)
        {
            // There is no status check here: the file's presence is the success test, and a
            // matching event with no file keeps IsLoading true.
            if (e.TransferId == _transferId && File.Exists(_imagePath))
            {
                DisplayImage = File.ReadAllBytes(_imagePath);
                IsLoading = false;
            }
        }
    }
}
