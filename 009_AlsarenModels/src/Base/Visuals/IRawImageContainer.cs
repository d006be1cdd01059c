namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// 包含一个原始图像
    /// </summary>
    public interface IRawImageContainer
    {
        /// <summary>
        /// 原始图像
        /// </summary>
        IRawImage Image { get; }
    }
}
