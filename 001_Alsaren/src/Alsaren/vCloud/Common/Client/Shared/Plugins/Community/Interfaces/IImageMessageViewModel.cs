/*
 * Internal image message view: preview bytes, an ImageTapped event, and a factory method that
 * builds the full-size image view model.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces
{
    interface IImageMessageViewModel
    {
        /// <summary>
        /// 缩略预览图.
        /// </summary>
        byte[] PreviewImage { get; }

        /// <summary>
        /// PreviewImage点击响应事件，由此呼起全尺寸FullImage.
        /// </summary>
        event EventHandler ImageTapped;

        IFullImageViewModel CreateFullImage();
    }
}
