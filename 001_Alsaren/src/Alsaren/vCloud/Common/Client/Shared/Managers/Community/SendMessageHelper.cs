using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Community
{
    /// <summary>
    /// Sends a picked image file to a chat: the image and its preview are copied into the account's
    /// chat folder, then sent as an image message.
    /// </summary>
    internal static class SendMessageHelper
    {
        public static void SendImageMessage(string chatTableId, string imagePath)
        {
            var id = IdHelper.Generate<string>();
            var image = new UserPickedImage(id, imagePath, chatTableId);
            AppManager.Instance.GetManager<ILocalDataManager>().Store(image);
            // An image that could not be read is not copied, and nothing is sent.
            if (image.AbsoluteNewImagePath == null)
            {
                return;
            }

            AppManager.Instance.GetManager<IMessageManager>().SendMessage(new ImageMessageParameter(id, chatTableId,
                image.RelativePreviewImagePath, image.RelativeNewImagePath, image.AbsolutePreviewImagePath, image.AbsoluteNewImagePath));
        }
    }
}
