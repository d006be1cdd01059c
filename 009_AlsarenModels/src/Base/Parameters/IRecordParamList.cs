/*
 * Enumerable list of parameters keyed by RecordParams. An entry can be read through the indexer,
 * by its index, or with a typed getter, and TryGetItem and GetItem are offered as separate
 * lookups.
 */
using System.Collections.Generic;
using Alsaren.DataManager.Infrastructure;

namespace Alsaren.Models.Base.Parameters
{
    public interface IRecordParamList<TValue> : IEnumerable<TValue> where TValue : ParameterBase
    {
        TValue this[RecordParams key] { get; }
        int Count { get; }
        bool ContainsKey(RecordParams key);
        int IndexOfKey(RecordParams key);
        TValue TryGetItem(RecordParams key);
        T GetItem<T>(RecordParams key) where T : TValue;
        TValue GetItem(RecordParams key);
    }
}
