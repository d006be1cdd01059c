namespace Alsaren.Models.Base
{
    /// <summary>
    ///  表示一个可控制的对象.
    /// </summary>
    /// <remarks>当需要对图元进行分离,而要求对象作为嵌入资源加载时使用此接口.</remarks>
    public interface IControl
    {
        /// <summary>
        /// 获取控制元素.
        /// </summary>
        object Control { get; }
    }
}
