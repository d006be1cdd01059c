/*
 * Serializable contracts for fetal BPS scoring. IFetalBPSPoint holds one item's points and
 * description, IFetalBPSResult holds the result with an optional condition item and its points,
 * and IFetalBPSInfoNode groups a method id, the item list and the result. Points and results are
 * equatable, so they can be compared by value.
 */
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Persistence;

namespace Alsaren.Modules.ExamInfoModule
{
    public interface IFetalBPSPoint: ISerializableData, System.IEquatable<IFetalBPSPoint>
    {
        string ItemName { get; }
        int Point { get; }
        string Description { get; }
    }

    public interface IFetalBPSResult : ISerializableData, System.IEquatable<IFetalBPSResult>, INamedObject<string>
    {
        string Key { get; }

        int Point { get; }
        string Description { get; }

        /// <summary>
        /// 特殊情况的项目名称。
        /// </summary>
        string ConditionItem { get; }
        /// <summary>
        /// 特殊情况的分数。
        /// </summary>
        int ConditionPoint { get; }
    }

    public interface IFetalBPSInfoNode : ISerializableData, INamedObject<int>
    {
        string MethodId { get;  }
        IReadableList<IFetalBPSPoint> Parameters { get; }
        IFetalBPSResult Result { get; }
        bool IsWorking { get; }

        /// <summary>
        /// Replaces the method, parameters and result in one call, so the three change together.
        /// </summary>
        void Update(string method, IEnumerable<IFetalBPSPoint> parameters, IFetalBPSResult result);
    }
}
