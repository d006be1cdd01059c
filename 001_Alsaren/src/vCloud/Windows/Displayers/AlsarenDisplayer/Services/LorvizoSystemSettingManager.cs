/*
 * Builds the displayer's system-setting parameters from files under the executable root and saves
 * user changes back. At construction, LoadParameters reads a metadata table and a root
 * default-value file, then an optional user file, creating typed parameters from the metadata and
 * attaching default-value tokens; a Language parameter is added last. SaveModifiedParameters
 * writes the dirty parameters to the user file in INI form. RestoreSettingParametersToFactory and
 * IsParameterValueChanged reset or compare values against the stored defaults. Lookups go through
 * the shared named list, and several interface members throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.SystemServices;
using Alsaren.Services.SystemServices.UserManage;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Services
{
    /// <summary>
    /// 系统设置管理器
    /// </summary>
    class LorvizoSystemSettingManager : ISystemSettingManager, ISystemSettingValues
    {
        /// <summary>
        ///     参数MetaData文件路径
        /// </summary>
        private string MetaFilePath
        {
            // All three paths are rebuilt from _rootPath on each read; the user file sits in a
            // separate UserDefined folder, which lets SaveModifiedParameters delete it without
            // touching the root files.
            get { return Path.Combine(_rootPath, "Displayers\\AlsarenDisplay\\SystemSetting\\SystemSetting.tbl"); }
        }

        /// <summary>
        ///     参数DefaultValue文件路径
        /// </summary>
        private string DefaultValuesFilePath
        {
            get { return Path.Combine(_rootPath, "Displayers\\AlsarenDisplay\\SystemSetting\\SystemSetting.ini"); }
        }

        /// <summary>
        ///     客户化参数DefaultValue文件路径
        /// </summary>
        private string UserValuesFilePath
        {
            get { return Path.Combine(_rootPath, "Displayers\\AlsarenDisplay\\UserDefined\\SystemSetting\\SystemSetting.ini"); }
        }

        public void ReloadParameters()
        {
            throw new NotSupportedException();
        }

        public NamedList<ParameterBase> Parameters
        {
            get { return _parameters; }
        }

        public UserRepository UserRepository { get; }

        private readonly NamedList<ParameterBase> _parameters;

        /// <summary>
        /// 获取当前EXEcutable程序集所在的根目录
        /// </summary>
        private readonly string _rootPath = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);

        /// <summary>
        /// 创建系统设置管理器
        /// </summary>
        public LorvizoSystemSettingManager(string language)
        {
            // Field initializers, including _rootPath, run before this body, so the file paths are
            // usable by LoadParameters. Any exception from LoadParameters, such as a missing file
            // or an unreadable value, aborts construction.
            _parameters = new NamedList<ParameterBase>();
            LoadParameters();

            // Created through RuntimeParameters from the constructor argument rather than from the
            // setting files.
            var langPara = RuntimeParameters.CreateStringParameter("Language", language);
            _parameters.Add(langPara);
        }

        #region ISystemSettingManager Members

        /// <summary>
        /// 保存系统设置信息
        /// </summary>
        public void SaveModifiedParameters()
        {
            try
            {
                var modifiedParameters = Parameters.FindAll(x => x.Default != null && x.Default.DefaultValue != null && x.ParamValueDirty
                    && !(x is IRuntimeParameter)).ToList();
                // With nothing to save, the user file is deleted, so the next load uses only the
                // root defaults.
                if (modifiedParameters.Count <= 0)
                {
                    if (File.Exists(UserValuesFilePath)) File.Delete(UserValuesFilePath);
                    return;
                }

                // Each saved value is attached to its parameter as a default-value token with
                // UserDefined priority, the same priority used when the user file is loaded back.
                foreach (ParameterBase param in modifiedParameters)
                {
                    var token = new DefaultValueToken(param.Name, param.GetAsString(), param.DefaultValueSections, ParameterMetaPriorities.UserDefined);
                    param.SetDefaultInformation(token);
                }

                string folderPath = Path.GetDirectoryName(UserValuesFilePath);
                if (string.IsNullOrEmpty(folderPath)) return;

                if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);

                // FileMode.Create truncates any existing file, so the file holds only the
                // parameters selected above; WriteThrough asks the OS to write through its cache.
                // Output is grouped by Meta.Section: two values in section S become a [S] line,
                // tab-indented X = 1 and Y = 2 lines, and a blank line.
                using (var stream = new FileStream(UserValuesFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 65536, FileOptions.WriteThrough))
                using (var writer = new StreamWriter(stream))
                    foreach (var group in modifiedParameters.GroupBy(x => x.Meta.Section))
                    {
                        writer.WriteLine("[{0}]", group.Key);
                        foreach (ParameterBase para in group)
                            writer.WriteLine("\t{0} = {1}", para.Meta.Name, para.GetAsString());
                        writer.WriteLine();
                    }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; the method returns normally.
                Logger.WriteLineError("Save measure settings exception:{0}", ex);
            }
        }

        public void SaveModifiedMetaValues()
        {
            throw new NotSupportedException();
        }

        public void ShowSystemSettingWindow()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 恢复系统设置至出厂设置
        /// </summary>
        public void RestoreSettingParametersToFactory()
        {
            // Only dirty parameters with a default are reset, and only as BoolParameter (Index set
            // from the default converted to int) or StringParameter (Value set from the default as
            // text); other parameter types keep their current value.
            foreach (ParameterBase para in Parameters)
            {
                if (para != null && para.Default != null && para.Default.DefaultValue != null
                    && para.ParamValueDirty)
                {
                    var boolPara = para as BoolParameter;
                    if (boolPara != null && boolPara.Default != null && boolPara.Default.DefaultValue != null)
                        boolPara.Index = Convert.ToInt32(boolPara.Default.DefaultValue);
                    else
                    {
                        var strPara = para as StringParameter;
                        if (strPara != null && strPara.Default != null && strPara.Default.DefaultValue != null)
                            strPara.Value = Convert.ToString(strPara.Default.DefaultValue);
                    }
                }
            }
        }

        /// <summary>
        /// Uses ServiceManager.RootPath rather than _rootPath; feature F maps to RootPath,
        /// UserDefinedPath and F joined by Path.Combine.
        /// </summary>
        public string ParseUserFolderPath(string feature)
        {
            return Path.Combine(Path.Combine(ServiceManager.RootPath, ServiceManager.UserDefinedPath), feature);
        }

        #endregion

        #region ISystemSettingManager Members
        /// <summary>
        /// 加载参数信息
        /// </summary>
        private void LoadParameters()
        {
            // Either missing file is fatal; the user file is optional.
            if (!File.Exists(MetaFilePath) || !File.Exists(DefaultValuesFilePath))
            {
                Logger.WriteLineError("Not find configuration file {0}", MetaFilePath);
                throw new NotSupportedException("System setting configuration not found!");
            }

            var loader = new ParameterMetaLoader();
            // The metadata stream stays open while both value files are read, and the parsed
            // sections are reused for both passes.
            using (var metaStream = new FileStream(MetaFilePath, FileMode.Open, FileAccess.Read))
            {
                var mSections = loader.LoadParamMetas(metaStream);

                using (var valuesStream = new FileStream(DefaultValuesFilePath, FileMode.Open, FileAccess.Read))
                {
                    var defaultValueSections = loader.LoadDefaultValues(valuesStream);
                    // Root values are applied first and create the parameters; the user file then
                    // finds them by name and only attaches UserDefined tokens.
                    UpdateParameters(mSections, defaultValueSections, ParameterMetaPriorities.Root);
                }

                if (File.Exists(UserValuesFilePath))
                {
                    using (var valuesStream = new FileStream(UserValuesFilePath, FileMode.Open, FileAccess.Read))
                    {
                        var defaultValueSections = loader.LoadDefaultValues(valuesStream);
                        UpdateParameters(mSections, defaultValueSections, ParameterMetaPriorities.UserDefined);
                    }
                }
            }
        }

        /// <summary>
        /// Walks every key of every default-value section. A key with no parameter of that name is
        /// created from the metadata entry with the same key, in the metadata section named like
        /// the value section: linear or array metadata yields a FloatParameter, enum or string a
        /// StringParameter, bool a BoolParameter. A key with no matching section, no matching
        /// metadata or another metadata type creates nothing and gets no token.
        /// </summary>
        private void UpdateParameters(IEnumerable<ParamMetaSection> sections, List<ParamDefaultValueSection> paramDefaultValueSections, ParameterMetaPriority priority)
        {
            foreach (ParamDefaultValueSection paramDefaultValueSection in paramDefaultValueSections)
                foreach (KeyValuePair<string, string> para in paramDefaultValueSection.Parameters)
                    try
                    {
                        // Lookup is by name only, across all sections, so a key already created
                        // from an earlier section is reused without checking its section.
                        var parameter = _parameters.FirstOrDefault(x => x.Name == para.Key);
                        if (parameter == null)
                        {
                            if (sections != null)
                            {
                                var measureSection = sections.FirstOrDefault(x => x.Name == paramDefaultValueSection.Name);
                                if (measureSection != null)
                                {
                                    var meta = measureSection.Params.FirstOrDefault(x => x.Name == para.Key);
                                    if (meta is LinearMeta || meta is ArrayMeta)
                                    {
                                        // float.Parse and bool.Parse throw on text they cannot
                                        // read, such as "on" for a bool; the catch below logs and
                                        // rethrows, which stops loading.
                                        parameter = new FloatParameter(meta)
                                        {
                                            Name = meta.Name,
                                            Value = float.Parse(para.Value)
                                        };
                                    }
                                    else if (meta is EnumMeta || meta is StringMeta)
                                    {
                                        parameter = new StringParameter(meta)
                                        {
                                            Name = meta.Name,
                                            Value = para.Value
                                        };
                                    }
                                    else if (meta is BoolMeta)
                                    {
                                        parameter = new BoolParameter(meta)
                                        {
                                            Name = meta.Name,
                                            Value = bool.Parse(para.Value)
                                        };
                                    }
                                }
                            }
                            if (parameter != null)
                                _parameters.Add(parameter);
                        }


                        // The token carries the raw text, the value section's name and the
                        // priority of the file being read.
                        var token = new DefaultValueToken(para.Key, para.Value, paramDefaultValueSection.Name, priority);
                        if (parameter != null)
                            parameter.SetDefaultInformation(token);
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("ParameterMeta {0} error: {1}", para.Key, ex);
                        throw;
                    }
        }
        #endregion

        #region ISystemSettingValues Members
        /// <summary>
        /// 获取系统参数值
        /// </summary>
        /// <param name="parameterName">参数名</param>
        /// <returns>参数值</returns>
        string ISystemSettingValues.GetParameterValue(string parameterName)
        {
            // A missing name yields an empty string, not null.
            var parameter = Parameters.TryGetItem(parameterName);
            return parameter != null ? parameter.GetAsString() : string.Empty;
        }

        /// <summary>
        /// 获取系统设置参数
        /// </summary>
        /// <param name="parameterName">参数名</param>
        /// <returns>系统设置参数</returns>
        public object GetParameter(string parameterName)
        {
            // Returns null when no parameter has this name.
            var parameter = Parameters.TryGetItem(parameterName);
            return parameter;
        }

        T ISystemSettingValues.GetParameterValue<T>(string parameterName, T defaultValue)
        {
            var parameter = Parameters.TryGetItem(parameterName);
            if (parameter == null)
            {
                return defaultValue;
            }

            try
            {
                // Converts the parameter's string form with the type's TypeDescriptor converter
                // and the invariant culture: for T = int, "12" gives 12, while a missing parameter
                // or text such as "abc" gives defaultValue.
                return (T)System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(parameter.GetAsString());
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        // The power-on entry is for probes on a scanner; this viewer has none.
        void ISystemSettingValues.G1_4PVasG1_4PVL(System.Collections.IEnumerable probes)
        {
            throw new NotSupportedException();
        }
        #endregion

        public event EventHandler ForceSaveModified;
        protected virtual void OnForceSaveModified()
        {
            ForceSaveModified?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Throws NotSupportedException; within this class only OnForceSaveModified raises
        /// ForceSaveModified.
        /// </summary>
        public void RaiseForceSaveModified()
        {
            throw new NotSupportedException();
        }

        public IConfigurationFileTransfer ConfigTransfer { get; private set; }

        public string GetTargetPrinterName(PrinterType targetPrinterType)
        {
            throw new NotSupportedException();
        }

        public bool IsParameterValueChanged()
        {
            // True as soon as any parameter's current string differs from its default's ToString
            // text. The comparison is ordinal and case-sensitive, so a default of True against a
            // current "true" counts as changed.
            return Parameters.Any(para => para != null && para.Default != null && para.Default.DefaultValue != null && para.Default.DefaultValue.ToString() != para.GetAsString());
        }
    }
}
