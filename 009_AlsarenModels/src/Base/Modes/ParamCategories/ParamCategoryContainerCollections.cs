/*
 * Indexes per-application container collections by probe name in a case-sensitive string
 * dictionary. The indexer throws KeyNotFoundException for an unknown probe and AddCollection
 * throws ArgumentException for one already present, so callers test Contains first, as
 * ParamCategoryConfiguration does.
 */
using System.Collections.Generic;

namespace Alsaren.Models.Base.Modes.ParamCategories
{
    public class ParamCategoryContainerCollections
    {
        private readonly Dictionary<string, List<ParamCategoryContainerCollection>> _collections;

        public ParamCategoryContainerCollections()
        {
            _collections = new Dictionary<string, List<ParamCategoryContainerCollection>>();
        }

        public bool Contains(string probeName)
        {
            return _collections.ContainsKey(probeName);
        }

        public List<ParamCategoryContainerCollection> this[string probeName]=>
            _collections[probeName];

        public void AddCollection(string probeName, List<ParamCategoryContainerCollection> collection)
        {
            _collections.Add(probeName,collection);
        }

        public void RemoveCollection(string probeName)
        {
            _collections.Remove(probeName);
        }

        public override string ToString()
        {
            return $"Collections count:{_collections.Count}";
        }
    }
}
