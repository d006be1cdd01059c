/*
 * Reads named parameters out of a JSON-like configuration text, and turns in-memory parameters
 * back into serializable sections. AnalysisSerializableParamter first strips whitespace outside
 * quotes and cuts the text at the end of its first balanced brace block. Then, for each requested
 * parameter, it finds the quoted section key followed by an opening brace, finds the quoted
 * parameter key after it, and hands the remaining text to a parser chosen by the parameter's
 * declared type. Each parser reads only as far as its own value goes (a closing quote, a
 * non-digit, a matching brace or bracket) and reports the outcome in a
 * SerializableParameterResult. ConvertParameterToSerislizableParameter goes the other way: it
 * groups Parameters.IParameter objects by section and maps each one, by its exact runtime type, to
 * a SerializableParameter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text;
using Alsaren.IUS.Common.ConfigModel.Serializable.Interface;
using Alsaren.IUS.Common.ConfigModel.Serializable.ParademeterModels;
using Parameters = Alsaren.IUS.Common.ConfigModel.Parameters;

#pragma warning disable 1591

namespace Alsaren.IUS.Common.Utilities.ConfigHelper
{
    public class AnalysisSerializableParamter
    {
        /// <summary>
        /// Key pattern searched for a parameter: the quoted name, then a colon, e.g. "Width":. It
        /// contains no whitespace, so it only matches after RemoveEmptyString has compacted the
        /// text.
        /// </summary>
        private static string _parameterKeyFormat = "\"{0}\":";
        /// <summary>
        /// Section header pattern: the quoted name, a colon and an opening brace. The doubled brace
        /// is string.Format's escape for a literal {, so the name Main formats to "Main":{.
        /// </summary>
        private static string _sectionKeyFormat = "\"{0}\":{{";
        const char LeftBrace = '{';
        const char RightBrace = '}';
        const char LeftBracket = '[';
        const char RightBracket = ']';
        const char Colon = ':';
        const char Comma = ',';
        const char DoubleQuotes = '"';
        const char Space = ' ';
        const char Tab = '\t';
        /// <summary>
        /// Parser for each value type a FileParameterStruct may declare; AnalyeseInfo throws for
        /// any type not listed. Each parser receives the text that follows the parameter key,
        /// running to the end of the compacted content.
        /// </summary>
        readonly Dictionary<Type, Func<string, SerializableParameterResult>> _functions = new Dictionary<Type, Func<string, SerializableParameterResult>>()
        {
            {typeof(string),GetStringValue },
            {typeof(bool),GetBoolValue },
            {typeof(int),GetIntNumberValue },
            {typeof(long),GetLongNumberValue },
            {typeof(LongRangeValue),GetRnageValue<LongRangeValue> },
            {typeof(IntRangeValue),GetRnageValue<IntRangeValue> },
            {typeof(SourceValue),GetSourceValueFromString },
            {typeof(List<ISerializableParameter>),GetSerializableParametersFromString },
        };

        /// <summary>
        /// 根据内容将名称和文件参数值对应起来
        /// </summary>
        /// <param name="name">节名称</param>
        /// <param name="content">文件内容</param>
        /// <param name="structs">参数类型结构体</param>
        /// <returns></returns>
        public SerializableParameterSection AnalyeseInfo(string name, string content, IEnumerable<FileParameterStruct> structs)
        {
            // Compaction must come first: the key patterns contain no whitespace, so text such as
            // "Size" : { would never match. Only the first balanced brace block of the content is
            // kept.
            content = RemoveEmptyString(content);
            var section = new SerializableParameterSection()
            {
                Name = name
            };
            foreach (var materialFileParameterStruct in structs)
            {
                var type = materialFileParameterStruct.ValueType;
                // An unsupported type fails before any searching, even when its key is absent from
                // the content.
                if (!_functions.ContainsKey(type))
                {
                    throw new Exception($"Unknown Type:{type.Name}");
                }
                // Ordinal search for the first occurrence of the section header. A missing section
                // skips this parameter without error.
                var sectionIndex = content.IndexOf(string.Format(_sectionKeyFormat, materialFileParameterStruct.SectionName), StringComparison.Ordinal);
                if (sectionIndex >= 0)
                {
                    var subContent = content.Substring(sectionIndex + string.Format(_sectionKeyFormat, materialFileParameterStruct.SectionName).Length);
                    // The parameter key is searched in everything after the header, not only up to
                    // the section's closing brace, so the first matching key anywhere later is
                    // taken. A missing key also skips the parameter silently.
                    var parameterIndex = subContent.IndexOf(string.Format(_parameterKeyFormat, materialFileParameterStruct.ParameterName),
                        StringComparison.Ordinal);
                    if (parameterIndex >= 0)
                    {
                        var parameterContent = subContent.Substring(parameterIndex + string.Format(_parameterKeyFormat, materialFileParameterStruct.ParameterName).Length);
                        // The parser gets the text right after the colon, e.g. 12,"Next":3}} for
                        // an int, and reads only the leading value.
                        var result = _functions[type].Invoke(parameterContent);
                        if (result.IsSuccess)
                        {
                            var modelParameter = new SerializableParameter()
                            {
                                Name = materialFileParameterStruct.ParameterName,
                                Value = result.ResultValue
                            };
                            section.Parameters.Add(modelParameter);
                        }
                        else
                        {
                            // A key that is found but whose value its parser rejects aborts the
                            // whole call, unlike a missing key.
                            throw new Exception($"file {type.Name} data not match");
                        }
                    }
                }
            }

            return section;
        }

        /// <summary>
        /// Returns the characters between the first and second double quote, e.g. "abc","x":1 gives
        /// abc. Characters before the first quote are kept as well, and quotes have no escape
        /// handling, so the value ends at the next quote of any kind. The text must contain two
        /// quotes, because the indexer is read until the second one is seen. The result always
        /// reports success.
        /// </summary>
        private static SerializableParameterResult GetStringValue(string value)
        {
            var isFind = false;
            var index = 0;
            var dblQuotesCount = 0;
            var stringBuilder = new StringBuilder();
            while (!isFind)
            {
                var c = value[index];
                if (c == DoubleQuotes)
                {
                    dblQuotesCount++;
                    if (dblQuotesCount > 1)
                    {
                        isFind = true;
                    }
                }
                else
                {
                    stringBuilder.Append(c);
                }
                index++;
            }
            return new SerializableParameterResult()
            {
                IsSuccess = true,
                ResultValue = stringBuilder.ToString()
            };
        }

        /// <summary>
        /// Parses the leading digits as a long. IsSuccess is false when they do not parse, which
        /// AnalyeseInfo turns into an exception.
        /// </summary>
        private static SerializableParameterResult GetLongNumberValue(string value)
        {
            if (long.TryParse(GetNumberValue(value), out long number))
            {
                return new SerializableParameterResult()
                {
                    IsSuccess = true,
                    ResultValue = number
                };
            }
            return new SerializableParameterResult()
            {
                IsSuccess = false,
            };
        }

        /// <summary>
        /// Same as the long parser but with int, so a value above int.MaxValue, such as 3000000000,
        /// fails here.
        /// </summary>
        private static SerializableParameterResult GetIntNumberValue(string value)
        {
            if (int.TryParse(GetNumberValue(value), out int number))
            {
                return new SerializableParameterResult()
                {
                    IsSuccess = true,
                    ResultValue = number
                };
            }
            return new SerializableParameterResult()
            {
                IsSuccess = false,
            };
        }

        /// <summary>
        /// Collects the leading run of digit characters (codes 48 to 57 are '0' to '9') and dots,
        /// stopping at the first other character: 15,"b":2 gives 15. A leading minus sign ends the
        /// scan at once and yields an empty string. A dotted value such as 1.5 is returned whole
        /// but then fails int and long parsing.
        /// </summary>
        private static string GetNumberValue(string value)
        {
            var isFind = false;
            var index = 0;
            var numberBuilder = new StringBuilder();
            while (!isFind)
            {
                var c = value[index];
                if ((c > 47 && c < 58) || c == '.')
                {
                    numberBuilder.Append(c);
                }
                else
                {
                    isFind = true;
                }
                index++;
            }
            return numberBuilder.ToString();
        }

        /// <summary>
        /// Case-insensitive prefix test against true and false, so True,"x":1 gives true. A quoted
        /// "true" starts with a quote and fails.
        /// </summary>
        private static SerializableParameterResult GetBoolValue(string value)
        {
            if (value.ToLower().StartsWith(bool.TrueString.ToLower()))
            {
                return new SerializableParameterResult()
                {
                    IsSuccess = true,
                    ResultValue = true
                };
            }
            if (value.ToLower().StartsWith(bool.FalseString.ToLower()))
            {
                return new SerializableParameterResult()
                {
                    IsSuccess = true,
                    ResultValue = false
                };
            }
            return new SerializableParameterResult()
            {
                IsSuccess = false,
            };
        }


        /// <summary>
        /// Fills a range object from the first brace block after the key. For
        /// {"MinValue":1,"MaxValue":10,"DefaultValue":5} the inner text is split on commas into
        /// three pieces. For each public property of T, the first piece containing the property
        /// name is split on the colon and its second part is parsed. Properties with no matching
        /// piece keep their default values, and any unparsable number fails the whole value.
        /// </summary>
        private static SerializableParameterResult GetRnageValue<T>(string content) where T : new()
        {
            var value = new T();
            var rangeString = GetRangeAndSourcrValue(content);
            var nums = rangeString.Split(new[] { Comma });
            var propertyInfos = value.GetType().GetProperties();
            foreach (PropertyInfo propertyInfo in propertyInfos)
            {
                foreach (var num in nums)
                {
                    // A substring test: a piece matches whenever the property name appears
                    // anywhere in it.
                    if (num.Contains(propertyInfo.Name))
                    {
                        var subNum = num.Split(new[] { Colon });
                        // IntRangeValue gets int values; every other T gets long values, and the
                        // type table registers only LongRangeValue besides IntRangeValue.
                        if (value.GetType() == typeof(IntRangeValue))
                        {
                            if (int.TryParse(subNum[1], out int intValue))
                            {
                                value.GetType()?.GetProperty(propertyInfo.Name)?.SetValue(value, intValue);
                            }
                            else
                            {
                                return new SerializableParameterResult()
                                {
                                    IsSuccess = false
                                };
                            }
                        }
                        else
                        {
                            if (long.TryParse(subNum[1], out long intValue))
                            {
                                value.GetType()?.GetProperty(propertyInfo.Name)?.SetValue(value, intValue);
                            }
                            else
                            {
                                return new SerializableParameterResult()
                                {
                                    IsSuccess = false
                                };
                            }
                        }
                        // Stops at the first matching piece, so later pieces never overwrite this
                        // property.
                        break;
                    }
                }
            }
            return new SerializableParameterResult()
            {
                IsSuccess = true,
                ResultValue = value
            };
        }

        /// <summary>
        /// Reads a SourceValue from the first brace block, e.g.
        /// {"DefaultValue":"A","Source":["A","B"]}. Each public property is located by its
        /// quoted-name key inside that block. DefaultValue is read as a quoted string (A). Any
        /// other property is read as the bracketed list, split on commas and trimmed of quotes and
        /// spaces, and is passed the string array A, B. Always reports success.
        /// </summary>
        private static SerializableParameterResult GetSourceValueFromString(string content)
        {
            var sourceString = GetRangeAndSourcrValue(content);
            var sourceValue = new SourceValue();
            var propertyInfos = sourceValue.GetType().GetProperties();
            foreach (PropertyInfo propertyInfo in propertyInfos)
            {
                var parameterIndex = sourceString.IndexOf(string.Format(_parameterKeyFormat, propertyInfo.Name), StringComparison.Ordinal);
                var parameterContent = sourceString.Substring(parameterIndex + string.Format(_parameterKeyFormat, propertyInfo.Name).Length);
                if (propertyInfo.Name == nameof(sourceValue.DefaultValue))
                {
                    var defaultValue = GetStringValue(parameterContent).ResultValue;
                    sourceValue.GetType()?.GetProperty(propertyInfo.Name)?.SetValue(sourceValue, defaultValue);
                }
                else
                {
                    // Items are separated at every comma, so an item itself must not contain one.
                    var sourceObj = GetListParameterValue(parameterContent).Split(new[] { ',' });
                    for (int i = 0; i < sourceObj.Length; i++)
                    {
                        sourceObj[i] = sourceObj[i].Trim(DoubleQuotes, Space);
                    }
                    sourceValue.GetType()?.GetProperty(propertyInfo.Name)?.SetValue(sourceValue, sourceObj);
                }
            }
            return new SerializableParameterResult()
            {
                IsSuccess = true,
                ResultValue = sourceValue
            };
        }

        /// <summary>
        /// Reads a bracketed list of flat objects, e.g. [{"a":"1","b":"2"},{"a":"3"}]. Splitting
        /// the inner text on braces gives an empty piece, the two object bodies, a lone comma and
        /// another empty piece; the length filter drops the empty and comma-only pieces. Each body
        /// becomes a SerializableParameter with the fixed name "Name", whose Value is a list of
        /// name/value pairs with every value kept as a string.
        /// </summary>
        private static SerializableParameterResult GetSerializableParametersFromString(string content)
        {
            var serializableParameters = new List<SerializableParameter>();
            var stringParameters = GetListParameterValue(content);
            var split = stringParameters.Split(LeftBrace, RightBrace).Where(item => item.Length > 2).ToList();
            foreach (string s in split)
            {
                var parameter = new SerializableParameter()
                {
                    Name = "Name",
                };
                var parameters = new List<SerializableParameter>();
                var contents = s.Split(Comma);
                foreach (string s1 in contents)
                {
                    // Each pair splits at its first colon, so the value keeps any later colons.
                    // Quotes and spaces are trimmed from both ends of the name and the value.
                    var colonIndex = s1.IndexOf(Colon);
                    var name = s1.Substring(0, colonIndex).Trim(DoubleQuotes, Space);
                    var nameValue = s1.Substring(colonIndex + 1).Trim(DoubleQuotes, Space);
                    var sectionParameter = new SerializableParameter()
                    {
                        Name = name,
                        Value = nameValue
                    };
                    parameters.Add(sectionParameter);
                }
                parameter.Value = parameters;
                serializableParameters.Add(parameter);
            }
            return new SerializableParameterResult()
            {
                IsSuccess = true,
                ResultValue = serializableParameters
            };
        }

        /// <summary>
        /// Returns the text inside the outermost brackets, scanning from the first character. It
        /// drops every bracket character but keeps everything else, including braces, and stops at
        /// the bracket that brings the depth back to zero: ["A",["B"]] gives "A","B". Characters
        /// before the first [ are kept too.
        /// </summary>
        private static string GetListParameterValue(string value)
        {
            var isFind = false;
            var index = 0;
            var rightBrcketCount = 0;
            var valueBuilder = new StringBuilder();
            while (!isFind)
            {
                var c = value[index];
                if (c == LeftBracket)
                {
                    rightBrcketCount++;
                }
                else if (c == RightBracket)
                {
                    rightBrcketCount--;
                    if (rightBrcketCount == 0)
                    {
                        isFind = true;
                    }
                }
                else
                {
                    valueBuilder.Append(c);
                }
                index++;
            }
            return valueBuilder.ToString();
        }

        /// <summary>
        /// Same depth scan as GetListParameterValue but for braces: {"Min":1} gives "Min":1. Nested
        /// braces are removed while their contents stay.
        /// </summary>
        private static string GetRangeAndSourcrValue(string value)
        {
            var isFind = false;
            var index = 0;
            var rightBrcketCount = 0;
            var valueBuilder = new StringBuilder();
            while (!isFind)
            {
                var c = value[index];
                if (c == LeftBrace)
                {
                    rightBrcketCount++;
                }
                else if (c == RightBrace)
                {
                    rightBrcketCount--;
                    if (rightBrcketCount == 0)
                    {
                        isFind = true;
                    }
                }
                else
                {
                    valueBuilder.Append(c);
                }
                index++;
            }
            return valueBuilder.ToString();
        }

        /// <summary>
        /// Removes CR LF pairs, then copies characters up to and including the brace that closes
        /// the first opened brace. Spaces and tabs are dropped while an even number of quotes has
        /// been seen, so { "A" : "x y" } becomes {"A":"x y"}. Anything after that closing brace is
        /// discarded, braces inside quoted strings also count toward the depth, and lone newline
        /// characters stay.
        /// </summary>
        private string RemoveEmptyString(string content)
        {
            content = content.Replace("\r\n", "");
            var stringBuilder = new StringBuilder();
            var index = 0;
            var dblQuotesCount = 0;
            var leftBrackcount = 0;
            var isFind = false;
            while (!isFind)
            {
                var c = content[index];
                switch (c)
                {
                    case LeftBrace:
                        leftBrackcount++;
                        stringBuilder.Append(c);
                        break;
                    case RightBrace:
                        leftBrackcount--;
                        stringBuilder.Append(c);
                        if (leftBrackcount == 0)
                        {
                            isFind = true;
                        }
                        break;
                    case DoubleQuotes:
                        dblQuotesCount++;
                        stringBuilder.Append(c);
                        break;
                    case Tab:
                    case Space:
                        // An even quote count means the scan is outside a quoted string, so the
                        // whitespace is dropped.
                        if ((dblQuotesCount) % 2 == 0)
                        {
                            break;
                        }
                        stringBuilder.Append(c);
                        break;
                    default:
                        stringBuilder.Append(c);
                        break;
                }
                index++;
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Outcome of one value parser: IsSuccess false means the text did not match the expected type,
    /// and ResultValue is then left unset.
    /// </summary>
    public class SerializableParameterResult
    {
        public bool IsSuccess { get; set; }

        public object ResultValue { get; set; }
    }

    /// <summary>
    /// Turns in-memory parameters into serializable sections for writing, the reverse direction of
    /// AnalysisSerializableParamter.
    /// </summary>
    [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
    public class ConvertParameterToSerislizableParameter
    {
        /// <summary>
        /// Converter per parameter class, looked up by the object's exact runtime type. A subclass
        /// of a listed type is not found, and ChangeToSectionParameters then throws.
        /// </summary>
        protected readonly Dictionary<Type, Func<Parameters.IParameter, SerializableParameter>> FunsDictionary = new Dictionary<Type, Func<Parameters.IParameter, SerializableParameter>>()
        {
            {typeof(Parameters.IntParameter), GetIntSerializableParameter },
            {typeof(Parameters.LongParameter), GetLongSerializableParameter},
            {typeof(Parameters.BoolParameter), GetBoolSerializableParameter },
            {typeof(Parameters.StringParameter), GetStringSerializableParameter },
            {typeof(Parameters.RangeLongParameter), GetRangeLongSerializableParameter },
            {typeof(Parameters.RangeIntParameter), GetRangIntSerializableParameter },
            {typeof(Parameters.EnumStringParameter), GetEnumStringSerializableParameter },
        };


        /// <summary>
        /// Builds one section per distinct Section value, in order of first appearance because LINQ
        /// grouping keeps that order. Within a section, parameters keep their input order. Each
        /// section rescans the whole list, so the work grows with parameters times sections. An
        /// empty list gives an empty result.
        /// </summary>
        public List<ISerializableParameterSection> ChangeToSectionParameters(List<Parameters.IParameter> parameters)
        {
            var groups = from p in parameters
                         group p by p.Section into pg
                         select pg.Key;
            var serializableSections = new List<ISerializableParameterSection>();
            foreach (var sectionName in groups)
            {
                var sectionParameter = new SerializableParameterSection()
                {
                    Name = sectionName
                };
                var thisSectionParameters = (from p in parameters
                                             where p.Section == sectionName
                                             select p).ToList();
                foreach (var parameter in thisSectionParameters)
                {
                    var propertyType = parameter.GetType();
                    if (!FunsDictionary.ContainsKey(propertyType))
                    {
                        throw new Exception($"convert to file failed, unknown type:{propertyType.Name}");
                    }
                    var modelParameter = FunsDictionary[propertyType](parameter);
                    sectionParameter.Parameters.Add(modelParameter);
                }
                serializableSections.Add(sectionParameter);
            }
            return serializableSections;
        }

        // ReSharper disable once UnusedMember.Global
        protected static SerializableParameter GetIntSerializableParameter(Parameters.IParameter parameter)
        {
            // The cast holds because FunsDictionary routes only exact IntParameter instances here;
            // a direct call with another type throws InvalidCastException.
            var intParameter = (Parameters.IntParameter)parameter;
            return new SerializableParameter()
            {
                Name = intParameter.Name,
                Value = intParameter.Value
            };
        }

        // ReSharper disable once UnusedMember.Global
        protected static SerializableParameter GetLongSerializableParameter(Parameters.IParameter parameter)
        {
            var longParameter = (Parameters.LongParameter)parameter;
            return new SerializableParameter
            {
                Name = longParameter.Name,
                Value = longParameter.Value,
            };
        }

        // ReSharper disable once UnusedMember.Global
        protected static SerializableParameter GetBoolSerializableParameter(Parameters.IParameter parameter)
        {
            var boolParameter = (Parameters.BoolParameter)parameter;
            return new SerializableParameter()
            {
                Name = boolParameter.Name,
                Value = boolParameter.Value
            };
        }

        // ReSharper disable once UnusedMember.Global
        protected static SerializableParameter GetStringSerializableParameter(Parameters.IParameter parameter)
        {
            var stringParameter = (Parameters.StringParameter)parameter;
            return new SerializableParameter()
            {
                Name = stringParameter.Name,
                Value = stringParameter.Value
            };
        }

        protected static SerializableParameter GetEnumStringSerializableParameter(Parameters.IParameter parameter)
        {
            var stringParameter = (Parameters.EnumStringParameter)parameter;
            // Copies the allowed values into a list of objects, and the current value becomes
            // DefaultValue.
            var source = (from soucreItem in stringParameter.Source
                          select (object)soucreItem).ToList();
            var sourceValue = new SourceValue()
            {
                Source = source,
                DefaultValue = stringParameter.Value,
            };
            return new SerializableParameter()
            {
                Name = stringParameter.Name,
                Value = sourceValue,
            };

        }

        // ReSharper disable once UnusedMember.Global
        protected static SerializableParameter GetRangeLongSerializableParameter(Parameters.IParameter parameter)
        {
            var rangeParameter = (Parameters.RangeLongParameter)parameter;
            // The parameter's current Value is written as the range's DefaultValue, alongside its
            // bounds.
            var rangeValue = new LongRangeValue()
            {
                MaxValue = rangeParameter.MaxValue,
                MinValue = rangeParameter.MinValue,
                DefaultValue = rangeParameter.Value
            };
            return new SerializableParameter()
            {
                Name = rangeParameter.Name,
                Value = rangeValue
            };
        }

        // ReSharper disable once UnusedMember.Global
        protected static SerializableParameter GetRangIntSerializableParameter(Parameters.IParameter parameter)
        {
            var rangeParameter = (Parameters.RangeIntParameter)parameter;
            // Same mapping as the long range, with int bounds and value.
            var rangeValue = new IntRangeValue()
            {
                MaxValue = rangeParameter.MaxValue,
                MinValue = rangeParameter.MinValue,
                DefaultValue = rangeParameter.Value
            };
            return new SerializableParameter()
            {
                Name = rangeParameter.Name,
                Value = rangeValue
            };
        }

    }
}

#pragma warning restore 1591
