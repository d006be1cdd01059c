using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Alsaren.Infrastructure;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Modes.ParamCategories;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Modules.ProbApplicationModule
{
    /// <summary>
    /// Written from its callers: the user presets of the probes' applications. A preset is the
    /// parameter values of every mode of the live visual, saved for one application of the live
    /// probe in &lt;UserDefined&gt;\ModeParametersV3\&lt;probe&gt;\&lt;category&gt;_&lt;application&gt;.xml,
    /// with the application's ids and its boot-up scan mode. It loads a mode's values for its
    /// category (CategoryParamValueLoader): the factory's, under the saved preset's.
    /// </summary>
    public class ParametersServiceImpl : IParametersService
    {
        private const string PresetFolder = "ModeParametersV3";
        private const string PresetExtension = ".xml";
        private readonly IProbeManager _probeManager;

        public ParametersServiceImpl(IProbeManager probeManager)
        {
            _probeManager = probeManager;
            CategoryParamValueLoader.RegisterLoadMethod(LoadCategoryParamValues);
        }

        public string PresetVersion
        {
            get { return PresetFolder.Substring(PresetFolder.Length - 2); }
        }

        private static string PresetRoot
        {
            get { return Path.Combine(ServiceManager.UserDefinedPath, PresetFolder); }
        }

        /// <summary>
        /// The live probe's modes, as they now are, become the preset of the application the context names
        /// (in the live probe's category).
        /// </summary>
        public void SaveApplicationParameters(ParamsApplicationContext applicationContext)
        {
            var liveVisual = _probeManager.ScanImage.LiveVisual;
            var probe = liveVisual.Probe;
            if (probe == null || probe.Application == null)
            {
                Logger.WriteLineError("No live probe: the preset of {0} is not saved.", applicationContext.ApplicationId);
                return;
            }

            var preset = new XElement("Preset",
                new XAttribute("Id", applicationContext.ApplicationId),
                new XAttribute("OriginalId", applicationContext.OriginalApplicationId ?? string.Empty),
                new XAttribute("Category", probe.Application.CategoryName ?? string.Empty));
            var bootupScanMode = applicationContext.BootupScanMode ?? liveVisual.BootupScanMode;
            if (bootupScanMode != null)
            {
                preset.Add(new XAttribute("BootupScanMode", bootupScanMode.ModeName));
            }
            foreach (var mode in liveVisual.AvailableModes)
            {
                preset.Add(new XElement("Mode", new XAttribute("Name", mode.Name),
                    mode.Parameters.Select(x => new XElement("Parameter", new XAttribute("Name", x.Name), new XAttribute("Value", x.GetAsString() ?? string.Empty)))));
            }
            Save(PresetPath(probe, probe.Application.CategoryName, applicationContext.ApplicationId), preset);
        }

        /// <summary>
        /// The preset's file relative to the preset folder, without its extension.
        /// </summary>
        public string GetPresetFileName(IProbe probe, string categoryName, string applicationId)
        {
            return Path.Combine(probe.Name, categoryName + "_" + applicationId);
        }

        /// <summary>
        /// The preset's file relative to the preset folder. No contrast-DR preset is saved, so
        /// considerDR names the same file.
        /// </summary>
        public string GetPresetFileName(IProbe probe, string categoryName, string applicationId, bool considerDR)
        {
            return GetPresetFileName(probe, categoryName, applicationId) + PresetExtension;
        }

        /// <summary>
        /// The imported preset replaces the current one when its application is one of those chosen.
        /// </summary>
        public void MergeImportProfessionalProbeApp(string currentFilePath, string sourceFilePath, IList<string> selectedAppIds)
        {
            List<MergeImportApplicationContext> applicationContexts;
            MergeImportSimpleProbeApp(currentFilePath, sourceFilePath, selectedAppIds, out applicationContexts);
        }

        public void MergeImportSimpleProbeApp(string currentFilePath, string sourceFilePath, IList<string> selectedAppIds,
            out List<MergeImportApplicationContext> applicationContexts)
        {
            applicationContexts = new List<MergeImportApplicationContext>();
            var preset = Load(sourceFilePath);
            var id = preset == null ? null : (string)preset.Attribute("Id");
            if (id == null || !selectedAppIds.Contains(id))
            {
                return;
            }
            Save(currentFilePath, preset);
            applicationContexts.Add(new MergeImportApplicationContext(id, id, (string)preset.Attribute("Category"), (string)preset.Attribute("OriginalId")));
        }

        /// <summary>
        /// The boot-up scan mode saved in the application's preset, or null.
        /// </summary>
        public string GetPresetBootupScanMode(IProbe probe, ApplicationInfo application)
        {
            var preset = Load(PresetPath(probe, application.CategoryName, application.Id));
            return preset == null ? null : (string)preset.Attribute("BootupScanMode");
        }

        public void SavePresetBootupScanMode(IProbe probe, ApplicationInfo application, string modeName)
        {
            var path = PresetPath(probe, application.CategoryName, application.Id);
            var preset = Load(path) ?? new XElement("Preset", new XAttribute("Id", application.Id),
                new XAttribute("OriginalId", application.OriginalId ?? string.Empty), new XAttribute("Category", application.CategoryName ?? string.Empty));
            preset.SetAttributeValue("BootupScanMode", modeName);
            Save(path, preset);
        }

        /// <summary>
        /// Deletes the presets of the probe's application, or of all its applications when app is null.
        /// </summary>
        public void DeletePresets(string probeName, ApplicationInfo app = null)
        {
            var folder = Path.Combine(PresetRoot, probeName);
            if (!Directory.Exists(folder))
            {
                return;
            }
            var pattern = app == null ? "*" + PresetExtension : app.CategoryName + "_" + app.Id + PresetExtension;
            foreach (var file in Directory.GetFiles(folder, pattern))
            {
                File.Delete(file);
            }
        }

        public Dictionary<ResourceDefPriorityEnum, string> GetPresetFileList(ParameterContext contex)
        {
            var result = new Dictionary<ResourceDefPriorityEnum, string>();
            var fileName = GetPresetFileName(contex.Probe, contex.ApplicationCategoryName, contex.ApplicationId, false);
            if (File.Exists(Path.Combine(PresetRoot, fileName)))
            {
                result[ResourceDefPriorityEnum.UserDefined] = Path.Combine(PresetFolder, fileName);
            }
            return result;
        }

        /// <summary>
        /// The default values of the mode's parameters: the factory's (its meta mode's and the
        /// common definitions, by probe and application), each with the value of the
        /// application's saved preset above it.
        /// </summary>
        private IEnumerable<DefaultValueToken> LoadCategoryParamValues(IMode mode, ParamCategory category)
        {
            var metas = _probeManager.ParamMetasManager;
            var values = ParameterMetas.MergeDefaultValues((ParameterMetas)metas[MetaModeEnum.Common], (ParameterMetas)metas[mode.Meta.MetaMode],
                mode.Probe, mode.Meta.ModeSections);
            string file;
            if (mode.Probe.Application != null
                && GetPresetFileList(new ParameterContext(mode.Probe, mode.Probe.Application, mode)).TryGetValue(ResourceDefPriorityEnum.UserDefined, out file))
            {
                var saved = Load(Path.Combine(ServiceManager.UserDefinedPath, file)).Elements("Mode").FirstOrDefault(x => (string)x.Attribute("Name") == mode.Name);
                foreach (var element in saved != null ? saved.Elements("Parameter") : Enumerable.Empty<XElement>())
                {
                    var parameter = mode.Parameters.FirstOrDefault(x => x.Name == (string)element.Attribute("Name"));
                    if (parameter == null)
                    {
                        continue;
                    }
                    DefaultValueToken token;
                    var value = (string)element.Attribute("Value");
                    if (values.TryGetValue(parameter.Meta.Name, out token))
                    {
                        token.AddPriorityValue(ParameterMetaPriorities.UserDefined, value);
                    }
                    else
                    {
                        values[parameter.Meta.Name] = new DefaultValueToken(parameter.Meta.Name, value, string.Empty, ParameterMetaPriorities.UserDefined);
                    }
                }
            }
            return values.Values;
        }

        private string PresetPath(IProbe probe, string categoryName, string applicationId)
        {
            return Path.Combine(PresetRoot, GetPresetFileName(probe, categoryName, applicationId, false));
        }

        private static XElement Load(string path)
        {
            return File.Exists(path) ? XElement.Load(path) : null;
        }

        private static void Save(string path, XElement preset)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            preset.Save(path);
        }
    }
}
