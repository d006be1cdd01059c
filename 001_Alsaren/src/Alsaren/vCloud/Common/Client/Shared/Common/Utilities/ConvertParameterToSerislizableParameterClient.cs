/*
 * Extends the base parameter-to-serializable converter with two client-side conversions,
 * registered in the inherited FunsDictionary against their parameter types. Each conversion casts
 * the parameter and turns every qualifying list entry into a SerializableParameter carrying the
 * parent's name. The entry's fields are nested under it as named child parameters. Disk entries
 * are filtered against the platform root folder path, read from AppManager at conversion time;
 * report path entries need all three text fields filled.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.ConfigModel.Serializable.Interface;
using Alsaren.IUS.Common.ConfigModel.Serializable.ParademeterModels;
using Alsaren.IUS.Common.Utilities.ConfigHelper;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Utilities
{
    public class ConvertParameterToSerislizableParameterClient : ConvertParameterToSerislizableParameter
    {
        public ConvertParameterToSerislizableParameterClient()
        {
            // Registration happens per instance, so each converter built through this constructor
            // can convert both enum storage parameter types.
            FunsDictionary.Add(typeof(EnumStorageDiskParametrer), GetEnumStorageDiskSerializableParametrer);
            FunsDictionary.Add(typeof(EnumReportStorageParameter), GetEnumReportStorageSerializableParameter);
        }

        private static SerializableParameter GetEnumStorageDiskSerializableParametrer(IParameter parameter)
        {
            // The direct cast throws InvalidCastException if this is handed any other parameter
            // type.
            var enumStorageDiskParametrer = (EnumStorageDiskParametrer)parameter;
            var childParameters = GetStorageDiskDetailParameters(enumStorageDiskParametrer.Name,
                                                                 enumStorageDiskParametrer.StorageDiskInfos);
            // When no disk qualifies, this returns null instead of an empty parameter. The report
            // storage conversion differs: it always returns a parameter, even with an empty child
            // list.
            if (childParameters.Any())
            {
                return new SerializableParameter
                {
                    Name = enumStorageDiskParametrer.Name,
                    Value = childParameters
                };
            }
            return null;
        }

        private static SerializableParameter GetEnumReportStorageSerializableParameter(IParameter parameter)
        {
            var enumReportstorageParametrer = (EnumReportStorageParameter)parameter;
            var childParameters = GetReportStorageDetailParameters(enumReportstorageParametrer.Name,
                                                                       enumReportstorageParametrer.ReportsPathInfoes);
            return new SerializableParameter
            {
                Name = enumReportstorageParametrer.Name,
                Value = childParameters
            };
        }

        /// <summary>
        /// An entry is kept only if AccountId and Disk are both non-blank and Disk is not equal to
        /// the platform root folder path. For example, entries (A, root path) and (B, D:\data) give
        /// one item named after the parent, whose Value holds AccountId=B and Disk=D:\data. The
        /// comparison is ordinal and case-sensitive, so a root path differing only in case or a
        /// trailing separator is kept.
        /// </summary>
        private static List<ISerializableParameter> GetStorageDiskDetailParameters(string name, List<StorageDiskInfo> infos)
        {
            var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            var datas = new List<ISerializableParameter>();
            // A null infos list throws here, since foreach dereferences it.
            foreach (var info in infos)
            {
                if (!string.IsNullOrWhiteSpace(info.AccountId)
                         && !string.IsNullOrWhiteSpace(info.Disk)
                         && info.Disk != platformManager.RootFolderPath)
                {

                    var temp = new SerializableParameter
                    {
                        Name = name
                    };
                    var child = new List<SerializableParameter>
                    {
                        new SerializableParameter
                        {
                            Name = "AccountId",
                            Value = info.AccountId
                        },
                        new SerializableParameter
                        {
                            Name = "Disk",
                            Value = info.Disk
                        }
                    };
                    temp.Value = child;
                    datas.Add(temp);
                }

            }
            return datas;
        }

        /// <summary>
        /// Keeps entries whose Organization, OrganizationName and Path are all non-blank. IsDefault
        /// is not checked and is copied as-is as a fourth child. The resulting Value list keeps the
        /// order Organization, OrganizationName, Path, IsDefault.
        /// </summary>
        private static List<ISerializableParameter> GetReportStorageDetailParameters(string name, List<ReportPathInfo> infos)
        {
            var datas = new List<ISerializableParameter>();
            foreach (var info in infos)
            {
                if (!string.IsNullOrWhiteSpace(info.Organization)
                         && !string.IsNullOrWhiteSpace(info.OrganizationName)
                         && !string.IsNullOrWhiteSpace(info.Path))
                {
                    var temp = new SerializableParameter
                    {
                        Name = name
                    };
                    var child = new List<SerializableParameter>
                    {
                        new SerializableParameter
                        {
                            Name = "Organization",
                            Value = info.Organization
                        },
                        new SerializableParameter
                        {
                            Name = "OrganizationName",
                            Value = info.OrganizationName
                        },
                        new SerializableParameter
                        {
                            Name = "Path",
                            Value = info.Path
                        },
                        new SerializableParameter
                        {
                            Name = "IsDefault",
                            Value = info.IsDefault
                        }                       
                    };
                    temp.Value = child;
                    datas.Add(temp);
                }
            }
            return datas;
        }
    }
}
