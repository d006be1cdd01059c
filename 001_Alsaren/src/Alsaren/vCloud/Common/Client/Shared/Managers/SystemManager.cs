/*
 * Holds the client's named settings in one dictionary and moves them between memory and local
 * storage. The constructor first loads defaults from Setting.conf and splits a stored Server entry
 * into Host and Port. It then sets Language to the system default, lays stored Language and
 * storage-disk values from UserCommonSetting.conf over that, and loads the embedded language files
 * before applying the stored language. Before the main page is shown, values from UserSetting.conf
 * are laid over the same parameters and AccountSettingLoaded is raised. Saving splits changed
 * parameters in two: Language and StorageDisks go to UserCommonSetting.conf, the rest to
 * UserSetting.conf, and a file is deleted when nothing in it changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;

namespace Alsaren.vCloud.Common.Client.Shared.Managers
{
    public class SystemManager : ClientManager, ISystemManager, ILoadDataBeforeShowMainPageManager
    {
        public event EventHandler AccountSettingLoaded;

        private readonly ILocalDataManager _localDataManager;
        /// <summary>
        /// Keyed by parameter name; LoadSetting adds or replaces whole entries, while the
        /// user-setting loads only change the values of entries already here.
        /// </summary>
        private readonly Dictionary<string, IParameter> _parameters;

        /// <summary>
        /// Builds a new list on each read, so callers get a snapshot of the current parameter
        /// objects rather than a live view.
        /// </summary>
        public IReadOnlyList<IParameter> Parameters => _parameters.Values.ToList();

        /// <summary>
        /// Both read the parameters made by ChangeServerParameterToHostAndPort; when none is
        /// present, for example because Setting.conf could not be read, the literal defaults are
        /// returned.
        /// </summary>
        public string ServerAddress => GetValue("Host", "config.server.example");
        public int Port => GetValue("Port", 8096);

        public SystemManager()
        {
            _parameters = new Dictionary<string, IParameter>();

            _localDataManager =
                AppManager.Instance.GetManager<ILocalDataManager>();
            // Must run first: the later steps only change the values of parameters that
            // Setting.conf created.
            LoadSetting();

            // Order matters: the system default language is set before LoadUserCommonSetting so
            // that a language the user stored overrides it, and InitializeLanguage runs last to
            // apply whichever value won.
            InitializeSystemLanguage();
            LoadUserCommonSetting();
            InitializeLanguage();
            // Region data is loaded on a thread-pool thread; the constructor does not wait for it
            // and the task is not observed.
            Task.Run(() => { RegionHelper.LoadData(); });
        }

        private void InitializeSystemLanguage()
        {
            // The pattern test skips this step when Language is missing or is not an
            // EnumStringParameter.
            if (GetParameter<IParameter>("Language") is EnumStringParameter languageParameter)
            {
                languageParameter.Value = TranslateHelper.GetDefaultSystemLanguage();
                // Records the system default as the parameter's initial value before any stored
                // user value is applied over it.
                languageParameter.ChangeInitialValue();
            }
        }

        private void InitializeLanguage()
        {
            // Each supported language is read from an embedded resource named
            // <assembly>.Common.Languages.<language>.ini; a language whose resource is absent gets
            // no text and is skipped.
            var assemblyName = GetType().Assembly.GetName().Name;
            foreach (var language in TranslateHelper.SupportedLanguages)
            {
                var path = $"{assemblyName}.Common.Languages.{language}.ini";
                using (var stream = GetType().Assembly.GetManifestResourceStream(path))
                {
                    if (stream != null)
                    {
                        var content = new System.IO.StreamReader(stream).ReadToEnd();
                        TranslateHelper.AddLanguageResource(language, content);
                    }
                }
            }

            // A null stored value leaves TranslateHelper's current language as it was.
            var storedLanguage = GetValue<string>("Language");
            if (!(storedLanguage is null))
            {
                TranslateHelper.CurrentLanguage = storedLanguage;
            }
        }

        #region ILoadDataBeforeShowMainPageManager
        /// <summary>
        /// 用户登录
        /// </summary>
        public void LoadDataBeforeShowMainPage()
        {
            Logger.WriteLineInfo("Begin SystemManager OnLogin ");
            // With no file or no sections the parameters keep their values; the event below is
            // raised in both cases. A stored name missing from _parameters throws out of this
            // method.
            var sectionParameters = _localDataManager.Get<SectionParameters>("UserSetting.conf");
            if (sectionParameters != null && sectionParameters.Sections.Any())
            {
                var paras = new ConvertSerislizableParameterToParameterClient().GetAllSectionParameters(sectionParameters.Sections);
                ChangeParameterValue(paras);
            }
            OnAccountSettingLoaded();
            Logger.WriteLineInfo("End SystemManager OnLogin ");
        }

        /// <summary>
        /// Copies each loaded value onto the parameter of the same name through
        /// ChangeParameterValue, keeping the existing object; a name not in _parameters throws
        /// KeyNotFoundException, which LoadUserCommonSetting catches and LoadDataBeforeShowMainPage
        /// does not.
        /// </summary>
        private void ChangeParameterValue(Dictionary<string, IParameter> paras)
        {
            foreach (var para in paras)
            {
                _parameters[para.Key].ChangeParameterValue(para.Value);
            }
        }
        #endregion

        #region ISystemManager

        /// <summary>
        /// Returns null when the name is absent or when the stored parameter is not a T; the failed
        /// cast is logged and swallowed.
        /// </summary>
        public T GetParameter<T>(string name) where T : class, IParameter
        {
            T parameter = default(T);
            try
            {
                if (_parameters.ContainsKey(name))
                {
                    parameter = (T)_parameters[name];
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Failed to get parameter {name}. type:{typeof(T)}.ex:{ex}");
            }
            return parameter;
        }

        /// <summary>
        /// Dispatches on the exact runtime type, so a missing parameter (parameterType null) or a
        /// subclass of a listed type returns defaultValue. The inner value goes through
        /// ConvertValue, whose ArgumentException is not caught here. Example: an IntParameter with
        /// Value 8096 read as GetValue&lt;string&gt; returns "8096", while GetValue&lt;DateTime&gt;
        /// throws.
        /// </summary>
        public T GetValue<T>(string name, T defaultValue = default(T))
        {
            T result = defaultValue;
            var parameter = GetParameter<IParameter>(name);
            Type parameterType = parameter?.GetType();
            if (parameterType == typeof(StringParameter))
            {
                var value = (StringParameter)parameter;
                return ConvertValue<T>(value.Value);
            }
            if (parameterType == typeof(IntParameter))
            {
                var value = (IntParameter)parameter;
                return ConvertValue<T>(value.Value);
            }
            if (parameterType == typeof(LongParameter))
            {
                var value = (LongParameter)parameter;
                return ConvertValue<T>(value.Value);
            }
            if (parameterType == typeof(EnumStringParameter))
            {
                var value = (EnumStringParameter)parameter;
                return ConvertValue<T>(value.Value);
            }
            if (parameterType == typeof(RangeIntParameter))
            {
                var value = (RangeIntParameter)parameter;
                return ConvertValue<T>(value.Value);
            }
            if (parameterType == typeof(RangeLongParameter))
            {
                var value = (RangeLongParameter)parameter;
                return ConvertValue<T>(value.Value);
            }
            if (parameterType == typeof(BoolParameter))
            {
                var value = (BoolParameter)parameter;
                return ConvertValue<T>(value.Value);
            }
            // These two are passed as whole parameter objects, so Convert.ChangeType succeeds only
            // when T is the parameter's exact type.
            if (parameterType == typeof(EnumStorageDiskParametrer) || parameterType == typeof(EnumReportStorageParameter))
            {
                return ConvertValue<T>(parameter);
            }
            return result;
        }

        public void SaveUserSetting()
        {
            // Language and StorageDisks are left out because SaveUserCommonSetting writes them;
            // only parameters flagged IsChanged are saved.
            var list = _parameters.Values.Where(m => m.IsChanged && m.Name != "Language" && m.Name != "StorageDisks").ToList();
            if (!list.Any())
            {
                // With nothing changed the stored file is deleted, so the next load leaves every
                // parameter at its Setting.conf value.
                _localDataManager.Delete<SectionParameters>(new SectionParameters() { Id = "UserSetting.conf" });
                return;
            }

            var parameters = new Dictionary<string, IParameter>();
            foreach (var item in list)
            {
                IParameter parameter = null;
                // The first matching case wins. IParameterBase items and the two storage types are
                // stored as they are, while the enum and range types are copied into plain
                // StringParameter, IntParameter and LongParameter objects. Items that match no
                // case are not saved.
                switch (item)
                {
                    case IParameterBase _:
                    case EnumReportStorageParameter _:
                    case EnumStorageDiskParametrer _:
                        parameter = item;
                        break;
                    case EnumStringParameter stringParameter:
                        parameter = new StringParameter()
                        {
                            Section = stringParameter.Section,
                            Name = stringParameter.Name,
                            Value = stringParameter.Value
                        };
                        break;
                    case RangeIntParameter rangeIntParameter:
                        parameter = new IntParameter
                        {
                            Section = rangeIntParameter.Section,
                            Name = rangeIntParameter.Name,
                            Value = rangeIntParameter.Value
                        };
                        break;
                    case RangeLongParameter rangeLongParameter:
                        parameter = new LongParameter
                        {
                            Section = rangeLongParameter.Section,
                            Name = rangeLongParameter.Name,
                            Value = rangeLongParameter.Value
                        };
                        break;
                }

                if (parameter != null)
                {
                    parameters.Add(parameter.Name, parameter);
                }
            }

            // ChangeSectionName moves every entry into the UserSetting section; items stored as
            // they are are the live objects, so their Section changes in _parameters too.
            var serializableSections = new ConvertParameterToSerislizableParameterClient().ChangeToSectionParameters(
                ChangeSectionName(parameters, "UserSetting.conf").Values.ToList());
            SectionParameters settings = new SectionParameters();
            settings.Id = "UserSetting.conf";
            settings.Sections = serializableSections;
            _localDataManager.Store(settings);
        }
        /// <summary>
        /// Rewrites the file when Language or StorageDisks changed; it then holds the current
        /// Language, plus StorageDisks if its disk list is non-empty. When neither changed the file
        /// is deleted.
        /// </summary>
        public void SaveUserCommonSetting()
        {
            var chanagValueLanguage = GetParameter<EnumStringParameter>("Language");
            var chanagValueStorageDisk = GetParameter<EnumStorageDiskParametrer>("StorageDisks");
            if (!IsLanguageChanged(chanagValueLanguage) && !IsStorageDiskChanged(chanagValueStorageDisk))
            {
                _localDataManager.Delete<SectionParameters>(new SectionParameters() { Id = "UserCommonSetting.conf" });
                return;
            }

            var parameters = new Dictionary<string, IParameter>();
            if (chanagValueLanguage != null)
            {
                // Language is saved as a StringParameter copy, so renaming its section below
                // leaves the live parameter untouched, whereas the StorageDisks object itself is
                // stored and its Section changes in place.
                var parameter = new StringParameter()
                {
                    Name = chanagValueLanguage.Name,
                    Section = chanagValueLanguage.Section,
                    Value = chanagValueLanguage.Value,
                };
                parameters.Add("Language", parameter);
            }
            if (chanagValueStorageDisk != null && chanagValueStorageDisk.StorageDiskInfos.Count > 0)
            {
                parameters.Add("StorageDisks", chanagValueStorageDisk);
            }
            var serializableSections = new ConvertParameterToSerislizableParameterClient().ChangeToSectionParameters(
                ChangeSectionName(parameters, "UserCommonSetting.conf").Values.ToList());

            SectionParameters settings = new SectionParameters();
            settings.Id = "UserCommonSetting.conf";
            settings.Sections = serializableSections;
            _localDataManager.Store(settings);
        }
        #endregion
        /// <summary>
        /// Sets Section on every value in place and returns the same dictionary; for example
        /// "UserSetting.conf" gives each value the section "UserSetting". Any other name leaves all
        /// values untouched.
        /// </summary>
        protected Dictionary<string, IParameter> ChangeSectionName(Dictionary<string, IParameter> parameters, string sectionName)
        {
            switch (sectionName)
            {
                case "UserSetting.conf":
                    for (int i = 0; i < parameters.Count; i++)
                    {
                        var kv = parameters.ElementAt(i);
                        kv.Value.Section = "UserSetting";
                    }
                    break;
                case "UserCommonSetting.conf":
                    for (int i = 0; i < parameters.Count; i++)
                    {
                        var kv = parameters.ElementAt(i);
                        kv.Value.Section = "UserCommonSetting";
                    }
                    break;
                default:
                    break;
            }
            return parameters;
        }

        private static bool IsStorageDiskChanged(EnumStorageDiskParametrer storageDiskParameter)
        {
            return storageDiskParameter != null && storageDiskParameter.IsChanged;
        }

        private static bool IsLanguageChanged(EnumStringParameter languageParameter)
        {
            return languageParameter != null && languageParameter.IsChanged;
        }

        /// <summary>
        /// Wraps any conversion failure, including a null value into a value type, in an
        /// ArgumentException that carries the value, the target type and the inner exception text.
        /// </summary>
        private T ConvertValue<T>(object value)
        {
            T result = default(T);
            try
            {
                result = (T)Convert.ChangeType(value, typeof(T));
            }
            catch (Exception ex)
            {
                throw new ArgumentException($"parameter {value} change type to {typeof(T)} failed, {ex}");
            }
            return result;
        }

        private void LoadSetting()
        {
            //load
            try
            {
                // A missing Setting.conf makes settings null and the Sections access throws; the
                // catch logs it and the manager continues with an empty parameter set, so later
                // lookups return their defaults.
                var settings = _localDataManager.Get<SectionParameters>("Setting.conf");
                var paras = new ConvertSerislizableParameterToParameterClient().GetAllSectionParameters(settings.Sections);
                AddOrUpdateParameteres(_parameters, paras);
                ChangeServerParameterToHostAndPort();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"LoadSetting failed {ex}");
            }
        }
        /// <summary>
        /// Expects Server as "host:port": for "myhost:9000" it adds Host "myhost" and Port 9000,
        /// both in Server's section, and removes Server. A value without a colon or with a
        /// non-numeric port throws before Server is removed, and LoadSetting catches that.
        /// </summary>
        private void ChangeServerParameterToHostAndPort()
        {
            if (_parameters.ContainsKey("Server"))
            {
                var parameter = (StringParameter)_parameters["Server"];
                var array = parameter.Value.Split(':');
                var host = new StringParameter
                {
                    Name = "Host",
                    Section = parameter.Section,
                    Value = array[0]
                };
                host.ChangeInitialValue();

                var port = new IntParameter
                {
                    Name = "Port",
                    Section = parameter.Section,
                    Value = Convert.ToInt32(array[1])
                };
                port.ChangeInitialValue();

                _parameters.Remove("Server");
                _parameters.Add("Host", host);
                _parameters.Add("Port", port);
            }
        }
        /// <summary>
        /// Unlike in LoadSetting, a missing UserCommonSetting.conf is a normal case and returns
        /// quietly; only the values of existing parameters change.
        /// </summary>
        private void LoadUserCommonSetting()
        {
            try
            {
                var settings = _localDataManager.Get<SectionParameters>("UserCommonSetting.conf");
                if (settings == null)
                    return;

                var paras = new ConvertSerislizableParameterToParameterClient().GetAllSectionParameters(settings.Sections);
                ChangeParameterValue(paras);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"LoadUserCommonSetting failed {ex}");
            }
        }

        /// <summary>
        /// Later source entries replace existing ones of the same name, objects included, rather
        /// than copying values as ChangeParameterValue does.
        /// </summary>
        private void AddOrUpdateParameteres(Dictionary<string, IParameter> parameters, Dictionary<string, IParameter> sourceParameters)
        {
            foreach (var item in sourceParameters)
            {
                if (parameters.ContainsKey(item.Key))
                {
                    parameters[item.Key] = item.Value;
                }
                else
                {
                    parameters.Add(item.Key, item.Value);
                }
            }
        }
        protected virtual void OnAccountSettingLoaded()
        {
            AccountSettingLoaded?.Invoke(this, EventArgs.Empty);
        }
    }
}
