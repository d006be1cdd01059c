using System;
using System.Windows;

namespace Alsaren.Models.Base.Modes
{
    #region Enumerations (4)

    /// <summary>
    /// A 3D axis, used by RotateEx.
    /// </summary>
    public enum AxisEnum
    {
        X, Y, Z
    }

    public enum EditRoiOperationEnum
    {
        /// <summary>
        /// 在3D的RenderMode状态下控制3D的Tackball移动和缩放等.
        /// </summary>
        TrackballMove,
        /// <summary>
        /// 捕获: 鼠标按下状态, 用于拖动ROI及ClipPlane等.
        /// </summary>
        Capture,
        /// <summary>
        /// 释放: 取消鼠标按下状态.
        /// </summary>
        Release,
        /// <summary>
        /// 四维模式下更新ROI的位置及状态等.
        /// </summary>
        MouseDown,
        /// <summary>
        /// Moves the 3D cursor.
        /// </summary>
        ThreeDCursorMove,
    }

    #endregion Enumerations
    /// <summary>
    /// 在3D的ACQ及REPLAY时与UI交互的接口.
    /// 设置的参数有:
    /// Plane
    /// Render
    /// Reverse3D
    /// Step
    /// Opacity
    /// alpha &amp; beta &amp; distance
    /// </summary>
    public interface IThreeD : IThreeDBase
    {
        #region Properties (6)

        /// <summary>
        /// 是否处于3D的前处理状态.
        /// </summary>
        /// <value><c>true</c> if [in pre3D]; otherwise, <c>false</c>.</value>
        Boolean InPre3D { get; }

        /// <summary>
        /// 判断当前是否属于坐标就绪的情况.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [coordinate ready]; otherwise, <c>false</c>.
        /// </value>
        Boolean CoordinateReady { get; }

        /// <summary>
        /// 是否可以在当先是3D状态下进行测量.
        /// </summary>
        /// <value><c>true</c> if this instance can measure; otherwise, <c>false</c>.</value>
        Boolean CanMeasure { get; }

        /// <summary>
        /// 当前是否处于Stic下.
        /// </summary>
        /// <value><c>true</c> if [in stic]; otherwise, <c>false</c>.</value>
        Boolean InStic { get; }

        /// <summary>
        /// 当前的进行WP4状态.
        /// </summary>
        /// <value>The state of the WP4.</value>
        BaseState FourDState { get; }

        /// <summary>
        /// Settable; ZoomStateChanged is raised when it changes.
        /// </summary>
        Boolean IsZoom { get; set; }

        #endregion Properties

        #region Events (7)

        /// <summary>
        /// Raised when IsZoom changes.
        /// </summary>
        event EventHandler ZoomStateChanged;

        /// <summary>
        /// Occurs when [four D state changing].
        /// </summary>
        event EventHandler<StateChangingEventArgs> FourDStateChanging;
        /// <summary>
        /// Occurs when [four D state changed].
        /// </summary>
        event EventHandler FourDStateChanged;

        /// <summary>
        /// Occurs when [enter4 D render].
        /// </summary>
        event EventHandler Enter4DRender;

        /// <summary>
        /// Occurs when [exit4 D render].
        /// </summary>
        event EventHandler Exit4DRender;

        /// <summary>
        /// Raised when CanMeasure changes.
        /// </summary>
        event EventHandler CanMeasureChanged;

        #endregion Events

        #region Methods (7)

        /// <summary>
        /// Rotates the specified delta.
        /// </summary>
        /// <param name="delta">The delta.</param>
        bool Rotate(Int32 delta);

        /// <summary>
        /// Rotates the ex.
        /// </summary>
        /// <param name="axis">The axis.</param>
        /// <param name="delta">The delta.</param>
        bool RotateEx(AxisEnum axis, Int32 delta, bool isNeedConvertAxis = true);

        /// <summary>
        /// Zooms the specified delta.
        /// </summary>
        /// <param name="delta">The delta.</param>
        void Zoom(Int32 delta);
        /// <summary>
        /// Performs the edit ROI action.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="posOnArea">The pos on area.</param>
        void PerformEditRoiAction(EditRoiOperationEnum action, Point posOnArea);

        /// <summary>
        /// Backs to pre3 d.
        /// </summary>
        void BackToPre3D();

        /// <summary>
        /// Inits the replay.
        /// </summary>
        [Obsolete("Refactor this API")]
        void InitReplay();

        /// <summary>
        /// Sets the zoom to a value given by touch; Zoom instead takes a step delta.
        /// </summary>
        void TouchZoom(float zoomToValue);

        #endregion Methods
    }
}
