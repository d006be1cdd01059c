/*
 * Internal full-size image view: the image bytes plus a flag that is set while the large image is
 * being loaded.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces
{
    interface IFullImageViewModel
    {
        /// <summary>
        /// 包含尺寸信息的大图.
        /// </summary>
        byte[] DisplayImage { get; }

        /// <summary>
        /// 是否正在从服务器获取大图.
        /// </summary>
        bool IsLoading { get; }
    }
}
