namespace Alsaren.IUS.Common.Transfer
{
    /// <summary>
    /// 系统内置标识定义
    /// </summary>
    internal enum SystemTagId : int
    {
        #region 0x8000n000 ----> 0x80000000系统保留标识

        /// <summary>
        /// 0x80000000 系统保留标识开始标记
        /// </summary>
        SystemTagDummy = unchecked((int)0x80000000),

        /// <summary>
        /// 0x80000064 结果码
        /// </summary>
        ResultCode = unchecked((int)0x80000064),

        /// <summary>
        /// 0x80000001 结果
        /// </summary>
        Result = unchecked((int)0x80000001),

        /// <summary>
        /// 0x80000002 消息
        /// </summary>
        TransferMessage = unchecked((int)0x80000002),

        /// <summary>
        /// 0x80000003 传输唯一标识
        /// </summary>
        TransferTokenId = unchecked((int)0x80000003),

        /// <summary>
        /// 0x80000004 传输数据
        /// </summary>
        TransferData = unchecked((int)0x80000004),

        /// <summary>
        /// 0x80000005 序列消息
        /// </summary>
        SequenceMessage = unchecked((int)0x80000005),

        /// <summary>
        /// 0x80000006 传输成员数
        /// </summary>
        SequenceCount = unchecked((int)0x80000006),

        /// <summary>
        /// 0x80000007 传输索引位置
        /// </summary>
        SequenceIndex = unchecked((int)0x80000007),

        /// <summary>
        /// 0x80000008 传输数据
        /// </summary>
        SequenceData = unchecked((int)0x80000008),

        /// <summary>
        /// 0x80000009
        /// </summary>
        EchoToken = unchecked((int)0x80000009),

        /// <summary>
        /// 0x8000000a
        /// </summary>
        Echo = unchecked((int)0x8000000a),

        /// <summary>
        /// 0x8000000b
        /// </summary>
        EchoResult = unchecked((int)0x8000000b),

        #endregion
    }
}
