using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
namespace vCloud.Windows.Displayers.CarotidDisplayer.MathTools
{

	/// <summary>
	/// 用所测量点的直角坐标表示3D平面坐标
	/// XOY 坐标系的点转换到 测量平面坐标系里的坐标为(1,0,0)
	/// (XY)轴平行的坐标系的点转换到 测量平面坐标系里的坐标为(0,1,0)
	/// 测量平面坐标系的点转换到 测量平面坐标系里的坐标为(0,0,1)
	/// </summary>
	public struct One3DPlaneThreeBasicPoints
	{
		/// <summary>
		/// The three points define the plane, so they must not be collinear.
		/// </summary>
		public Vector3D PointA;
		public Vector3D PointB;
		public Vector3D PointC;
	}

    /// <summary>
    /// 用所测量点的直角坐标表示2D平面坐标
    /// 3D测量平面坐标系的点转换到 测量平面坐标系里的坐标为(0,0,0)
    /// X轴 
    /// 
    /// 
    /// Y轴
    /// 
    /// </summary>
    public struct One2DPlaneThreeBasic3DPoints
    {
        public Vector3D ZeroPoint;
        public Vector3D XAxisPoint;
        public Vector3D YAxisPoint;
    }

    /// <summary>
    /// 用所测量点的直角坐标表示2D平面坐标，放入2D图像会
    /// 3D测量平面坐标系的点转换到 测量平面坐标系里的坐标为(0,0,0)
    /// X轴 
    /// 
    /// 
    /// Y轴
    /// 
    /// </summary>
    public struct One2DPlaneThreeBasic2DPoints
    {
        public Vector2I ZeroPoint;
        public Vector2I XAxisPoint;
        public Vector2I YAxisPoint;
    }

    /// <summary>
    /// 坐标转换矩阵
    /// </summary>
	public struct CoordinateTransformation3D
	{
		/// <summary>
		/// The struct does not allocate these arrays; a default instance has both set to null.
		/// </summary>
		public double[] RotationMatrix;
		public double[] TranslationMatrix;
	}

	/// <summary>
	/// 直线方程 A*X+B*Y+C = 0 的参数
	/// </summary>
	public struct LineEquation
	{
		/// <summary>
		/// If A and B are both zero, the equation describes no line. For example, A=1, B=-1, C=0
		/// gives y = x.
		/// </summary>
		public double A;
		public double B;
		public double C;
	}

	/// <summary>
	/// 平面方程的参数 A * X + B * Y + C * Z + D = 0
	/// </summary>
	public struct PlaneEquation
	{
		/// <summary>
		/// (A, B, C) is the normal vector. For example, A=0, B=0, C=1, D=-5 is the plane z = 5.
		/// </summary>
		public double A;
		public double B;
		public double C;
		public double D;
	}

	/// <summary>
	/// 端点坐标对应的投影坐标与余弦值，用于计算多边形面积
	/// </summary>
	public struct EndPointStruct
	{
		public Vector3D EndPoint3D;
		public Vector2I EndPoint2I;
		public double CosA;
		/// <summary>
		/// The cosine is also kept as an integer fraction. For example, 3 and 5 give 0.6; a
		/// Denominator of zero leaves it undefined.
		/// </summary>
		public long Molecule;		// 对应余弦值分子
		public long Denominator;	// 对应余弦值分母
	}
	/// <summary>
	/// 一结构体，用以表示二维坐标的范围
	/// </summary>
	public struct CoordinateRange
	{
		/// <summary>
		/// A range is only meaningful when MinX &lt;= MaxX and MinY &lt;= MaxY. A default instance
		/// is the single point (0, 0).
		/// </summary>
		public double MinX;
		public double MinY;
		public double MaxX;
		public double MaxY;
	}
    /// <summary>
    /// 用以表示线段的两个端点的坐标值
    /// </summary>
	public struct LineSegment3I
	{
		public Vector3I EndPointBegin;
		public Vector3I EndPointEnd;
	}
}
