/*
 * A sent image message. Relative image and preview paths are parsed from the content, resolved
 * under the account folder, and the preview bytes are read if the file exists. On touch, a failed
 * send is resent; otherwise ImageTapped is raised for the view to open the full image through
 * CreateFullImage. Resending passes both the relative and the absolute paths.
 */
using System;
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.My
{
    internal class MyImageMessageViewModel : MyMessageBaseViewModel, IImageMessageViewModel
    {
        private readonly string _relativePreviewImpagePath;
        private readonly string _absolutePreviewImpagePath;
        private readonly string _relativeImagePath;
        private readonly string _absoluteImagePath;

        public byte[] PreviewImage { get; }

        /// <summary>
        /// The event for user interaction wit UI
        /// </summary>
        public event EventHandler ImageTapped;

        public MyImageMessageViewModel(LocalMessage message)
            : base(message.TableId, message.Id, message.UpdateTime, message.SenderId, message.Status, message.TransferId)
        {
            string imagePath;
            string previewImagePath;
            // If parsing fails, all four paths and PreviewImage stay null.
            if (ImageMessageParameter.TryParseSendContent(message.Content, out imagePath,out previewImagePath))
            {
                //由于数据库存储有一个文件名长度限制，对库取下来的文件还需要拼目录
                _relativeImagePath = imagePath;
               
                _relativePreviewImpagePath = previewImagePath;

                // Path.Combine joins the account folder with the stored relative path, for example
                // "acc" and "img/p.jpg" give "acc/img/p.jpg".
                _absolutePreviewImpagePath = Path.Combine(PlatformManager.AccountIdFolder, _relativePreviewImpagePath);

                _absoluteImagePath = Path.Combine(PlatformManager.AccountIdFolder, _relativeImagePath);

                    // The preview is read synchronously in the constructor. A missing file leaves
                    // PreviewImage null without error.
                    if (File.Exists(_absolutePreviewImpagePath))
                    {
                        PreviewImage = File.ReadAllBytes(_absolutePreviewImpagePath);
                    }
            }
        }

        /// <summary>
        /// Create the view model of full image
        /// </summary>
        /// <returns>The view model of full image</returns>
        public IFullImageViewModel CreateFullImage()
        {
            return new MyFullImageViewModel(_absoluteImagePath);
        }

        protected override void OnTouch(object obj)
        {
            if (Status == MessageStatus.SendFail)
            {
                ResendMessage();
                return;
            }

            // Every status except SendFail, including Sending, raises ImageTapped.
            ImageTapped?.Invoke(this, EventArgs.Empty);
        }

        protected override IMessageContentParameter GetMessageParameter(string messageId, string chatTableId)
        {
            return new ImageMessageParameter(messageId, chatTableId, _relativePreviewImpagePath, _relativeImagePath, _absolutePreviewImpagePath, _absoluteImagePath);
        }
    }
}
