/*
 * Models one labelled value of a work-sheet paragraph. The abstract base holds the name,
 * description, suffix and an optional change callback, and the generic subclass stores the typed
 * Value and invokes that callback on each real change. GetValueAsString gives the text form of the
 * value: empty by default, a DateTime formatted through the system settings, and the visible
 * string for the string variant. ParagraphStringVM turns a number in one unit into display text in
 * another. ParagraphNameVM widens its length limit when the language setting is not Chinese, and
 * ParagraphAgeVM holds a nullable int.
 */
using System;
using System.Globalization;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.SystemServices;

using Microsoft.Speech.Recognition;

namespace Alsaren.Modules.MeasureModule.View.WorkSheets
{
    /// <summary>
    /// 段落View Model
    /// </summary>
    public abstract class ParagraphVM : ViewModel, INamedObject<string>
    {
        private readonly Action<ParagraphVM> _valueChangedCallBack;

        /// <summary>
        /// Description starts equal to name; the callback and suffix may be null.
        /// </summary>
        protected ParagraphVM(string name, Action<ParagraphVM> valueChangedCallBack = null, string suffix = null)
        {
            _valueChangedCallBack = valueChangedCallBack;
            _suffix = suffix;
            Name = name;
            Description = name;
        }

        /// <summary>
        /// Passes this instance, so one shared callback can tell which paragraph changed.
        /// </summary>
        protected void OnValueChanged()
        {
            if (_valueChangedCallBack != null)
            {
                _valueChangedCallBack(this);
            }
        }

        /// <summary>
        /// The base text form is empty; subclasses override this to expose their value.
        /// </summary>
        public virtual string GetValueAsString()
        {
            return string.Empty;
        }

        private string _suffix;
        /// <summary>
        /// 后缀，如data:22 pt. 中的 pt.
        /// </summary>
        public string Suffix
        {
            get { return _suffix; }
            set
            {
                // string.Equals compares ordinally here, so only a real text change raises Suffix.
                if (!string.Equals(_suffix, value))
                {
                    _suffix = value;
                    RaisePropertyChanged(() => Suffix);
                }
            }
        }

        public string Name { get; private set; }
    }
    /// <summary>
    /// 段落View Model
    /// </summary>
    public class ParagraphVM<T> : ParagraphVM
    {
        public ParagraphVM(string name, Action<ParagraphVM> valueChangedCallBack = null, string suffix = null)
            : base(name, valueChangedCallBack, suffix)
        { }

        private T _value;
        /// <summary>
        /// 值
        /// </summary>
        public T Value
        {
            get { return _value; }
            set
            {
                // object.Equals copes with null and boxed values, so setting an equal value, or
                // null over null, does nothing. The callback runs before PropertyChanged, and both
                // see the new value.
                if (!Equals(_value, value))
                {
                    _value = value;
                    OnValueChanged();
                    RaisePropertyChanged(() => Value);
                }
            }
        }

        public override string GetValueAsString()
        {
            // The cast goes through object because an unconstrained T cannot be cast straight to
            // DateTime; a default DateTime has zero ticks and yields the empty base text.
            if (Value is DateTime)
            {
                var value = (DateTime)(object)Value;
                if (value.Ticks > 0)
                {
                    // The format comes from the "Dateformat" setting and the culture from
                    // "Language": "Chinese" selects zh-CN and any other value selects en-US, which
                    // decides the month and day names in the output.
                    var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
                    var df = systemSettingManager.Parameters.GetItem("Dateformat");

                    var lang = systemSettingManager.Parameters["Language"].GetAsString();
                    var ci = CultureInfo.CreateSpecificCulture(lang == "Chinese" ? "zh-CN" : "en-US");
                    return value.ToString(df.GetAsString(), ci);
                }
            }
            return base.GetValueAsString();
        }
    }


