namespace Alsaren.IUS.Common.ConfigModel.Serializable.Interface
{
    /// <summary>
    /// A named value that can be serialized.
    /// </summary>
    public interface ISerializableParameter
    {
        /// <summary>
        /// 参数名称
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// 参数值
        /// </summary>
        object Value { get; set; }
    }
}
