/*
 * Holds the definition of one measurement item: its name, base type, priority, named parameter
 * list, child item definitions and calculator definition. Dirty and IsValueDirty fold the state of
 * every parameter, the calculator and each child into one answer, recursing through the child
 * tree. Typed getters look parameters up by name and fall back to the caller's default when a
 * parameter is missing or cannot be parsed. Clone and UpdateBaseType deep-copy parameters,
 * children and calculator, with one exception for Unit parameters controlled by the
 * useSaveoutputItemMeta flag.
 */
namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    using System;
    using System.Globalization;
    using System.Linq;

    using Alsaren.Infrastructure.Collections;
    using Alsaren.Modules.MeasureModule.Items;

    /// <summary>
    /// 测量项元数据
    /// </summary>
    public class ItemMeta : INamedObject<string>
    {
        #region Properties

        /// <summary>
        /// Item的名字
        /// </summary>
        public string Name
        {
            get; private set;
        }

        /// <summary>
        /// BaseType
        /// </summary>
        public BaseType BaseType
        {
            get;
            private set;
        }

        /// <summary>
        /// Item参数的ArgsMeta
        /// </summary>
        public NamedList<MeasureParam> Args
        {
            get; private set;
        }


        /// <summary>
        /// 作为测量类型的Item的，其CalculatorMeta
        /// </summary>
        public NamedList<ItemMeta> ChildItems
        {
            get; private set;
        }



        /// <summary>
        /// 作为计算类型的Item的，其CalculatorMeta
        /// </summary>
        public CalculatorMeta Calculator
        {
            get;
            private set;
        }

        /// <summary>
        /// Item的优先级
        /// </summary>
        public DefinitionPriorityEnum Priority
        {
            get; private set;
        }

        /// <summary>
        /// Item是否Dirty
        /// </summary>
        public bool Dirty
        {
            // Checks short-circuit in order: priority first, then each parameter, then the
            // calculator, then each child item, which applies the same test recursively down its
            // own children.
            get
            {
                //一個item 如果出自 user defined 任何時候都是dirty的 不需要展開判斷
                return this.Priority == DefinitionPriorityEnum.UserDefined
                        || this.Args.Any(x => x.Dirty)
                        || (this.Calculator != null && this.Calculator.Dirty)
                        || this.ChildItems.Any(x => x.Dirty);
            }
        }
        /// <summary>
        /// Arg的Value 是否Dirty
        /// </summary>
        public bool IsValueDirty { get { return this.Args.Any(x => x.IsValueDirty) || (this.Calculator != null && this.Calculator.IsValueDirty) ||this.ChildItems.Any(x=>x.IsValueDirty);} }

        #endregion


        /// <summary>
        /// 测量项元数据的构造函数
        /// </summary>
        /// <param name="name">测量项名字</param>
        /// <param name="baseType">测量项的Base</param>
        /// <param name="priority">测量项的优先级</param>
        public ItemMeta(string name, BaseType baseType, DefinitionPriorityEnum priority)
        {
            this.Name = name;
            this.Priority = priority;

            // A new item starts with empty parameter and child lists and an empty calculator
            // rather than null, so Dirty, Clone and the getters can enumerate them at once.
            this.Args = new NamedList<MeasureParam>(null, 4);
            this.BaseType = baseType;
            this.ChildItems = new NamedList<ItemMeta>(null, 4);
            this.Calculator = new CalculatorMeta();
        }

        /// <summary>
        /// 更新 测量项 的BaseType
        /// </summary>
        /// <param name="baseType">测量项的Base</param>
        /// <param name="priority">测量项的优先级</param>
        /// <param name="baseItemMeta">新的测量项元数据 用此元数据覆盖 旧的测量项元数据</param>
        public void UpdateBaseType(BaseType baseType, DefinitionPriorityEnum priority, ItemMeta baseItemMeta = null)
        {
            this.BaseType = baseType;
            this.Priority = priority;
            // Everything tied to the old base type is dropped first, so without baseItemMeta the
            // item ends with no parameters, no children and an empty calculator.
            this.Args.Clear();
            this.ChildItems.Clear();
            this.Calculator = new CalculatorMeta();
            if (baseItemMeta != null)
            {
                // Copies are taken from baseItemMeta so later edits to this item never change the
                // definition it came from. Children and calculator are cloned with the flag off,
                // so their Unit parameters are copied too.
                foreach (var argMeta in baseItemMeta.Args)
                {
                    this.Args.Add(argMeta.Clone());
                }
                foreach (var childMeta in baseItemMeta.ChildItems)
                {
                    this.ChildItems.Add(childMeta.Clone(false));
                }
                this.Calculator = baseItemMeta.Calculator.Clone(false);
            }
        }

        internal MeasureItem CreateItem(IMeasureItem parent)
        {
            return MeasureItemFactory.CreateMeasureItem(this, parent);
        }

        /// <summary>
        /// 尝试按照给定的参数名 获取到对应的参数值
        /// </summary>
        internal bool TryGetArgValue(string argKey, out string value)
        {
            // A null from TryGetItem means no parameter has that name. The out value is then an
            // empty string and the result false, so callers must use the return value to tell a
            // missing parameter from a present one.
            var item = this.Args.TryGetItem(argKey);
            if (item != null)
            {
                value = item.Value;
                return true;
            }
            else
            {
                value = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// 获取或取值 
        /// <para>按照Arg名 获取Arg值</para>
        /// </summary>
        /// <param name="argKey">Arg名</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>找到的值 或者 默认值</returns>
        internal string GetArgValue(string argKey, string defaultValue)
        {
            // The stored value is returned even when it is null; the default is used only when no
            // parameter has that name.
            var rst = defaultValue;
            var value = this.Args.TryGetItem(argKey);
            if (value != null)
            {
                rst = value.Value;
            }
            return rst;
        }

        internal T GetArgValue<T>(string argKey, T defaultValue)
        {
            var type = typeof(T);
            var item = this.Args.TryGetItem(argKey);
            if (item != null)
            {
                var value = item.Value;
                // Strings come back exactly as stored, with no conversion.
                if (type == typeof(string))
                {
                    return (T)(object)value;
                }
                // Only "0" and "1" are handled here. Other text such as "true" falls through to
                // Convert.ChangeType, while text like "2" throws there and yields the default.
                if (type == typeof(bool) && (value == "0" || value == "1"))
                {
                    return (T)(object)(value != "0");
                }
                try
                {
                    if (type.IsEnum)
                    {
                        // Enum names are matched ignoring case. Enum.Parse also accepts numeric
                        // text.
                        return (T)Enum.Parse(type, value, true);
                    }
                    // Convert.ChangeType uses the invariant culture, so "1.5" parses the same
                    // whatever the decimal separator of the current culture.
                    return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
                catch
                {
                    // Any parse or cast failure ends in the caller's default rather than an
                    // exception. This includes a null value for a value type, which makes
                    // ChangeType throw.
                    return defaultValue;
                }
            }

            return defaultValue;
        }



        /// <summary>
        /// This overload is chosen by passing a RepetitionType default. The default is returned
        /// both when the parameter is missing and when MeasureParamConverters cannot parse its
        /// text.
        /// </summary>
        internal RepetitionType TryGetArgValue(string argKey, RepetitionType defaultValue)
        {
            var repeatArg = this.Args.TryGetItem(argKey);
            if (repeatArg != null)
            {
                if (MeasureParamConverters.TryParse(repeatArg.Value, out RepetitionType rType))
                {
                    return rType;
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// 复制当前测量项元数据
        /// </summary>
        internal ItemMeta Clone(bool useSaveoutputItemMeta = false)
        {
            // The BaseType instance is shared, while parameters, children and calculator are
            // copied. The flag is passed down so every nested output decides whether to share its
            // Unit parameter.
            var newMeta = new ItemMeta(this.Name, this.BaseType, this.Priority);
            foreach (var argMeta in this.Args)
            {
                newMeta.Args.Add(argMeta.Clone());
            }

            foreach (var output in this.ChildItems)
            {
                newMeta.ChildItems.Add(output.Clone(useSaveoutputItemMeta));
            }
            newMeta.Calculator = this.Calculator.Clone(useSaveoutputItemMeta);

            return newMeta;
        }



    }

}
