/*
 * Reads, writes and deletes the per-user common settings file
 * Settings/Client/UserCommonSetting.conf under the application base directory. Unlike the client
 * settings reader, there is no embedded fallback, and a missing file is reported as null. Write
 * replaces the whole file with the serialized sections.
 */
using System;
using System.IO;
using System.Text;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities.ConfigHelper;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter;

namespace vCloud.Windows.Helpers
{
    internal class UserCommonSettingFileHelper : IUserSettingHelper
    {
        private readonly string _userCommonSettingFilePath;

        public UserCommonSettingFileHelper()
        {
            var appBase = AppDomain.CurrentDomain.BaseDirectory;
            _userCommonSettingFilePath = Path.Combine(appBase, "Settings", "Client", "UserCommonSetting.conf");
        }
        /// <summary>
        /// Returns null when the file is absent, so callers must handle a null result. Read errors
        /// such as a locked file are not caught.
        /// </summary>
        public ISetting Read()
        {
            if (!File.Exists(_userCommonSettingFilePath))
            {
                return null;
            }

            using (var reader = new StreamReader(_userCommonSettingFilePath))
            {
                var sections = SerializableParameterStruct.AnalysisUserCommonSettingInfo(reader.ReadToEnd());
                return new SectionParameters { Id = "UserCommonSetting.conf", Sections = sections };
            }
        }

        public void Write(ISetting param)
        {
            try
            {
                // Only SectionParameters can be serialized. Any other ISetting, or null, is
                // ignored without logging.
                var parameter = param as SectionParameters;
                if (parameter == null)
                {
                    return;
                }

                var fileContent = new FormatSerializableParameter().WriteSectionsFormat(parameter.Sections);
                // Passing false to StreamWriter truncates the file, replacing it rather than
                // appending. The Settings/Client directory is not created here, so if it is
                // missing, the open fails and the error is only logged below.
                using (var writer = new StreamWriter(_userCommonSettingFilePath, false, Encoding.UTF8))
                {
                    writer.Write(fileContent);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Save UserCommonSettingFileHelper error: {ex}");
            }
        }

        /// <summary>
        /// Missing files are a no-op. Unlike Write, errors from File.Delete are not caught.
        /// </summary>
        public void Delete()
        {
            if (File.Exists(_userCommonSettingFilePath))
            {
                File.Delete(_userCommonSettingFilePath);
            }
        }
    }
}
