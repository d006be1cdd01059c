using System.Collections.Generic;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Defines the contract to produce and initialize the functions of a visual.
    /// </summary>
    public interface IFunctionFactory
    {
        /// <summary>
        /// 创建默认的功能集合
        /// </summary>
        IList<IFunction> CreateFunctions(IVisual visual);

        /// <summary>
        /// 创建必须的功能集合
        /// </summary>
        IList<IFunction> CreateMandatoryFunctions(IVisual visual);

        /// <summary>
        /// 初始化功能集
        /// </summary>
        void InitializeFunctions(IVisual visual);
    }
}
