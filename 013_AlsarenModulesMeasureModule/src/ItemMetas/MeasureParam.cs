/*
 * Represents one named parameter: a string value with a priority, plus the default value and a
 * record of the defaults set at each priority. UpdateDefaultValue records a default for a priority
 * and, unless a higher-priority value is already in place, makes it the current value. UpdateValue
 * changes only the current value, which is what makes a parameter value-dirty. An optional
 * callback fires when the current value actually changes. The class also holds the string names
 * used to find known parameters in parameter lists, such as UnitKey, which OutputItemMeta.Clone
 * matches.
 */
namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    using System;
    using System.Collections.Generic;

    using Alsaren.Infrastructure.Collections;

    /// <summary>
    /// 测量参数
    /// </summary>
    public class MeasureParam : INamedObject<string>
    {
        private string _value;

        /// <summary>
        /// Assigned after the constructor's UpdateDefaultValue call, so setting the initial value
        /// never raises it.
        /// </summary>
        private readonly EventHandler _onValueChanged;

        /// <summary>
        /// Holds one default per priority; a second default for the same priority replaces the
        /// first. Entries are kept even when checkPriority stops a value from being applied, so
        /// TryGetPreviousPriorityValue can fall back to them.
        /// </summary>
        private readonly Dictionary<DefinitionPriorityEnum, string> _defaultValues = new Dictionary<DefinitionPriorityEnum, string>();

        /// <summary>
        /// 当前参数的值
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }
            internal set
            {
                // String.Equals on two strings is ordinal and handles null, so assigning an equal
                // value, or null over null, raises no callback.
                if (!String.Equals(_value, value))
                {
                    _value = value;
                    if (_onValueChanged != null)
                    {
                        _onValueChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// 参数名
        /// </summary>
        public string Name
        {
            get; private set;
        }


        /// <summary>
        /// 参数的默认值
        /// </summary>
        public string DefaultValue
        {
            // Writes through this setter leave Value and _defaultValues alone, so they change
            // IsValueDirty directly.
            get;
            internal set;
        }

        /// <summary>
        /// 参数的优先级
        /// </summary>
        public DefinitionPriorityEnum Priority
        {
            // Changes only through UpdateDefaultValue and UpdateValue.
            get; private set;
        }

        /// <summary>
        /// 参数是否Dirty
        /// </summary>
        public bool Dirty { get { return this.Priority == DefinitionPriorityEnum.UserDefined || this.IsValueDirty; } }
        
        /// <summary>
        /// 值是否Dirty
        /// </summary>
        public bool IsValueDirty { get { return !String.Equals(this.Value, this.DefaultValue); } }

        /// <summary>
        /// 参数的构造函数
        /// </summary>
        /// <param name="name">参数名</param>
        /// <param name="value">参数值</param>
        /// <param name="priority">参数的优先级</param>
        public MeasureParam(string name, string value, DefinitionPriorityEnum priority)
            : this(name, value, priority, null)
        {
        }

        internal MeasureParam(string name, string value, DefinitionPriorityEnum priority, EventHandler onValueChanged)
        {
            this.Name = name;
            // Runs with checkPriority off, so the given value becomes both the current value and
            // the default, and it is recorded under its priority.
            this.UpdateDefaultValue(value, priority, false);
            _onValueChanged = onValueChanged;
        }

        /// <summary>
        /// 更新参数的默认值
        /// </summary>
        /// <param name="value">默认值</param>
        /// <param name="priority">默认值的优先级</param>
        /// <param name="checkPriority">是否检查优先级, 当前优先级较高时不覆盖当前值</param>
        internal void UpdateDefaultValue(string value, DefinitionPriorityEnum priority, bool checkPriority = false)
        {
            // With checkPriority set, a new default is applied only when the current priority is
            // not higher than the incoming one. For example, if the parameter already holds a
            // higher-priority value, only _defaultValues gains the new entry, and Value,
            // DefaultValue and Priority stay as they were.
            if (!checkPriority || !DefinitionPriorityEnumExtension.IsHigherPriority(this.Priority, priority))
            {
                this.Value = value;
                this.DefaultValue = value;
                this.Priority = priority;
            }
            _defaultValues[priority] = value;
        }

        /// <summary>
        /// 更新参数的值
        /// </summary>
        /// <param name="value">参数值</param>
        /// <param name="priority">参数的优先级</param>
        internal void UpdateValue(string value, DefinitionPriorityEnum priority)
        {
            // DefaultValue is left alone, so a value that differs from it makes IsValueDirty, and
            // therefore Dirty, true until a later UpdateDefaultValue resets both. Moving to
            // UserDefined priority makes Dirty true even for an equal value.
            this.Value = value;
            this.Priority = priority;
        }

        /// <summary>
        /// 复制当前参数
        /// </summary>
        internal MeasureParam Clone()
        {
            // The public constructor takes the source's current Value as both value and default,
            // so the clone's DefaultValue equals the source's Value. A clone of a value-dirty
            // parameter therefore reports IsValueDirty false. The copy has no change callback.
            var param = new MeasureParam(this.Name, this.Value, this.Priority);
            foreach (var defaultValue in _defaultValues)
            {
                // Copying the record afterwards overwrites the entry the constructor made for the
                // current priority with the source's stored default for that priority, if the
                // source has one.
                param._defaultValues[defaultValue.Key] = defaultValue.Value;
            }
            return param;
        }

        /// <summary>
        /// 获取低于指定优先级的最高优先级的默认值
        /// </summary>
        /// <param name="priority">指定的优先级</param>
        /// <param name="previousPriority">找到的优先级</param>
        /// <param name="priviousValue">找到的默认值</param>
        /// <returns>是否找到</returns>
        public bool TryGetPreviousPriorityValue(DefinitionPriorityEnum priority, out DefinitionPriorityEnum previousPriority, out string priviousValue)
        {
            previousPriority = DefinitionPriorityEnum.Notset;
            priviousValue = null;
            // Keeps the highest stored priority that is still below the requested one, starting
            // from Notset. Dictionary order does not matter, because each candidate must beat the
            // running best. If nothing qualifies, the method returns false with Notset and null.
            foreach (var defaultValue in _defaultValues)
            {
                if (DefinitionPriorityEnumExtension.IsHigherPriority(priority, defaultValue.Key)
                    && DefinitionPriorityEnumExtension.IsHigherPriority(defaultValue.Key, previousPriority))
                {
                    previousPriority = defaultValue.Key;
                    priviousValue = defaultValue.Value;
                }
            }
            return previousPriority != DefinitionPriorityEnum.Notset;
        }


        /// <summary>
        /// C点工程师自定义的Item的Hook模式
        /// </summary>
        public static readonly string BaseTypeKey = "BaseType";

        /// <summary>
        /// Item的描述
        /// </summary>
        public static readonly string DescriptionKey = "Description";

        /// <summary>
        /// Item简短描述
        /// </summary>
        public static readonly string BriefAnnotationKey = "BriefAnnotation";

        /// <summary>
        /// Item的单位
        /// </summary>
        public static readonly string UnitKey = "Unit";

        /// <summary>
        /// Item是否在Pacs的测量结果表格中显示
        /// </summary>
        public static readonly string IsEnabledKey = "IsEnabled";


        /// <summary>
        /// C点工程师自定义的Item的可用输出项集
        /// </summary>
        public static readonly string OutputsKey = "Outputs";

        /// <summary>
        /// C点工程师自定义的Item的可用计算公式集
        /// </summary>
        public static readonly string FormularsKey = "Formulars";

        /// <summary>
        /// C点工程师自定义的Item的当前计算公式
        /// </summary>
        public static readonly string WorkingFormularKey = "WorkingFormular";
        
        /// <summary>
        /// C点工程师自定义的Item的主要输出项
        /// </summary>
        public static readonly string PrimaryOutputKey = "PrimaryOutput";

        /// <summary>
        /// C点工程师自定义的Item的Id
        /// </summary>
        public static readonly string IdKey = "Id";

        /// <summary>
        /// C点工程师自定义的Reference类型的Item是被引用的Item的Id
        /// </summary>
        public static readonly string ReferenceMeasureItemKey = "ReferenceMeasureTerm"; //一个Reference Measure 仅可以引用一个Measure Item 的全部或者部分可用输出

        /// <summary>
        /// C点工程师自定义的Reference类型的Item是被引用的Item的指定的输出
        /// </summary>
        public static readonly string ReferenceTargetOutputIdKey = "TargetOutputId";       


        /// <summary>
        /// (不公开给C点工具)
        /// 测量类型的Item的，默认构造的测量项
        /// </summary>
        internal static readonly string DefaultItemKey = "DefaultItem";

        /// <summary>
        /// (不公开给C点工具)
        /// 测量类型的Item的，实际使用的测量项
        /// </summary>
        internal static readonly string WorkingItemsKey = "WorkingItems";

        /// <summary>
        /// (不公开给C点工具)
        /// 测量类型的Item的，默认的计算类型
        /// </summary>
        internal static readonly string DefaultFolderKey = "DefaultFolder";

        /// <summary>
        /// (不公开给C点工具)
        /// 测量类型的Item的，可用的计算类型
        /// </summary>
        internal static readonly string WorkingFoldersKey = "WorkingFolders";

        /// <summary>
        /// (不公开给C点工具)
        /// 计算类型的Item的，可用的计算结果集
        /// </summary>
        internal static readonly string AvailableMethodsKey = "AvailableMethods";

        /// <summary>
        /// (不公开给C点工具)
        /// 计算类型的Item的，实际使用的计算结果
        /// </summary>
        internal static readonly string WorkingMethodKey = "WorkingMethod";


        /// <summary>
        /// (不公开给C点工具)
        /// 计算项的默认字符前缀
        /// </summary>
        internal static readonly string PrefixKey = "Prefix";

        /// <summary>
        /// (不公开给C点工具)
        /// Item的分类类型
        /// </summary>
        internal static readonly string CategoryKey = "Category";


        /// <summary>
        /// (不公开给C点工具)
        /// 定义测量值的小数位数
        /// </summary>
        internal static readonly string ResultDigitsKey = "ResultDigits";


        /// <summary>
        /// C点工程师自定义的Item的计算后处理器
        /// </summary>
        internal static readonly string ProcessorsKey = "Processors";


        /// <summary>
        /// (不公开给C点工具)
        /// 派生项参考的输出项
        /// </summary>
        internal static readonly string RefOutputItemKey = "RefOutputItem";

        /// <summary>
        /// (不公开给C点工具)
        /// 派生项的系数
        /// </summary>
        internal static readonly string CoefficientKey = "Coefficient";

        /// <summary>
        /// C点/Pacs测试工程师使用的Item的计算器
        /// </summary>
        internal static readonly string CalculatorKey = "Calculator";



        /// <summary>
        /// Like the keys above, each of these is a parameter name matched against
        /// MeasureParam.Name; these are visible only inside this assembly.
        /// </summary>
        internal static readonly string CategoriesKey = "Categories";

        internal static readonly string IndispensableKey = "Indispensable";

        internal static readonly string IMTTypeKey = "IMTType";

        internal static readonly string RelativeItemsKey = "RelativeItems";

        internal static readonly string InverseItemsKey = "InverseItems";

        internal static readonly string PlaceholderKey = "Placeholder";

        /// <summary>
        /// (不公开给C点工具)
        /// ItemMeta的重複類型
        /// </summary>
        internal static readonly string RepetitionKey = "Repetition";

        internal static readonly string CalliperKey = "Calliper";

        internal static readonly string UseAbsValueKey = "UseAbsValue";

        internal static readonly string ArgMetaPostfixKey = "_Meta";



        /// <summary>
        /// Two of these stored names differ from their field names ("TraceMode" and
        /// "ASEOrientation"), so lookups should go through the fields rather than strings built
        /// from the field names.
        /// </summary>
        internal static readonly string DopplerTraceModeKey = "TraceMode";

        internal static readonly string DopplerTraceDirectionKey = "ASEOrientation";

        internal static readonly string HeartCycleKey = "HeartCycle";

        internal static readonly string ValidHeartCycleNeededKey = "ValidHeartCycleNeeded";
    }
}
