/*
 * Loads INI-style default values into an in-memory section→key→value table and serves typed
 * lookups from it, and keeps a type-keyed registry of service objects. ResourceManagerImpl fills
 * the table at construction from the .ini files in the setup folder under the root path.
 * RecurrenceLoadProducts then overlays product files key by key, and GetValue and the AppSettings
 * overloads read the result. ServiceManagerImpl stores one object per type under a lock, raises
 * ServiceAdded after each registration and lets callers run PostInitialize on every registered
 * service that supports it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Services.ServiceManagerImpl
{
    public class ResourceManagerImpl : IResourceManager
    {
        /// <summary>
        /// Checked to exist by the constructor; the setup folder is resolved relative to it.
        /// </summary>
        private string _rootPath;

        /// <summary>
        /// Relative path that climbs one level above the root before entering etc.
        /// </summary>
        private const string SetupResourceFolder = @"..\etc\Setup";
        private const string ProcessResourceFolder = @"..\etc\Process";
        private const string DefaultProductLogoFile = @"Logo.png";

        /// <summary>
        /// Section name to key/value map that every lookup reads; both levels use the default
        /// case-sensitive string comparison.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _sections = new Dictionary<string, Dictionary<string, string>>();

        private const string Extension = ".ini";
        private bool _debugResourceManager = true;

        public ResourceManagerImpl(string rootPath)
        {
            // The constructor fails here before any loading, so an instance never holds a missing
            // root.
            if(!Directory.Exists(rootPath))
            {
                throw new DirectoryNotFoundException(string.Format("Rootpath {0} does not exist", rootPath));
            }
            _rootPath = rootPath;

            using(new Performance("Initialize resource manager"))
            {
                InitializeAppSettings();
            }
        }

        private void InitializeAppSettings()
        {
            
            // GetFiles is outside the per-file try, so a missing setup folder makes the
            // constructor throw.
            var directory = new DirectoryInfo(Path.Combine(_rootPath, SetupResourceFolder));
            var reader = new ParameterMetaLoader();
            // Files load in the order GetFiles returns them, and with ignoreSame left true the
            // first file that defines a section keeps it whole.
            foreach(var file in directory.GetFiles())
            {
                try
                {
                    // Exact comparison, so a file ending in ".INI" is skipped.
                    if(file.Extension != Extension)
                    {
                        continue;
                    }
                    Logger.WriteLineInfoIf(_debugResourceManager, "Load file {0}", file.Name);

                    using(var stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
                    {
                        var sections = reader.LoadDefaultValues(stream);
                        AddSections(sections);
                    }
                }
                catch(Exception e)
                {
                    // A bad file is logged and skipped, but sections it added before the failure
                    // stay in the table.
                    Logger.WriteLineError("Failed to parse file {0}. Ex:{1}", file.FullName, e.Message);
                }
            }
        }

        /// <summary>
        /// Tries the product name first and falls back to the name listed for it in the
        /// RedirectProducts section; it throws if neither loads any product file.
        /// </summary>
        public void RecurrenceLoadProducts(string directory, string macket, string productName)
        {
            if(string.IsNullOrEmpty(directory) 
                || string.IsNullOrEmpty(productName))
            {
                return;
            }

            string logoFilePath;
            bool product = TryLoadProduct(directory, macket, productName, out logoFilePath);
            // Records the logo from the first attempt before any redirect; a missing product still
            // gets dir\Logo.png.
            UpdateDefaultValue("Product", "ProductLogoPath", logoFilePath);

            if(!product)
            {
                var redirect = GetValue("RedirectProducts", productName, string.Empty);
                // A redirect equal to the product name is skipped because it would repeat the same
                // failed search.
                if(!string.IsNullOrEmpty(redirect) && !string.Equals(productName, redirect))
                {
                    product = TryLoadProduct(directory, macket, redirect, out logoFilePath);
                }
            }
            if(!product)
            {
                Logger.WriteLineError(@"Product {0}.{1} does not defined!", macket, productName);
                throw new NotSupportedException(@"Please set proper product in AppSetting.ini!");
            }

            
        }

        /// <summary>
        /// Loads dir\Name.ini and then, for each backslash-separated segment of macket,
        /// dir\segment\Name.ini, with each segment taken directly under dir rather than nested.
        /// Example: macket "\A\B" becomes "A\B" and checks dir, dir\A and dir\B, and a later file
        /// overrides keys from an earlier one. Returns true if any of these files existed.
        /// </summary>
        private bool TryLoadProduct(string directory, string macket, string productName, out string logoFilePath)
        {
            var productFileName = productName + Extension;
            var logoFileName = productName + ".png";
            bool product = false;
            var dir = directory;
            var macketDir = macket;
            // Drops one leading slash so the first split segment is not empty.
            if(macket.StartsWith(@"\") || macket.StartsWith("/"))
            {
                macketDir = macket.Remove(0, 1);
            }

            // Splits only on backslash, so "A/B" stays one segment.
            string[] dirs = macketDir.Split(@"\".ToCharArray());

            var productFilePath = Path.Combine(dir, productFileName);
            // Default logo; a later existing Name.png under dir or a segment replaces it, and the
            // last one found wins.
            logoFilePath = Path.Combine(dir, DefaultProductLogoFile);
            var logoFilePath1 = Path.Combine(dir, logoFileName);
            if(File.Exists(logoFilePath1))
            {
                logoFilePath = logoFilePath1;
            }
            if(File.Exists(productFilePath))
            {
                LoadProductFile(productFilePath);
                product = true;
            }

            foreach(var d in dirs)
            {
                productFilePath = Path.Combine(dir, d, productFileName);
                if(File.Exists(productFilePath))
                {
                    LoadProductFile(productFilePath);
                    product = true;
                }

                logoFilePath1 = Path.Combine(dir, d, logoFileName);
                if(File.Exists(logoFilePath1))
                {
                    logoFilePath = logoFilePath1;
                }
            }

            return product;
        }

        private void LoadProductFile(string filePath)
        {
            var reader = new ParameterMetaLoader();
            try
            {
                using(var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    var sections = reader.LoadDefaultValues(stream);
                    // Product files merge into existing sections key by key instead of being
                    // ignored like duplicate setup sections.
                    AddSections(sections, ignoreSame:false);
                }
            }
            catch(Exception e)
            {
                Logger.WriteLineError("Failed to parse file {0}. Ex:{1}", filePath, e.Message);
            }
        }



        /// <summary>
        /// With ignoreSame true an already present section is skipped whole; with false each
        /// incoming key overwrites or adds. A new section is copied with ToDictionary, which throws
        /// if the incoming parameters repeat a key.
        /// </summary>
        public void AddSections(List<ParamDefaultValueSection> sections, bool ignoreSame = true)
        {
            foreach(var s in sections)
            {
                Dictionary<string, string> section;
                
                if(_sections.TryGetValue(s.Name, out section))
                {
                    if(ignoreSame)
                    {
                        Logger.WriteLineError("Duplicated section {0} already exist, ignored", s.Name);
                        continue;
                    }

                    foreach(var kv in s.Parameters)
                    {
                        section[kv.Key] = kv.Value;
                    }
                }
                else
                {
                    var dict = s.Parameters.ToDictionary(x => x.Key, x => x.Value);
                    _sections[s.Name] = dict;
                }
            }
        }

        private static readonly List<KeyValuePair<string, string>> EmptyList = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Passes straight to ServiceManager.AppSettings and does not read the sections loaded
        /// here.
        /// </summary>
        public string AppSettings(string key, string defaultValue)
        {
            return ServiceManager.AppSettings(key, defaultValue);
        }

        /// <summary>
        /// Returns defaultValue when the section or key is missing or conversion fails. Strings
        /// return unchanged, and "0"/"1" map to bool without parsing. Enums parse
        /// case-insensitively, and anything else goes through Convert.ChangeType. Example: "1" as
        /// bool gives true, "True" parses through ChangeType, and "5" fails to parse, is logged and
        /// returns the default.
        /// </summary>
        public T GetValue<T>(string section, string key, T defaultValue)
        {
            Dictionary<string, string> s;

            var value = string.Empty;
            var type = typeof(T);

            if(_sections.TryGetValue(section, out s) && s.TryGetValue(key, out value))
            {

                if(type == typeof(string))
                {
                    return (T)(object)value;
                }
                else if(type == typeof(bool) && (value == "0" || value == "1"))
                {
                    return (T)(object)(value != "0");
                }
                else
                {
                    try
                    {
                        if(type.IsEnum)
                        {
                            return (T)Enum.Parse(type, value, true);
                        }
                        
                       
                        return (T)Convert.ChangeType(value, type);
                    }
                    catch
                    {
                        Logger.WriteLineError("Failed to convert value. {0}:{1}->value:{2}, default:{3}", section, key, value, defaultValue);
                        return defaultValue;
                    }
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Product files loaded after the hardware is detected update the same sections, so this
        /// reads them as GetValue does.
        /// </summary>
        public T GetValueAfterHardwareDetected<T>(string section, string key, T defaultValue)
        {
            return GetValue(section, key, defaultValue);
        }

        /// <summary>
        /// Raw string lookup with no conversion; a missing section or key gives defaultValue.
        /// </summary>
        public string AppSettings(string section, string key, string defaultValue)
        {
            Dictionary<string, string> s = null;

            var value = string.Empty;
            if(!_sections.TryGetValue(section, out s) || !s.TryGetValue(key, out value))
            {
                value = defaultValue;
            }
            return value;
        }

        /// <summary>
        /// Returns a copy of the section's pairs, so later updates do not change it; a missing
        /// section returns the same shared static empty list every time.
        /// </summary>
        public IList<KeyValuePair<string, string>> AppSetting(string section)
        {
            Dictionary<string, string> s = null;
            List<KeyValuePair<string, string>> kvs = null;

            string value = string.Empty;
            if(!_sections.TryGetValue(section, out s))
            {

                kvs = EmptyList;

            }
            else
            {
                kvs = s.ToList();
            }

            return kvs;
        }

        /// <summary>
        /// Creates the section when absent and overwrites any existing key, so it can add entries
        /// no file defined.
        /// </summary>
        public void UpdateDefaultValue(string section, string key, string value)
        {
            Dictionary<string, string> s;
            if (!_sections.TryGetValue(section, out s))
            {
                s = new Dictionary<string, string>();
                _sections[section] = s;
            }
            s[key] = value;

        }
    }



    public class ServiceManagerImpl : global::Alsaren.Infrastructure.Services.IServiceManager
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
        /// <summary>
        /// Static, so every instance shares this one lock.
        /// </summary>
        private static object _mutex = new object();

        #region Implementation of IServiceManager

        public event EventHandler<Alsaren.Infrastructure.CustomEventArgs.ServiceAddEventArgs> ServiceAdded;

        /// <summary>
        /// Distinct makes an object registered under several types get PostInitialize once; objects
        /// not implementing IPostInitialize are skipped.
        /// </summary>
        public void PostInitialize()
        {
            var filtered = _services.Values.Distinct().OfType<IPostInitialize>();
            foreach(var service in filtered)
            {
                service.PostInitialize();
            }
        }

        /// <summary>
        /// A second registration under the same type replaces the first after a warning.
        /// </summary>
        public void RegisterService(Type serviceId, object service)
        {
            lock(_mutex)
            {
                if(_services.ContainsKey(serviceId))
                {
                    Logger.WriteLineWarning("Warning, service with id '{0}' already exists, will be replaced", serviceId);
                }
                _services[serviceId] = service;
            }
            // Copying the handler to a local keeps the null check and the call on the same
            // delegate; the event fires outside the lock, after the map is updated.
            var e = ServiceAdded;
            if(e != null)
            {
                e(this, new Infrastructure.CustomEventArgs.ServiceAddEventArgs(serviceId));
            }
            Logger.WriteLineInfo("Register service {0}", serviceId.Name);
        }

        /// <summary>
        /// Returns null when nothing is registered under serviceId.
        /// </summary>
        public object TryGetService(Type serviceId)
        {
            lock(_mutex)
            {
                if(_services.ContainsKey(serviceId))
                {
                    return _services[serviceId];
                }
            }
            return null;
        }

        public TService GetService<TService>() where TService : class
        {
            // Also null when the registered object is not a TService, because of the as cast.
            return TryGetService(typeof(TService)) as TService;
        }

        public object[] GetServices()
        {
            // Snapshot array; an object registered under several types appears once per type.
            var ret = _services.Values.ToArray();
            return ret;
        }

        /// <summary>
        /// Removes the registration under T if it is this service.
        /// </summary>
        public void UnregisterService<T>(object service)
        {
            lock(_mutex)
            {
                object registered;
                // The reference check keeps a different service registered under T in place, and
                // no event is raised on removal.
                if(_services.TryGetValue(typeof(T), out registered) && ReferenceEquals(registered, service))
                {
                    _services.Remove(typeof(T));
                }
            }
        }

        public bool HasRegisted(Type serviceId)
        {
            lock(_mutex)
            {
                return _services.ContainsKey(serviceId);
            }
        }

        #endregion
    }
}
