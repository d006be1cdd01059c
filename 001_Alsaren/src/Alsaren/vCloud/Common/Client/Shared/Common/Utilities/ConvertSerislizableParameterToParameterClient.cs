/*
 * Turns serialized parameter sections into IParameter objects kept in the inherited Parameters
 * dictionary. Each parameter is dispatched on the runtime type of its value through the inherited
 * FunsDictionary, to which this class adds a handler for lists of SerializableParameter. That
 * handler builds the StorageDisks and ReportStorage parameters by copying nested name/value pairs
 * onto StorageDiskInfo and ReportPathInfo objects through reflection. Parameters is shared across
 * calls, so loading several section lists accumulates into the same dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.ConfigModel.Serializable.Interface;
using Alsaren.IUS.Common.ConfigModel.Serializable.ParademeterModels;
using Alsaren.IUS.Common.Utilities.ConfigHelper;

using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Utilities
{
    public class ConvertSerislizableParameterToParameterClient : ConvertSerislizableParameterToParameter
    {
        public ConvertSerislizableParameterToParameterClient()
        {
            // Registers the list handler so nested values typed List<SerializableParameter> are
            // routed to GetEnumObjectParameter; values of other types rely on handlers already
            // present in FunsDictionary.
            FunsDictionary.Add(typeof(List<SerializableParameter>), GetEnumObjectParameter);
        }

        public Dictionary<string, IParameter> GetAllSectionParameters(List<ISerializableParameterSection> sections)
        {
            // Any() throws ArgumentNullException for a null list; an empty list returns Parameters
            // unchanged, including whatever earlier calls stored there.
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
        /// Parameter names are dictionary keys, so of the same name in two sections the later one is kept.
        /// </summary>
        private void LoadParameteterFromSetion(ISerializableParameterSection section)
        {
            var sectionName = section.Name;
            foreach (var item in section.Parameters)
            {
                // Dispatch uses the exact runtime type, so a value whose type is only a subtype of
                // a registered type is not matched and reaches the exception below.
                var type = item.Value.GetType();
                if (!FunsDictionary.ContainsKey(type))
                {
                    throw new Exception(string.Format("load paramteter failed,unknown type:{0}", type.Name));
                }
                var parameter = FunsDictionary[type](item, sectionName);
               // ChangeInitialValue is applied before the parameter is stored, so each parameter
               // stored here has already had it called.
               parameter.ChangeInitialValue();
                Parameters[item.Name] = parameter;
            }
        }
        /// <summary>
        /// Chooses the builder by the parameter's name, not its type: only the names StorageDisks
        /// and ReportStorage are handled, and any other name returns null.
        /// </summary>
        protected static IParameter GetEnumObjectParameter(ISerializableParameter item, string sectionName)
        {
            if (item.Name == "StorageDisks")
            {
                return GetEnumStorgeDiskParameter(sectionName, item.Name, (List<SerializableParameter>)item.Value);
            }
            if (item.Name== "ReportStorage")
            {
                return GetEnumReportStorageParameter(sectionName, item.Name, (List<SerializableParameter>)item.Value);
            }
            return null;
        }
        private static IParameter GetEnumStorgeDiskParameter(string setionNmae, string name, List<SerializableParameter> serializableParameters)
        {
            // Each outer entry becomes one StorageDiskInfo, added to the parameter in input order.
            var parameter = new EnumStorageDiskParametrer() { Section = setionNmae, Name = name };
            foreach (var serializableParameter in serializableParameters)
            {
                var storgeDiskInfo = new StorageDiskInfo();
                var list = serializableParameter.Value as List<SerializableParameter>;
                // An entry whose value is not a nested list still adds a StorageDiskInfo with
                // default property values.
                if (list != null)
                {
                    var properties = storgeDiskInfo.GetType().GetProperties();
                    foreach (var subSerializableParameters in list)
                    {
                        foreach (var propertyInfo in properties)
                        {
                            // Names must match public properties exactly and case-sensitively; a
                            // sub-parameter with no matching property is ignored, and a matched
                            // value is set as is, so reflection throws if its type does not fit
                            // the property.
                            if (propertyInfo.Name== subSerializableParameters.Name)
                            {
                                var info = storgeDiskInfo.GetType().GetProperty(propertyInfo.Name);
                                info?.SetValue(storgeDiskInfo, subSerializableParameters.Value);

                                break;
                            }
                        }
                    }
                }
                
				parameter.AddStorageDiskParameter(storgeDiskInfo);
            }
            return parameter;
        }

        protected static IParameter GetEnumReportStorageParameter(string setionNmae, string name, List<SerializableParameter> serializableParameters)
        {
            var parameter = new EnumReportStorageParameter() { Section = setionNmae, Name = name };
            foreach (var serializableParameter in serializableParameters)
            {
                var reportPathInfo = new ReportPathInfo();
                var list = serializableParameter.Value as List<SerializableParameter>;
                if (list != null)
                {
                    var properties = reportPathInfo.GetType().GetProperties();
                    foreach (var subSerializableParameters in list)
                    {
                        foreach (var propertyInfo in properties)
                        {
                            if (propertyInfo.Name == subSerializableParameters.Name)
                            {
                                // IsDefault is converted to bool from the value's text: "True"
                                // lowercases to "true" and gives true, "yes" gives false, and any
                                // text starting with "true", such as "trueish", also gives true.
                                if (propertyInfo.Name == "IsDefault")
                                {
                                    var info = reportPathInfo.GetType().GetProperty(propertyInfo.Name);
                                    info?.SetValue(reportPathInfo, subSerializableParameters.Value.ToString().ToLower().StartsWith("true"));
                                    break;
                                }
                                else {
                                    var info = reportPathInfo.GetType().GetProperty(propertyInfo.Name);
                                    info?.SetValue(reportPathInfo, subSerializableParameters.Value);
                                    break;
                                }
                            }
                        }
                    }
                }

                parameter.AddReportParameter(reportPathInfo);
            }
            return parameter;
        }
    }
}
