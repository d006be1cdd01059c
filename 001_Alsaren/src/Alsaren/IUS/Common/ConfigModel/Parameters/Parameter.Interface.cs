using Alsaren.IUS.Common.ConfigModel.Serializable.Interface;

namespace Alsaren.IUS.Common.ConfigModel.Parameters
{
    /// <summary>
    /// 参数接口
    /// </summary>
    public interface IParameter
    {
        /// <summary>
        /// 参数名
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// 参数所在范围
        /// </summary>
        string Section { get; set; }

        /// <summary>
        /// 是否修改过
        /// </summary>
        bool IsChanged { get; }

        /// <summary>
        /// 改变参数初始值
        /// </summary>
        void ChangeInitialValue();

        /// <summary>
        /// 改变参数值
        /// </summary>
        /// <param name="value">参数值</param>
        void ChangeParameterValue(object value);
    }
}
