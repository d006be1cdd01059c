/*
 * Static front for configuration lookups and an in-process key/value store. Configuration calls go
 * to whatever IResourceManager was passed to Initialize, each one made under Locker, and each
 * returns the caller's default (or an empty list) until Initialize has run. Runtime resources live
 * in a separate dictionary with its own lock, so they work whether or not an IResourceManager is
 * set. UpdateNativeSection writes straight through to the native library and logs instead of
 * throwing when that fails.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Alsaren.Infrastructure
{
    /// <summary>
    /// 资源管理者
    /// </summary>
    public class ResourceManager
    {

        /// <summary>
        /// Native entry point, resolved from VCL.dll on first call; strings are marshalled as ANSI.
        /// </summary>
        [DllImport("VCL.dll", CharSet = CharSet.Ansi)]
        private static extern void UpdateSection(string section, string key, string value);

        /// <summary>
        /// Holds boxed values of any type; it is read and written only inside _runtimeLocker.
        /// </summary>
        static readonly Dictionary<string, object> _runtimeResources = new Dictionary<string, object>();

        static readonly object _runtimeLocker = new object();

        /// <summary>
        /// Guards _resourceManager and serializes every call into it, so configuration lookups
        /// never run at the same time as each other or as Initialize.
        /// </summary>
        static readonly private object Locker = new object();

        private static IResourceManager _resourceManager;
        /// <summary>
        /// 外界访问的资源管理器接口
        /// </summary>
        public static IResourceManager Manager
        {
            // Read without taking Locker; it returns null until Initialize has been called.
            get { return _resourceManager; }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="resourceManager"></param>
        public static void Initialize(IResourceManager resourceManager)
        {
            // Null is rejected because the getters treat a null manager as "not initialized" and
            // fall back to defaults.
            if (resourceManager == null)
                throw new ArgumentNullException("resourceManager");
            lock (Locker)
            {
                // A later call replaces the current manager, and all later lookups go to the new
                // one.
                _resourceManager = resourceManager;
            }
        }


        /// <summary>
        /// 获取指定节下面的所有值
        /// </summary>
        /// <param name="section">节</param>
        /// <returns></returns>
        public static IList<KeyValuePair<string, string>> AppSetting(string section)
        {
            lock (Locker)
            {
                if (_resourceManager == null)
                {
                    // A new empty list is returned on each call, so callers may modify it.
                    return new List<KeyValuePair<string, string>>();
                }
                return _resourceManager.AppSetting(section);
            }
        }

        /// <summary>
        /// 取指定节下面的指定的键的配置
        /// </summary>
        /// <param name="section">节</param>
        /// <param name="key">键</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>具体值</returns>
        public static string AppSettings(string section, string key, string defaultValue)
        {
            lock (Locker)
            {
                if (_resourceManager == null)
                {
                    // Before Initialize the caller's default is returned unchanged, even when it
                    // is null.
                    return defaultValue;
                }
                return _resourceManager.AppSettings(section, key, defaultValue);
            }
        }

        /// <summary>
        /// 获取key值然后映射，然后反序列化出对应的value
        /// 注意
        /// 1,VCL.dll默认的Section为Default，key格式为Key
        /// 2,各Module的Section为Module的名称，key格式为Key
        /// </summary>
        /// <param name="key">关注的键值</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>具体键的配置值</returns>
        public static string AppSettings(string key, string defaultValue)
        {
            lock (Locker)
            {
                if (_resourceManager == null)
                {
                    //系统未完全初始化（可能ResourcManager被其它ResourceManager顶掉)
                    return defaultValue;
                }
                return _resourceManager.AppSettings(key, defaultValue);
            }
        }

        /// <summary>
        /// 取指定节下面的指定键的具体配置值
        /// </summary>
        /// <typeparam name="T">具体值</typeparam>
        /// <param name="section">节</param>
        /// <param name="name">键</param>
        /// <param name="defaultValue">模板类型值</param>
        /// <returns>泛型值</returns>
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
        /// 设置一个动态资源（（线程安全），如果有添加则为添加，有则为修改）
        /// </summary>
        /// <typeparam name="T">值类型</typeparam>
        /// <param name="key">键</param>
        /// <param name="value">键对应的值</param>
        public static void SetRuntimeResource<T>(string key, T value)
        {
            lock (_runtimeLocker)
            {
                // Adds a new key or overwrites an existing one; a null key makes the Dictionary
                // throw ArgumentNullException.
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

        /// <summary>
        /// 获取运行态资源（线程安全）
        /// </summary>
        /// <typeparam name="T">泛型</typeparam>
        /// <param name="key">键</param>
        /// <param name="defaultValue">未找到的情况下的值</param>
        /// <returns>泛型值</returns>
        public static T GetRuntimeResource<T>(string key, T defaultValue)
        {
            lock (_runtimeLocker)
            {
                if (_runtimeResources.ContainsKey(key))
                {
                    // The default is returned when the stored value is not a T. For example, after
                    // SetRuntimeResource("k", 5), GetRuntimeResource<string>("k", "x") yields "x".
                    // A stored null also fails the is test and yields the default.
                    if (_runtimeResources[key] is T)
                    {
                        return (T)_runtimeResources[key];
                    }
                }
                return defaultValue;
            }
        }
        /// <summary>
        /// Update native resource file by PInvole. 
        /// Package resource is not support threadsafe, then use function need care
        /// </summary>
        /// <param name="section">节</param>
        /// <param name="key">key</param>
        /// <param name="value">value</param>
        public static void UpdateNativeSection(string section, string key, string value)
        {
            // Any exception, including a failure to load VCL.dll or to find the entry point, is
            // logged with the arguments and swallowed, so callers get no indication that the write
            // failed.
            try
            {
                UpdateSection(section, key, value);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed update native resource,Section:{0} Key:{1} Value:{2}. ex:{3}", section, key, value, ex);
            }
        }
    }
}
