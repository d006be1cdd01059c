/*
 * Base for printer registry entries: it stores the key, subkey and value kind, and maps the kind
 * names used in XML to RegistryValueKind.
 */
using Microsoft.Win32;
using System.Collections.Generic;

namespace Alsaren.Services.StorageVolumeService
{
    public abstract class PrinterRegistryBase
    {
        #region Members

        /// <summary>
        /// Only these four names are recognised, and lookups are case-sensitive, so "dword" is not
        /// found.
        /// </summary>
        protected readonly Dictionary<string, RegistryValueKind> RegistryValueKinds = new Dictionary<string, RegistryValueKind>
        {
            {"String", RegistryValueKind.String}, 
            {"DWord", RegistryValueKind.DWord},
            {"Binary", RegistryValueKind.Binary},
            {"ExpandString", RegistryValueKind.ExpandString}
        };

        #endregion

        #region Properties

        public string RegistryKeyName { get; set; }
        public bool IsParsedFailed { get; set; }
        public string SubKeyName { get; set; }
        public RegistryValueKind ValueType { get; set; }

        #endregion
        #region Functions
        /// <summary>
        /// Returns None for any name missing from the table; a null name makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public RegistryValueKind ConvertStringToEnum(string valueTye)
        {
            RegistryValueKind valueOut;
            return RegistryValueKinds.TryGetValue(valueTye, out valueOut) ? valueOut : RegistryValueKind.None;
        }

        #endregion
    }
}
