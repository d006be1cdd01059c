/*
 * Keeps one default value per priority. The effective default is the value of the priority with
 * the highest Id.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Models.Base.Parameters
{
    public class ParameterDefaultValue
    {
        private readonly Dictionary<ParameterMetaPriority, object> _priorityValues;

        public Dictionary<ParameterMetaPriority, object> PriorityValues => _priorityValues;

        public ParameterDefaultValue()
        {
            _priorityValues = new Dictionary<ParameterMetaPriority, object>();
        }

        /// <summary>
        /// Adds a new entry or replaces the value already stored for that priority.
        /// </summary>
        public void SetPriorityValue(ParameterMetaPriority priority, object value)
        {
            if (!_priorityValues.ContainsKey(priority))
                _priorityValues.Add(priority, value);
            else
                _priorityValues[priority] = value;
        }

        public object GetPriorityValue(ParameterMetaPriority priority)
        {
            if (_priorityValues.ContainsKey(priority))
                return _priorityValues[priority];
            return null;
        }

        /// <summary>
        /// Returns the value at the highest Id below the given priority's Id. It returns null when
        /// fewer than two entries exist or none is lower. With Ids 1, 3 and 5, priority 5 gives the
        /// value at 3.
        /// </summary>
        public object GetPreviousPriorityValue(ParameterMetaPriority priority)
        {
            if (_priorityValues.Count <= 1)
                return null;
            var previousKvLst = _priorityValues.Where(x => x.Key.Id < priority.Id).ToList();
            if (previousKvLst.Count > 0)
            {
                var maxPriorityId = previousKvLst.Max(x => x.Key.Id);
                // If several keys share that Id, the first one in dictionary order is used.
                var maxPriorityIdKv = previousKvLst.FirstOrDefault(x => x.Key.Id == maxPriorityId);
                if (maxPriorityIdKv.Value != null)
                    return maxPriorityIdKv.Value;
            }
            return null;
        }

        public object DefaultValue
        {
            get
            {
                if (_priorityValues.Count > 0)
                {
                    int priorityId = _priorityValues.Keys.Max(x => x.Id);
                    var kv = _priorityValues.FirstOrDefault(x => x.Key.Id == priorityId);
                    // A null value at the top priority gives null rather than falling back to a
                    // lower one.
                    if (kv.Value != null)
                        return kv.Value;
                }

                return null;
            }
        }

        /// <summary>
        /// Overwrites the top priority's value; an empty set is left unchanged.
        /// </summary>
        public void ForceUpdate(object newDefault)
        {
            if (_priorityValues.Count > 0)
            {
                int priorityId = _priorityValues.Keys.Max(x => x.Id);
                var kv = _priorityValues.FirstOrDefault(x => x.Key.Id == priorityId);
                _priorityValues[kv.Key] = newDefault;
            }
        }
    }
}
