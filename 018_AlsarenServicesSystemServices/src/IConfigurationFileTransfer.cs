/*
 * Contract for moving configuration files between the system and a storage volume: export, import,
 * deleting user-defined configurations, listing preset files, and a filtered transform.
 */
using System.Collections.Generic;
using System.IO;
using Alsaren.Services.StorageVolumeService.Enums;

namespace Alsaren.Services.SystemServices
{
    public interface IConfigurationFileTransfer
    {
        void Export(StorageVolumeType storageVolume);
        void Import(StorageVolumeType storageVolume);
        void DeleteUserDefineConfigurations(bool onlyPreset = false);
        void GetModeParameterPresetFiles(string userConfigMenu, out FileInfo[] configFiles);

        /// <summary>
        /// importManner defaults to Cover. ConfigurationCategory is a flags enum, so
        /// selectedCategory can combine categories; AppParam | Measure is 3.
        /// </summary>
        void TranformFilterConfiguration(string importSource, ConfigurationCategory selectedCategory,
            ImportMannerEnum importManner = ImportMannerEnum.Cover, IList<string> filterModeParameters = null,
            IDictionary<string, IList<string>> selectedApps = null);
    }
}
