/*
 * Chat message for a picture, holding separate storage tokens for the preview and the full image.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class ImageMessage : ChatMessage
    {
        public string PreviewImageToken { get; }
        public string ImageToken { get; }

        /// <summary>
        /// Both tokens are stored as given, without checks.
        /// </summary>
        public ImageMessage(string id, string tableId, string senderId, string content,string previewImageToken,string imageToken, DateTime time, bool isFromSelf)
            : base(id, tableId, senderId, content, time, isFromSelf)
        {
            PreviewImageToken = previewImageToken;
            ImageToken = imageToken;
        }
    }
}