    /// <summary>
    /// 字符段落枚举
    /// </summary>
    public class ParagraphStringVM : ParagraphVM<string>
    {
        public ParagraphStringVM(string name, Action<ParagraphVM> valueChangedCallBack = null, string suffix = null, int maxLength = 1024)
            : base(name, valueChangedCallBack, suffix)
        {
            MaxLength = maxLength;
        }
        public int MaxLength { get; protected set; }
        public void UpdateValue(int integer, Unit unit, Unit targetUnit, bool addUnit = false, bool isNeedTranslate = false)
        {
            // int.MinValue and int.MaxValue mean no value and give empty text, as does a failed
            // unit conversion.
            if (integer == int.MinValue || integer == int.MaxValue)
            {
                Value = string.Empty;
            }
            else
            {
                float converted;
                if (UnitExtension.TryConvertUnit(integer, unit, targetUnit, out converted))
                {
                    var units = targetUnit.FormatedValue(converted, isNeedTranslate);
                    // FormatedValue returns the number text at index 0 and the unit text at index
                    // 1. With addUnit, Value is assigned twice, so the change callback runs once
                    // for the number alone and again with the unit appended.
                    Value = units[0];
                    if (addUnit)
                    {
                        Value += isNeedTranslate ? ((string)units[1]).Translate() : (string)units[1];
                    }
                }
                else
                {
                    Value = string.Empty;
                }
            }
        }
        /// <summary>
        /// Unlike the int overload, this one builds the text locally and sets Value once. NaN and
        /// failed conversions give empty text.
        /// </summary>
        public void UpdateValue(float value, Unit unit, Unit targetUnit, bool addUnit = false, int digits = 2, bool isNeedTranslate = false, string formate = null)
        {
            var valueStr = string.Empty;
            if (float.IsNaN(value))
            {
                valueStr = string.Empty;
            }
            else
            {
                float converted;
                if (UnitExtension.TryConvertUnit(value, unit, targetUnit, out converted))
                {
                    // Rounds to digits places before formatting, e.g. 12.3456 with digits 2
                    // becomes 12.35.
                    var units = targetUnit.FormatedValue((float)Math.Round(converted, digits), isNeedTranslate);
                    valueStr = units[0];
                    if (addUnit)
                    {
                        valueStr += isNeedTranslate ? ((string)units[1]).Translate() : (string)units[1];
                    }
                }
                else
                {
                    valueStr = string.Empty;
                }
            }
            // formate is applied even to empty text: a format of "({0})" turns an empty value into
            // "()".
            if (!string.IsNullOrEmpty(formate))
            {
                valueStr = string.Format(formate, valueStr);
            }

            Value = valueStr;
        }
        public override string GetValueAsString()
        {
            // A hidden paragraph reports empty text whatever its Value is.
            return IsVisible ? Value : string.Empty;
        }
    }

    /// <summary>
    /// 名字是否输入限制是20字符
    /// </summary>
    public class ParagraphNameVM : ParagraphStringVM
    {
        /// <summary>
        /// Read from the Language setting on each access; with no system setting service it returns
        /// false, which keeps the Chinese limit.
        /// </summary>
        public bool IsNotChinese
        {
            get
            {
                var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
                if (systemSettingManager != null)
                {
                    var lang = systemSettingManager.Parameters["Language"].GetAsString();

                    return lang != "Chinese";
                }
                else
                    return false;
            }
        }

        public ParagraphNameVM(string name, Action<ParagraphVM> valueChangedCallBack = null, string suffix = null, int maxLength = 20)
            : base(name, valueChangedCallBack, suffix, maxLength)
        {
            // Replaces the passed maxLength, not only the default of 20, whenever the language is
            // not Chinese.
            if (IsNotChinese)//注册(Desc信息显示不全,翻译和原文内容的长度比例需要设置比较大)
            {
                MaxLength = 60;
            }
        }
    }

    public class ParagraphAgeVM : ParagraphVM<int?>
    {
        public ParagraphAgeVM(string name, Action<ParagraphVM> valueChangedCallBack = null, string suffix = null)
            : base(name, valueChangedCallBack, suffix)
        {
        }
    }
}
