/*
 * Gives static access to settings held by a provider that Initialize installs. Every settings
 * lookup takes the same lock and, while no provider is set, returns the caller's default, or an
 * empty list for AppSetting, instead of failing; UpdateDefaultValue then does nothing. A separate
 * dictionary under its own lock stores runtime values by key for the life of the process. The
 * native section calls choose between the Windows and other-platform bindings in VCL_Win and
 * VCL_Other and log failures instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Alsaren.Infrastructure
{
    public class ResourceManager
    {
        /// <summary>
        /// Stays null until Initialize runs, so Manager can return null.
        /// </summary>
        private static IResourceManager _resourceManager;
        public static IResourceManager Manager
        {
            get
            {
                return _resourceManager;
            }
        }

        public static void Initialize(IResourceManager resourceManager)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }
            // Sharing Locker with the lookups means a provider swap never happens during a lookup,
            // and provider calls are serialized because they run inside the lock.
            lock (Locker)
            {
                _resourceManager = resourceManager;
            }
        }

        public static IList<KeyValuePair<string, string>> AppSetting(string section)
        {
            lock (Locker)
            {
                if (_resourceManager == null)
                {
                    // A new list each call, so a caller that changes it affects no one else.
                    return new List<KeyValuePair<string, string>>();
                }
                return _resourceManager.AppSetting(section);
            }
        }

        public static string AppSettings(string section, string key, string defaultValue)
        {
            lock (Locker)
            {
                if (_resourceManager == null)
                {
                    return defaultValue;
                }
                return _resourceManager.AppSettings(section, key, defaultValue);
            }
        }

        public static string AppSettings(string key, string defaultValue)
        {
            lock (Locker)
            {
                if (_resourceManager == null)
                {
                    return defaultValue;
                }
                return _resourceManager.AppSettings(key, defaultValue);
            }
        }

        public static T GetValue<T>(string section, string name, T defaultValue)
        {
            lock (Locker)
            {
                if (_resourceManager == null)
                {
                    return defaultValue;
                }
                return _resourceManager.GetValue(section, name, defaultValue);
            }
        }

        /// <summary>
        /// The value, or the type's default when the setting is missing (the form the 016 view models call).
        /// </summary>
        public static T GetValue<T>(string section, string name)
        {
            // default(T) is null for reference types, 0 for numeric types and false for bool.
            return GetValue(section, name, default(T));
        }

        public static T GetValueAfterHardwareDetected<T>(string section, string name, T defaultValue)
        {
            lock (Locker)
            {
                if (_resourceManager == null)
                {
                    return defaultValue;
                }
                return _resourceManager.GetValueAfterHardwareDetected(section, name, defaultValue);
            }
        }

        public static void UpdateDefaultValue<T>(string section, string key, T value)
        {
            lock (Locker)
            {
                if (_resourceManager != null)
                {
                    // The value is turned into text by string interpolation, which uses its
                    // ToString and gives an empty string for null.
                    _resourceManager.UpdateDefaultValue(section, key, $"{value}");
                }
            }
        }

        private static Dictionary<string, object> _runtimeResources = new Dictionary<string, object>();
        /// <summary>
        /// Static initializers run before the class is first used, so Locker is ready even though
        /// the methods above use it.
        /// </summary>
        private static object Locker = new object();
        private static object _runtimeLocker = new object();
        public static void SetRuntimeResource<T>(string key, T value)
        {
            lock (_runtimeLocker)
            {
                // Adds or replaces, so the last value set for a key wins; a null key throws
                // ArgumentNullException from the dictionary.
                if (!_runtimeResources.ContainsKey(key))
                {
                    _runtimeResources.Add(key, value);
                }
                else
                {
                    _runtimeResources[key] = value;
                }
            }
        }

        public static T GetRuntimeResource<T>(string key, T defaultValue)
        {
            lock (_runtimeLocker)
            {
                // The is T test fails for a stored null or a value of another type, and then the
                // default is returned; for example a stored int 5 read as string gives
                // defaultValue.
                if (_runtimeResources.ContainsKey(key) && _runtimeResources[key] is T)
                {
                    return (T)_runtimeResources[key];
                }
                return defaultValue;
            }
        }

        public static void UpdateNativeSection(string section, string key, string value)
        {
            try
            {
                UpdateSection(section, key, value);
            }
            catch (Exception ex)
            {
                // Failures, such as a native library that cannot be loaded, are logged and
                // swallowed, so the caller gets no signal.
                Logger.WriteLineError("Failed update native resource,Section:{0} Key:{1} Value:{2}. ex:{3}", section, key, value, ex);
            }
        }

        public static string GetNativeValue(string section, string key)
        {
            try
            {
                // The builder's capacity of 128 is passed as the size the native call may fill; on
                // any exception the method returns an empty string instead.
                var sb = new StringBuilder(128);
                GetValue(section, key, sb, sb.Capacity);
                return sb.ToString();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed get native resource,Section:{0} Key:{1}. ex:{2}", section, key, ex);
            }
            return string.Empty;
        }

        private static void UpdateSection(string section, string key, string value)
        {
            // Windows uses VCL.dll, and other platforms use libAlsaren_VCL_Native.so.
            if (ServiceManager.Os.IsWin())
            {
                VCL_Win.UpdateSection(section, key, value);
            }
            else
            {
                VCL_Other.UpdateSection(section, key, value);
            }
        }

        private static void GetValue(string section, string key, StringBuilder lpString, int maxCount)
        {
            if (ServiceManager.Os.IsWin())
            {
                VCL_Win.GetValue(section, key, lpString, maxCount);
            }
            else
            {
                VCL_Other.GetValue(section, key, lpString, maxCount);
            }
        }
    }

    internal class VCL_Win
    {
        /// <summary>
        /// With CharSet.Ansi and ExactSpelling = false the runtime also tries the name with an A
        /// suffix on Windows when the plain name is not exported.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("VCL.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling = false)]
        internal extern static void UpdateSection(string section, string key, string value);


        [System.Runtime.InteropServices.DllImport("VCL.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling = false)]
        internal extern static void GetValue(string section, string key, StringBuilder lpString, int maxCount);

        private const string VCLDLLName = "VCL.dll";
    }
    internal class VCL_Other
    {
        /// <summary>
        /// Same entry points as VCL_Win, bound to the library used on non-Windows systems.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libAlsaren_VCL_Native.so", CharSet = System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling = false)]
        internal extern static void UpdateSection(string section, string key, string value);


        [System.Runtime.InteropServices.DllImport("libAlsaren_VCL_Native.so", CharSet = System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling = false)]
        internal extern static void GetValue(string section, string key, StringBuilder lpString, int maxCount);

        private const string VCLDLLName = "libAlsaren_VCL_Native.so";
    }
}
