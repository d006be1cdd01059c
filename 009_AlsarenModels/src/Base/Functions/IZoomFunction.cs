using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// Zoom moves from PreWriteZoom to WriteZoom, and ReadZoom is zoom of a stored image.
    /// </summary>
    public enum ZoomStatus
    {
        [System.ComponentModel.Description("None")]
        None = 0,

        [System.ComponentModel.Description("PreWriteZoom")]
        PreWriteZoom,

        [System.ComponentModel.Description("WriteZoom")]
        WriteZoom,

        [System.ComponentModel.Description("ReadZoom")]
        ReadZoom
    }
    /// <summary>
    /// A zoom function can link two visual areas, one acting as master and one as slave.
    /// </summary>
    public interface IZoomFunction: IFunction, INamedObject<string>
    {
        /// <summary>
        /// zoom status
        /// </summary>
        ZoomStatus ZoomStatus {get;set;}
        /// <summary>
        /// slave
        /// 不要在这个函数中修改ZoomMode，涉及到 zoom 模式下，获取区域的具体问题，统一放在TissueZoomFunction 里面去修改
        /// 获取可以与 zoom 发生联动的 VisualArea
        /// </summary>
        /// <param name="currentVisualArea">当前区域</param>
        /// <param name="slaveArea">从动区域，即左侧纵向二维</param>
        /// <param name="masterArea">主动区域，即右侧纵向二维</param>
        void GetVisualAreas(IVisualArea currentVisualArea, out IVisualArea slaveArea, out IVisualArea masterArea);

        /// <summary>
        /// zoom is running
        /// </summary>
        bool Running { get;  }
    }
}
