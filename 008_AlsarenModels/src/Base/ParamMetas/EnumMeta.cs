/*
 * Describes a parameter whose allowed values are a fixed list of strings, addressed by position,
 * with StringParameter instances holding the chosen text. The constructors strip surrounding
 * double quotes from each entry. GetDefault falls back to a listed entry when the requested
 * default is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.ParamMetas
{
    /// <summary>
    /// 离散元素 ["Distribution", "Mapping", "Threshold", "Filling"] TGE switch
    /// </summary>
    public class EnumMeta : ParameterMeta
    {
        /// <summary>
        /// 字符串值表['0'] = "Distribution" ['1']="Mapping" ...
        /// </summary>
        public string[] Values { get; private set; }

        /// <summary>
        /// When set, an unknown default picks the entry at index 3, or the last entry if there are
        /// fewer than four.
        /// </summary>
        public bool DefaultMaxIfNotExists { get; set; }

        public EnumMeta(string name, string[] values)
        {
            Name = name;
            Values = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                Values[i] = values[i].Trim('"');
            }
        }

        public EnumMeta(string name, List<string> values)
        {
            Name = name;
            Values = new string[values.Count];
            for (int i = 0; i < values.Count; i++)
            {
                Values[i] = values[i].Trim('"');
            }
        }

        public void Update(string[] values)
        {
            // Unlike the constructors, entries are stored as given, without removing quotes.
            Values = values;
        }

        public override string ToString()
        {
            var paras = new StringBuilder();
            paras.Append(Name + " [");
            foreach (var value in Values)
            {
                paras.AppendFormat("{0} ", value);
            }
            paras.Append("]");
            return paras.ToString();
        }

        /// <summary>
        /// 根据字符串值表返回其所以序号，比如“Distribution" 返回0
        /// </summary>
        public int IndexOf(string value)
        {
            // Comparison is exact and case-sensitive; with duplicates the first position wins.
            for (int i = 0; i < Values.Length; i++)
            {
                if (Values[i] == value)
                {
                    return i;
                }
            }
            return -1;
        }

        public override object GetDefault(string defaultValue)
        {
            // Quotes are removed first so a quoted default matches the unquoted stored entry.
            defaultValue = defaultValue.Trim('"');
            if (IndexOf(defaultValue) >= 0)
            {
                return defaultValue;
            }
            Logger.WriteLineWarning("Parameter {0}. the default value {1} is not defined.", VName.ToEnumString(Name), defaultValue);
            // Example: with three values and DefaultMaxIfNotExists set, Math.Min(2, 3) picks index
            // 2.
            if (Values.Length != 0)
            {
                //如果不在enums中，且DefaultMaxIfNotExists,则默认取index=3的enum作为max
                return DefaultMaxIfNotExists ? Values[Math.Min(Values.Length - 1, 3)] : Values[0];
            }
            // With no values at all, the quote-trimmed input is returned even though it is not
            // listed.
            return defaultValue;
            
        }

        public override ParameterBase CreateParameter()
        {
            return new StringParameter(this);
        }

        public override int GetSteps()
        {
            return Values.Length;
        }
    }
}
