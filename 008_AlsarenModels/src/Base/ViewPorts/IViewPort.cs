using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Alsaren.DataManager;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Constants;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Converters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Models.Base.Mathematics;

namespace Alsaren.Models.Base.ViewPorts
{
    /// <summary>
    /// The four corners of the image and its size.
    /// </summary>
    public interface IImageBoundary
    {
        /// <summary>
        /// The corner points as an array.
        /// </summary>
        Point[] Points { get; }
        Point TopLeft { get; }
        Point BottomLeft { get; }
        Point BottomRight { get; }
        Point TopRight { get; }
        Double Width { get; }
        Double Height { get; }
        /// <summary>
        /// Builds a WPF geometry from the boundary.
        /// </summary>
        Geometry ToGeometry();
    }

    /// <summary>
    /// Turns image points into physical points and back, and can write itself out as XML.
    /// </summary>
    public interface IPhysicalCoordinate : ISerialization
    {
        /// <summary>
        /// 设置成图像边界, 并标记属性是否变化.
        /// </summary>
        /// <param name="area">The points.</param>
        /// <returns></returns>
        Boolean Download(Alsaren.Models.Base.VisualAreas.IVisualArea area, ILogicalCoordinate logicalCoordinate);

        /// <summary>
        /// 转换图像点到物理区域.
        /// </summary>
        /// <param name="point">图像点</param>
        /// <returns>物理点</returns>
        Point Convert(Point point);

        /// <summary>
        /// 转换物理点到图像区域.
        /// </summary>
        /// <param name="point">物理点</param>
        /// <returns>图像点</returns>
        Point ConvertBack(Point point);

        /// <summary>
        /// 检查边缘,当有指定元素不在边界上时,恢复Pointes为上一次的记录
        /// </summary>
        /// <param name="boundary">The boundary.</param>
        /// <returns></returns>
        Boolean CheckBoundary(IImageBoundary boundary);
        /// <summary>
        /// Clears the coordinate state.
        /// </summary>
        void Reset();
    }

    /// <summary>
    /// Physical coordinate of a tissue image, in terms of depth and width.
    /// </summary>
    public interface ITissuePhysicalCoordinate : IPhysicalCoordinate
    {
        #region Properties (5)

        /// <summary>
        /// Gets the depth.
        /// </summary>
        /// <value>The depth.</value>
        Double DepthEnd { get; }
        /// <summary>
        /// Start of the depth range, with DepthEnd as its end.
        /// </summary>
        Double DepthStart { get; }

        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>The width.</value>
        Double Width { get; }

        /// <summary>
        /// Position of the beam.
        /// </summary>
        Double BeamPosition { get; }
        #endregion Properties
    }

    /// <summary>
    /// M-mode coordinate that adds a range of depth.
    /// </summary>
    public interface IMAMPhysicalCoordinate : ITimeMotionPhysicalCoordiante
    {
        #region Properties (2)

        /// <summary>
        /// Gets the top depth.
        /// </summary>
        /// <value>The top depth.</value>
        Double DepthStart { get; }

        /// <summary>
        /// Gets the end depth.
        /// </summary>
        /// <value>The end depth.</value>
        Double DepthEnd { get; }

        #endregion Properties
    }
    /// <summary>
    /// Time motion coordinate: sweep speed and a range of values.
    /// </summary>
    public interface ITimeMotionPhysicalCoordiante : IPhysicalCoordinate
    {
        #region Properties (3)

        /// <summary>
        /// Gets the sweepSpeed.
        /// </summary>
        /// <value>The sweepSpeed.</value>
        Double SweepSpeed { get; }

        /// <summary>
        /// Max and Min are the range of values.
        /// </summary>
        Double Max { get; }

        Double Min { get; }
        #endregion Properties
    }

    /// <summary>
    /// The settable set of values that a physical coordinate is built from.
    /// </summary>
    public interface ILogicalCoordinate
    {
        /// <summary>
        /// Gets the downloaded physical.
        /// </summary>
        /// <value>The downloaded physical.</value>
        IImageBoundary ImageBoundary { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is flip horizontal.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is flip horizontal; otherwise, <c>false</c>.
        /// </value>
        Boolean IsFlipHorizontal { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is flip verticle.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is flip verticle; otherwise, <c>false</c>.
        /// </value>
        Boolean IsFlipVertical { get; set; }

        /// <summary>
        /// Gets the region.
        /// </summary>
        /// <value>The region.</value>
        RectRegion Region { get; set; }

        /// <summary>
        /// Gets the depth unit.
        /// </summary>
        /// <value>The depth unit.</value>
        Unit XUnit { get; set; }

        /// <summary>
        /// Gets the lateral unit.
        /// </summary>
        /// <value>The lateral unit.</value>
        Unit YUnit { get; set; }
    }
    /// <summary>
    /// View port of a visual area; it maps image points to physical points.
    /// </summary>
    public interface IViewPort
    {
        #region Events (1)
        /// <summary>
        /// Occurs when [updated].
        /// </summary>
        event EventHandler Updated;

        #endregion Events

        #region Properties (6)

        /// <summary>
        /// 是否就绪
        /// </summary>
        /// <value><c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
        Boolean PhysicalCoordinateReady{get;}
        /// <summary>
        /// Normalized coordinate; UpdateNormalizationCoordinate recalculates it.
        /// </summary>
        NormalizationCoordinate Normalization { get; }

        /// <summary>
        /// Gets the converter.
        /// </summary>
        /// <value>The converter.</value>
        IPhysicalCoordinate Physical{get;}
        /// <summary>
        /// Image boundary of the view port.
        /// </summary>
        IImageBoundary ImageBoundary { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is flip horizontal.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is flip horizontal; otherwise, <c>false</c>.
        /// </value>
        Boolean IsFlipHorizontal {  get; }

        /// <summary>
        /// Gets a value indicating whether this instance is flip verticle.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is flip verticle; otherwise, <c>false</c>.
        /// </value>
        Boolean IsFlipVertical {get; }

        /// <summary>
        /// Gets the region.
        /// </summary>
        /// <value>The region.</value>
        RectRegion Region { get; }

        /// <summary>
        /// Gets the depth unit.
        /// </summary>
        /// <value>The depth unit.</value>
        Unit XUnit { get; }

        /// <summary>
        /// Gets the lateral unit.
        /// </summary>
        /// <value>The lateral unit.</value>
        Unit YUnit { get; }

        #endregion Properties

        #region Methods (3)
        //执行检测IViewPort所属的VirtualArea的VisualMode. (当前为调用模式的CheckModify方法, 执行更新参数的操作, 以保证视口的连接参数的一致性.
        void CheckModify(Alsaren.DataManager.UpdateIdEnum modificationType);
        /// <summary>
        /// Converts the specified point.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns></returns>
        Point Convert(Point point);

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns></returns>
        Point ConvertBack(Point point);

        /// <summary>
        /// 采用mode的连枢向量, 对viewport的边缘进行矫正.
        /// </summary>
        /// <returns></returns>
        Boolean Download();

        /// <summary>
        /// Matrix for the change from image points to physical points.
        /// </summary>
        Matrix GetConvertMatrix();
        /// <summary>
        /// SerializeCoordinateValues writes the coordinate as a string and
        /// DeserializeCoordinateValues reads it back.
        /// </summary>
        string SerializeCoordinateValues();
        void DeserializeCoordinateValues(string xmlContent);
        /// <summary>
        /// Checks the boundary as IPhysicalCoordinate.CheckBoundary does.
        /// </summary>
        Boolean CheckBoundary();
        void UpdateNormalizationCoordinate();
        #endregion Methods 
    }
}
