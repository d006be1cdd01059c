/*
 * Builds a unique temporary file path for an audio file under the account folder's ChatTable/Temp
 * directory. It does so only while the message manager has a current chat table.
 */
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using System.IO;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Utilities
{
    internal class AudioPathHelper
    {
        /// <summary>
        /// Gets the audio file output path
        /// </summary>
        /// <param name="audioType">The type of audio file</param>
        /// <returns>The output path</returns>
        public static string GetAudioOutputPath(AudioType audioType)
        {
            // When no chat table is current, the result is an empty string, so callers must check
            // for it before using the path.
            if (string.IsNullOrEmpty( AppManager.Instance.GetManager<IMessageManager>().CurrentTableId))
            {
                return string.Empty;
            }

             var chatTableTempPath =Path.Combine( AppManager.Instance.GetManager<IPlatformManager>().AccountIdFolder, "ChatTable", "Temp");
            // The directory is created on first use, so the returned path's folder exists when the
            // method returns.
            if (!Directory.Exists(chatTableTempPath))
            {
                Directory.CreateDirectory(chatTableTempPath);
            }

            // The file name is a freshly generated id with the enum member's name as extension, so
            // AudioType member X gives "<id>.X".
            return Path.Combine(chatTableTempPath, $"{IdHelper.Generate<string>()}.{audioType}");
        }
    }
}
