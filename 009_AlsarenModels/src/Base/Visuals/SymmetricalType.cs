namespace Alsaren.Models.Base.Visuals
{
	/// <summary>
	/// 对称类型。
	/// 在系统上，水平线或垂直线包围图像的两侧。
	/// 帮助用户分析图像是否对称。
	/// </summary>
    public enum SymmetricalType
    {
        /// <summary>
        /// 没有对称线（默认）
        /// </summary>
        None,

        /// <summary>
        /// 水平对称线
        /// </summary>
		Horizontal,

        /// <summary>
        /// 垂直对称线
        /// </summary>
        Vertical
    }
}
