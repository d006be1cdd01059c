namespace Alsaren.IUS.Common.IO
{
    /// <summary>
    /// 缓冲区类型
    /// </summary>
    internal enum BufferType
    {
        /// <summary>
        /// 单一缓冲区类型
        /// </summary>
        Single = 0,
        /// <summary>
        /// 组合型缓冲区类型
        /// </summary>
        Composit = 1,
    }

    /// <summary>
    /// 缓冲区接口
    /// </summary>
    public interface IBuffer
    {
        /// <summary>
        /// 长度
        /// </summary>
        int Size { get; }

        /// <summary>
        /// 哈希码(用于检验数据完整性)
        /// </summary>
        byte[] HashCode { get; }
        /// <summary>
        /// Get the buffer
        /// </summary>
        /// <returns>
        /// The buffer whose type is <code>System.byte[]</code>
        /// </returns>
        byte[] GetBytes();
    }

}
