/*
 * Turns deserialized configuration sections into typed IParameter objects. It picks a factory by
 * the exact runtime type of each item's Value and passes the section name along.
 * GetAllSectionParameters stores the results in a static dictionary keyed by parameter name.
 * GetServerParameters returns a fresh list instead. An item whose value type has no factory stops
 * the whole load with an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.ConfigModel.Serializable.Interface;
using Alsaren.IUS.Common.ConfigModel.Serializable.ParademeterModels;

namespace Alsaren.IUS.Common.Utilities.ConfigHelper
{
    public class ConvertSerislizableParameterToParameter
    {
        /// <summary>
        /// Because the field is static, each new instance replaces it for every instance.
        /// Dictionaries returned earlier keep their contents but receive no further additions.
        /// </summary>
        protected static Dictionary<string, IParameter> Parameters;

        /// <summary>
        /// Type keys are matched exactly, so a value whose runtime type is a subclass of a listed
        /// type is not found and counts as unknown.
        /// </summary>
        protected readonly Dictionary<Type,Func<ISerializableParameter, string, IParameter>> FunsDictionary= new Dictionary<Type, Func<ISerializableParameter, string, IParameter>>
        {
            {typeof(bool), GetBoolParameter},
            {typeof(int), GetIntParameter},
            {typeof(long), GetLongParameter},
            {typeof(string), GetStringParameter},
            {typeof(LongRangeValue), GetRangeLongParameter},
            {typeof(IntRangeValue), GetRangeIntParameter},
            {typeof(SourceValue), GetEnumStringParameter}
        };

        public ConvertSerislizableParameterToParameter()
        {
            Parameters = new Dictionary<string, IParameter>();
        }

      

        /// <summary>
        /// Adds every parameter of every section to the shared dictionary, keyed by parameter name
        /// only, so of the same name in two sections the later section's setting is kept.
        /// </summary>
        public Dictionary<string, IParameter> GetAllSectionParameters(List<ISerializableParameterSection> sections)
        {
            if (!sections.Any())
            {
                return Parameters;
            }
            foreach (var section in sections)
            {
                LoadParameteterFromSetion(section);
            }
            return Parameters;
        }

        /// <summary>
        /// Builds a new list on each call and touches neither the shared dictionary nor
        /// ChangeInitialValue. Duplicate names from different sections both appear, in section
        /// order.
        /// </summary>
        public List<IParameter> GetServerParameters(List<ISerializableParameterSection> sections) 
        {
            var  parameters= new List<IParameter>();
            if (!sections.Any())
            {
                return parameters;
            }
            foreach (var section in sections)
            {
                LoadServerParameterFromSection(section, parameters);
            }
            return parameters;
        }

        private void LoadServerParameterFromSection(ISerializableParameterSection section, List<IParameter> parameters)
        {
            var sectionName = section.Name;
            
            foreach (var item in section.Parameters)
            {
                var type = IsTypeExist(item);
                // The factory for the value's own type is always used, so the casts inside each
                // factory match the boxed value.
                var parameter = FunsDictionary[type].Invoke(item, sectionName);
                parameters.Add(parameter);
            }

        }

        private void LoadParameteterFromSetion(ISerializableParameterSection section)
        {
            var sectionName = section.Name;
            foreach (var item in section.Parameters)
            {
                var type = IsTypeExist(item);
                var parameter = FunsDictionary[type].Invoke(item, sectionName);
                // This path, and not GetServerParameters, calls ChangeInitialValue before the
                // parameter is stored.
                parameter.ChangeInitialValue();
                // The indexer overwrites rather than adds, so a repeated name replaces the earlier
                // entry instead of throwing.
                Parameters[item.Name] = parameter;
            }
        }

        /// <summary>
        /// Returns the value's runtime type for the FunsDictionary lookup. An item whose Value is
        /// null throws NullReferenceException at GetType before the known-type check.
        /// </summary>
        private Type IsTypeExist(ISerializableParameter item)
        {
            var valueType = item.Value.GetType();
            if (!FunsDictionary.ContainsKey(valueType))
            {
                throw new Exception($"unknown type:{valueType.Name}");
            }
            return valueType;
        }

        #region func

        protected static IParameter GetIntParameter(ISerializableParameter item, string sectionName)
        {
            // Unboxing needs the exact type. Dispatch is by runtime type, so a boxed long never
            // reaches this int cast.
            var value = (int) item.Value;
            return new IntParameter
            {
                Section = sectionName,
                Value = value,
                Name = item.Name
            };
        }

        protected static IParameter GetLongParameter(ISerializableParameter item, string sectionName)
        {
            var value = (long) item.Value;
            return new LongParameter
            {
                Section = sectionName,
                Value = value,
                Name = item.Name
            };
        }

        protected static IParameter GetBoolParameter(ISerializableParameter item, string sectionName)
        {
            
            var value = (bool) item.Value;
            return new BoolParameter
            {
                Section = sectionName,
                Value = value,
                Name = item.Name
            };
        }

        protected static IParameter GetStringParameter(ISerializableParameter item, string sectionName)
        {
            var value = (string) item.Value;
            return new StringParameter
            {
                Section = sectionName,
                Value = value,
                Name = item.Name
            };
        }

        protected static IParameter GetRangeLongParameter(ISerializableParameter item, string sectionName)
        {
            var rangeValue = item.Value as LongRangeValue;
            // Reached only when the method is called directly with another value type. The
            // dictionary dispatch always passes a LongRangeValue.
            if (rangeValue == null)
            {
                return null;
            }

            return new RangeLongParameter
            {
                Section = sectionName,
                MaxValue = rangeValue.MaxValue,
                MinValue = rangeValue.MinValue,
                Value = rangeValue.DefaultValue,
                Name=item.Name
            };
        }

        protected static IParameter GetRangeIntParameter(ISerializableParameter item, string sectionName)
        {
            var rangeValue = item.Value as IntRangeValue;
            if (rangeValue == null)
            {
                return null;
            }
            return new RangeIntParameter
            {
                Section = sectionName,
                MaxValue = rangeValue.MaxValue,
                MinValue = rangeValue.MinValue,
                Value = rangeValue.DefaultValue,
                Name = item.Name
            };
        }

        protected static IParameter GetEnumStringParameter(ISerializableParameter item, string sectionName)
        {
            var sourceItem = item.Value as SourceValue;
            if (sourceItem == null)
            {
                return null;
            }
            // Source items and the default are turned into strings with ToString. For example,
            // source 1, 2, 3 with default 2 gives Source "1","2","3" and Value "2".
            var source = sourceItem.Source.Select(soucreItem => soucreItem.ToString()).ToList();
            return new EnumStringParameter
            {
                Section = sectionName,
                Value = sourceItem.DefaultValue.ToString(),
                Source = source,
                Name = item.Name
            };
        }
        #endregion
    }
}
