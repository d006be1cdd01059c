using System;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid.ImageProcess;
// using Alsaren.vCloud.Common.Client.Services.Interfaces.Carotid; (a namespace of another version: nothing here comes from it)

namespace vCloud.Windows.Displayers.CarotidDisplayer.Manager
{
    /// <summary>
    /// Holds the model's image parameters and raises ImageParameterChanged so that views can redraw
    /// from ParameterWrapper.
    /// </summary>
    internal interface ICarotidModelAdjustManager : IClientManager
    {
        /// <summary>
        /// 图像参数包装对象
        /// </summary>
        ImageParameterWrapper ParameterWrapper { get; }
        /// <summary>
        /// 图像参数更改事件
        /// </summary>
        event EventHandler<Carotid3DImagesArgBase> ImageParameterChanged;
        /// <summary>
        /// 调整截图
        /// </summary>
        /// <param name="imagePath">图片路径</param>
        void AdjustClipImage(string imagePath);

        /// <summary>
        /// Returns a folder path, not a file path.
        /// </summary>
        string GetSurfaceFolder();
    }
}
