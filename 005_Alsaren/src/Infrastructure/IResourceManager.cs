/*
 * Declares the contracts for reading settings and resources. They cover key/value settings with
 * defaults supplied by the caller, and loading assemblies by path. They also cover the active and
 * available package definitions, product and layout reloading, and an ordered list of resource
 * paths indexed by priority level. Every lookup takes a default value, but how a missing key
 * resolves is left to each implementer.
 */
using System.Collections.Generic;
using System.Reflection;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Infrastructure
{
    public interface IAppSettingProvider
    {
        string AppSettings(string key, string defaultValue);
        void AddKeyValue(string key, string value);
    }

    public interface IAssemblyLoader
    {
        Assembly Load(string assemblyPath);
    }

    public interface IPackageResourceManager
    {
        PackageDefinition ActivePackage { get; }
        INamedList<PackageDefinition> AvailablePackages { get; }
        string GetPackageSpecifiedDefinitionFile(string market);
        void Initialize();
    }

    public interface IResModifier
    {
        bool RecurrenceLoadProducts(string directory, string macket, string productName, byte modelType, byte displayProductTypeId);
        /// <summary>
        /// Omitting layoutRoot passes null.
        /// </summary>
        void UpdateLayoutDefinition(Dictionary<string, string> layouts, string layoutRoot = null);
    }

    public interface IResourceManager
    {
        string AppSettings(string key, string defaultValue);
        T GetValueAfterHardwareDetected<T>(string section, string key, T defaultValue);
        T GetValue<T>(string section, string key, T defaultValue);
        string AppSettings(string section, string key, string defaultValue);
        IList<KeyValuePair<string, string>> AppSetting(string section);
        void UpdateDefaultValue(string section, string key, string value);
    }

    public interface IResourcePathList : IEnumerable<ResourcePath>
    {
        IReadableList<ResourceDefPriorityEnum> Priorities { get; }
        ResourcePath SaveToPath { get; set; }
        bool PresetMode { get; }
        /// <summary>
        /// Maps a ResourceDefPriorityEnum level to a path string; for example, UserDefined (60) or
        /// FactoryDefault (40).
        /// </summary>
        string this[ResourceDefPriorityEnum priority] { get; }
    }

    public interface ISpecifiedResourceManager
    {
        void UpdateSpecifiedProductDefinitions();
    }
}
