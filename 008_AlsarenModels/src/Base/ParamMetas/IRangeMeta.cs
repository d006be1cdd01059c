using System;
using Alsaren.Models.Base;

namespace Alsaren.Models.Base.ParamMetas
{
    #region Interfaces (3)

    /// <summary>
    /// Updates a value that comes with a priority.
    /// </summary>
    public interface IParamPriorityValueUpdater
    {
        #region Methods (1)

        // Public Methods (1)

        /// <summary>
        /// Updates the value.
        /// </summary>
        /// <param name="priority">The priority.</param>
        /// <param name="value">The value.</param>
        void UpdateValue(ParameterMetaPriority priority, string value);

        #endregion Methods
    }
    /// <summary>
    /// Values值内置类型接口
    /// </summary>
    public interface IRangeMeta
    {
        #region Properties (3)

        /// <summary>
        /// Gets the max.
        /// </summary>
        /// <value>The max.</value>
        Single Max { get; }

        /// <summary>
        /// Gets the min.
        /// </summary>
        /// <value>The min.</value>
        Single Min { get; }

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <value>The values.</value>
        Single[] Values { get; }

        #endregion Properties
    }

    /// <summary>
    /// 值更新器的通用接口, 目前只有SingleRange类型使用该接口
    /// </summary>
    interface IValueUpdater
    {
        #region Methods (1)
        /// <summary>
        /// Updates the value.
        /// </summary>
        /// <param name="value">The value.</param>
        void UpdateValue(String value);

        #endregion Methods
    }
    #endregion Interfaces
}
