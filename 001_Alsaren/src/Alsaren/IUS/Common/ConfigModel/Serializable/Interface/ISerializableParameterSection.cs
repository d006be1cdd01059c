/*
 * A named group of serializable parameters; the Parameters list itself is settable, so
 * implementers may replace it whole.
 */
using System.Collections.Generic;

namespace Alsaren.IUS.Common.ConfigModel.Serializable.Interface
{
    public interface ISerializableParameterSection
    {
        /// <summary>
        /// 参数段名称
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// 参数段参数列表
        /// </summary>
        IList<ISerializableParameter> Parameters { get; set; }
    }
}
