/*
 * Tracks the competing default values of one parameter, one ParamPriorityValue per priority, and
 * keeps Value and Priority pointing at the entry with the highest priority Id. Entries are matched
 * by priority equality, which compares Ids, so two priorities with the same Id share one slot.
 * Previous drops the current priority and rebuilds a token from what remains, which lets callers
 * walk down the priority chain.
 */
using System.Linq;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.ParamMetas
{
    /// <summary>
    /// 保存参数在某一优先级下的值
    /// </summary>
    public class ParamPriorityValue : IValueUpdater
    {
        //ListDefaultValuePriorityStack中的使用的合成优先级
        public ParameterMetaPriority Priority { get; private set; }

        //params+defaultvalue.xml value
        public string Value { get; private set; }

        public ParamPriorityValue(ParameterMetaPriority priority, string value)
        {
            Value = value;
            Priority = priority;
        }

        public override string ToString()
        {
            return string.Format("ParamPriorityValue - Value:{0}; Priority:{1}", Value, Priority);
        }

        /// <summary>
        /// Only reachable through the interface, so outside code must go through IValueUpdater to
        /// change a stored value.
        /// </summary>
        void IValueUpdater.UpdateValue(string value)
        {
            Value = value;
        }
    }

    public class DefaultValueToken : IParamPriorityValueUpdater
    {
        protected NotificationList<ParamPriorityValue> PriorityValues;  //动态算法,可扩展用于ValueRange 

        public string Name { get; private set; }

        //PriorityValues中的最大优先级值
        public string Value { get; private set; }
        public string Section { get; private set; }

        //当前最大优先级
        public ParameterMetaPriority Priority { get; private set; }

        public IReadableList<ParamPriorityValue> ParamPriorityValues { get { return PriorityValues; } }

        //除当前优先级外，剩余优先级值中最大者构成的Token
        public DefaultValueToken Previous
        {
            get
            {
                //去掉当前优先级的值
                var items = PriorityValues.Where(x => x.Priority != Priority).ToList();

                // With only the current priority stored there is nothing beneath it, and the
                // property returns null.
                if (items.Any())
                {
                    // Example: entries at Ids 1, 2 and 3 with current 3 leave 1 and 2; Id 2
                    // becomes the new token's current value and Id 1 is added under it.
                    var maxPriorityId = items.Max(x => x.Priority.Id);
                    var maxPriorityValue = items.FirstOrDefault(x => x.Priority.Id == maxPriorityId);
                    if (maxPriorityValue != null)
                    {
                        var paramValue = new DefaultValueToken(Name, maxPriorityValue.Value, Section, maxPriorityValue.Priority);

                        items.Where(x => x.Priority != maxPriorityValue.Priority).ToList()
                            .ForEach(x => paramValue.AddPriorityValue(x.Priority, x.Value));

                        return paramValue;
                    }
                }
                return null;
            }
        }

        public DefaultValueToken(string name, string value, string section, ParameterMetaPriority priority)
        {
            Name = name;
            Section = section;
            Value = value;
            Priority = priority;

            PriorityValues = new NotificationList<ParamPriorityValue>();                   //记忆每一个优先级的结点值

            // The constructor's value is always the first entry and the current one, whatever its
            // Id.
            var priorityValue = new ParamPriorityValue(priority, value);
            PriorityValues.Add(priorityValue);
        }

        public void AddPriorityValue(ParameterMetaPriority priority, string value)
        {
            var priorityValue = PriorityValues.FirstOrDefault(x => x.Priority == priority);
            // A priority already present is left untouched, so this cannot change an existing
            // value; UpdateValue does that.
            if (priorityValue == null)
            {
                priorityValue = new ParamPriorityValue(priority, value);
                PriorityValues.Add(priorityValue);

                //更高优先级的值才成为当前值
                if (priorityValue.Priority.Id > Priority.Id)
                {
                    Value = priorityValue.Value;
                    Priority = priorityValue.Priority;
                }
            }
        }

        void IParamPriorityValueUpdater.UpdateValue(ParameterMetaPriority priority, string value)
        {
            //当前的值发生了变化
            var priorityValue = PriorityValues.FirstOrDefault(x => x.Priority == priority);
            if (priorityValue != null)
            {
                IValueUpdater updater = priorityValue;
                updater.UpdateValue(value);
                // Using >= lets a change to the current priority's own value refresh Value;
                // changing a lower priority stores it without affecting Value.
                if (priorityValue.Priority.Id >= Priority.Id)
                {
                    Value = priorityValue.Value;
                    Priority = priorityValue.Priority;
                }
            }
            else
            {
                AddPriorityValue(priority, value);
            }
        }

        public override string ToString()
        {
            return string.Format("[{0}].{1}:{2}:{3}", Section, Name, Value, Priority);
        }

    }
}
