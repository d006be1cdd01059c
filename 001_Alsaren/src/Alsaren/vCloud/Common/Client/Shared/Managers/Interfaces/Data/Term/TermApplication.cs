/*
 * Holds a term application's items and undefined summaries in two data-contract-serialized lists,
 * exposed by reference through IList properties. Items are matched by Description and summaries by
 * Name, and the add methods skip entries that already match, except for system-level items.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term
{
    [DataContract]
    public class TermApplication : TermElement
    {
        /// <summary>
        /// Written under the name "Items"; the public Items property is excluded, so only this list
        /// is serialized.
        /// </summary>
        [DataMember(Name = "Items")]
        private List<TermItem> _items { get; set; }

        [IgnoreDataMember]
        public IList<TermItem> Items
        {
            get { return _items; }
        }

        [DataMember(Name = "UnDefinedSummaries")]
        private List<TermElement> _undefinedSummaries { get; set; }

        [IgnoreDataMember]
        public IList<TermElement> UnDefinedSummaries
        {
            get { return _undefinedSummaries; }
        }

        public TermApplication(string name, TermElementLevel level = TermElementLevel.User)
            : base(name)
        {
            Level = level;
            TermType = TermType.Application;
            _items = new List<TermItem>();
            _undefinedSummaries = new List<TermElement>();
        }

        /// <summary>
        /// System items are appended without a duplicate check and keep their own Level. Other
        /// levels go to the front only if no item shares the Description, and take that level:
        /// adding user items B, then C to [A] gives [C, B, A].
        /// </summary>
        public void AddItem(TermItem item, TermElementLevel level = TermElementLevel.User)
        {
            switch (level)
            {
                case TermElementLevel.System:
                    _items.Add(item);
                    break;
                default:
                    var existedItem = _items.FirstOrDefault(m => m.Description == item.Description);
                    if (existedItem == null)
                    {
                        item.Level = level;
                        _items.Insert(0, item);
                    }
                    break;
            }
        }

        public void AddItems(IList<TermItem> items, TermElementLevel level = TermElementLevel.User)
        {
            foreach (var item in items)
            {
                AddItem(item, level);
            }
        }

        /// <summary>
        /// Finds the target by the old item's Description and copies Description and Summary onto
        /// the stored object, keeping its position and Level; no match means no change.
        /// </summary>
        public void UpdateItem(TermItem oldTermItem, TermItem newTermItem)
        {
            var existedItem = _items.FirstOrDefault(m => m.Description == oldTermItem.Description);
            if (existedItem != null)
            {
                existedItem.Description = newTermItem.Description;
                existedItem.Summary = newTermItem.Summary;
            }
        }

        public void RemoveItem(TermItem item)
        {
            // Removes only the first item with a matching Description.
            var existedItem = _items.FirstOrDefault(m => m.Description == item.Description);
            if (existedItem != null)
                _items.Remove(existedItem);
        }

        public void AddUnfinedSummary(TermElement summary)
        {
            // Data-contract deserialization skips the constructor, so this list can be null when
            // the stored data lacks it.
            if (_undefinedSummaries == null)
            {
                _undefinedSummaries = new List<TermElement>();
            }
            var existedItem = _undefinedSummaries.FirstOrDefault(m => m.Name == summary.Name);
            if (existedItem == null)
            {
                _undefinedSummaries.Insert(0, summary);
            }
        }

        public void AddUndefinedSummaries(IList<TermElement> items)
        {
            foreach (var item in items)
            {
                AddUnfinedSummary(item);
            }
        }

        public void RemoveUnfinedSummary(TermElement summary)
        {
            // Removes every summary with the given Name.
            _undefinedSummaries.RemoveAll(q => q.Name == summary.Name);
        }
    }
}
