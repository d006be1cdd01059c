using System.Drawing;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectPlaque
{
	/// <summary>
	/// Each extent is held twice, as a measured length and as a pixel count, so their ratio is the
	/// scale per pixel. For example, a width of 2.4 over 40 pixels is 0.06 per pixel.
	/// PlaqueEdgePoints is null in a default instance.
	/// </summary>
	public struct Plaque
	{
        /// <summary>
        /// 斑块横向长度
        /// </summary>
		public float PlaqueWidth;
        /// <summary>
        /// 斑块纵向长度
        /// </summary>
        public float PlaqueHeight;
        /// <summary>
        /// 斑块横向长度对应的像素数
        /// </summary>
        public int PlaquePixelWidth;
        /// <summary>
        /// 斑块纵向长度对应像素数
        /// </summary>
        public int PlaquePixelHeight;
        /// <summary>
        /// 斑块方向——向上为true，向下为false
        /// </summary>
        public bool IsUpward;
        /// <summary>
        /// 斑块边缘点
        /// </summary>
        public Point[] PlaqueEdgePoints;
        /// <summary>
        /// 斑块面积
        /// </summary>
        public float PlaqueArea;
        /// <summary>
        /// 斑块的外接矩形
        /// </summary>
        public Rectangle ExternalRectangle;
	}
}
