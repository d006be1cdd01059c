/*
 * Declares configuration lookups by key, or by section and key, that take a caller-supplied
 * default, and a call that lists a section's key-value pairs.
 */
using System.Collections.Generic;

namespace Alsaren.Infrastructure
{
    /// <summary>
    /// Summary description for IResourceManager.
    /// </summary>
    public interface IResourceManager
    {
        string AppSettings(string key, string defaultValue);
        T GetValue<T>(string section, string key, T defaultValue);

        string AppSettings(string section, string key, string defaultValue);
        IList<KeyValuePair<string, string>> AppSetting(string section);
    }
}
