/*
 * Reads the client settings, preferring Settings/Client/Setting.conf under the application base
 * directory. When that file is missing, it falls back to a copy embedded in the assembly. Both
 * sources are parsed by the same routine and returned with the same Id, so callers cannot tell
 * which one was used.
 */
using System;
using System.IO;
using Alsaren.IUS.Common.ConfigModel.Serializable.Interface;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter;

namespace vCloud.Windows.Helpers
{
    internal class SettingFileHelper : ISettingHelper
    {
        private readonly string _settingFilePath;

        /// <summary>
        /// Only the path is computed here. Whether the file exists is checked on each Read, so
        /// creating or removing the file later changes what the next Read returns.
        /// </summary>
        public SettingFileHelper()
        {
            var appBase = AppDomain.CurrentDomain.BaseDirectory;
            var dir = Path.Combine(appBase, "Settings", "Client");

            _settingFilePath = Path.Combine(dir, "Setting.conf");
        }

        public ISetting Read()
        {
            if (IsFileExist())
            {
                return GetSectionsFromFile();
            }

            return GetSectionsFromSettingResource();
        }

        private ISetting GetSectionsFromSettingResource()
        {
            var resourceName = "Setting.conf";
            // The resource name is the assembly's simple name followed by ".Setting.Setting.conf".
            // The resource must be embedded under that folder path for the lookup to succeed.
            var name = $"{GetType().Assembly.GetName().Name}.Setting.{resourceName}";
            using (var stream = GetType().Assembly.GetManifestResourceStream(name))
            {
                if (stream == null)
                {
                    // A missing embedded resource throws rather than returning null, so Read
                    // always yields settings or an exception.
                    throw new InvalidDataException("Can't get resource stream from resource");
                }

                using (var reader = new StreamReader(stream))
                {
                    var sections = SerializableParameterStruct.AnalysisSettingInfo(reader.ReadToEnd());
                    return new SectionParameters { Id = "Setting.conf", Sections = sections };
                }
            }
        }

        private bool IsFileExist()
        {
            return File.Exists(_settingFilePath);
        }

        private ISetting GetSectionsFromFile()
        {
            // Only existence was checked before this point. A file that is unreadable or locked
            // makes the reader throw, and that exception propagates to the caller of Read.
            using (StreamReader reader = new StreamReader(_settingFilePath))
            {
                var sections = SerializableParameterStruct.AnalysisSettingInfo(reader.ReadToEnd());
                return new SectionParameters { Id = "Setting.conf", Sections = sections };
            }
        }
    }
}
