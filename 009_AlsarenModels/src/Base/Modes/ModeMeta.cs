/*
 * Describes one ultrasound mode from its XML definition and from merged parameter metas, then
 * builds that mode's parameter set. LoadMeta reads the mode XML once per instance into the section
 * lists, UI parameter list, info-window lists, processor list, extension table and section order.
 * On every call it then merges common and mode metas for the given probe into _paramMetaNameMap,
 * and for some probes lets a user-defined table override range values. CreateParameters and the
 * lookup methods read that shared map, so LoadMeta must run first, and each later call replaces
 * the map's contents.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Modes
{
  public class ModeMeta : IModeMeta, IModeMeta2
  {
    public event EventHandler MetaUpdated;
    public event EventHandler DisplayNameChanged;

    /// <summary>
    /// Shared fallback that GetParameterMeta returns for any unknown name, so callers never get
    /// null.
    /// </summary>
    static readonly StringMeta DummyParam = new StringMeta("Dummy");

    /// <summary>
    /// Section names in the order given by the XML ParameterSections element; it is passed to the
    /// merge and walked in reverse by the user-defined override.
    /// </summary>
    string[] _modeParameterSections;

    /// <summary>
    /// Merged sections from the last LoadMeta, kept in merge order for GetSection.
    /// </summary>
    readonly List<ParamMetaSection> _parameterMetaSections;

    /// <summary>
    /// Keyed by parameter meta name; each entry collects every extension name whose XML list
    /// mentions that parameter.
    /// </summary>
    readonly Dictionary<string, ParameterExtension> _parameterExtensions;
    /// <summary>
    /// Parameter meta name to meta; the first section that defines a name wins, and the
    /// user-defined override may replace entries later.
    /// </summary>
    readonly Dictionary<string, ParameterMeta> _paramMetaNameMap;
    readonly NotificationList<ProcessorMeta> _processorMetas;
    /// <summary>
    /// Raw parameter-name lists per section name, as read from the mode XML, whether or not a meta
    /// exists for them.
    /// </summary>
    readonly Dictionary<string, NotificationList<string>> _sections;
    readonly NamedList<UIParamMeta> _uiParameters;

    /// <summary>
    /// Set once the mode XML is read; CreateParameters refuses to run until it is true.
    /// </summary>
    bool _modeMetaLoaded;
    string _displayName;

    static bool DebugModeMeta;
    internal static string[] EmptyStringArray = new string[0];
    /// <summary>
    /// Leading path segment for the GlobalApp priority in GetRelativePath.
    /// </summary>
    internal const string Apps = "applications";

    protected virtual void OnDisplayNameChanged()
    {
      var handler = DisplayNameChanged;
      if (handler != null) handler(this, EventArgs.Empty);
    }

    /// <summary>
    /// Builds a new list of Acq section names on each read.
    /// </summary>
    public IReadableList<RecordParams> AcqParameters
    {
      get { return GetParameterNames(ParameterScopeEnum.Acq); }
    }

    /// <summary>
    /// Static, so the constructor of any instance sets it for all instances; it selects how
    /// ToParamName and ToParamMetaName form keys.
    /// </summary>
    internal static bool _useParamNameInEtc;

    /// <summary>
    /// Factory used by CreateMode; while it is unset, CreateMode returns null.
    /// </summary>
    public static Func<ModeMeta, IVisual, IMode> CreateModeHandle { get; set; }

    /// <summary>
    ///   Gets the mode meta mode.
    /// </summary>
    /// <value> The mode meta mode. </value>
    public MetaModeEnum MetaMode { get; private set; }

    /// <summary>
    ///   Gets the mode meta name.
    /// </summary>
    /// <value> The mode meta name. </value>
    public string Name { get; private set; }

    /// <summary>
    ///   Gets or sets the name of the mode meta display.
    /// </summary>
    /// <value> The name of the mode meta display. </value>
    public string DisplayName
    {
      get
      {
        // A null or empty display name falls back to Name, so clearing it shows Name again.
        return String.IsNullOrEmpty(_displayName) ? Name : _displayName;
      }

      set
      {
        // Raises DisplayNameChanged only on a real change, so assigning the same value twice
        // notifies once.
        if (_displayName != value) {
          _displayName = value;
          OnDisplayNameChanged();
        }
      }
    }

    public IReadableList<ProcessorMeta> ProcessorMetas
    {
      get { return _processorMetas; }
    }

    public IReadableList<string> Properties { get; private set; }

    public INamedList<UIParamMeta> UiParamMetas
    {
      get { return _uiParameters; }
    }

    public string FactoryPresetName { get; private set; }

    public bool Is3D { get; private set; }

    public string[] ModeSections
    {
      get { return _modeParameterSections; }
    }

    string[] _infoWindowParameterNames = EmptyStringArray;
    string[] _infoWindowSimpleParameterNames = EmptyStringArray;


    /// <summary>
    /// Initializes a new instance of the <see cref="ModeMeta"/> class.
    /// </summary>
    /// <param name="name"> The name. </param>
    /// <param name="metaMode"> The meta mode. </param>
    /// <param name="is3D"> if set to <c>true</c> [is3 D]. </param>
    /// <param name="factoryPresetName"> Name of the factory preset. </param>
    public ModeMeta(string name, MetaModeEnum metaMode, bool is3D = false, string factoryPresetName = "")
    {
      // Read on every construction, so the last instance built decides the naming scheme for all
      // instances.
      _useParamNameInEtc = ResourceManager.GetValue("FactoryDebug", "UseParamNameInEtc", false);

      Name = name;
      MetaMode = metaMode;
      Is3D = is3D;
      _parameterMetaSections = new List<ParamMetaSection>();
      _parameterExtensions = new Dictionary<string, ParameterExtension>();

      _sections = new Dictionary<string, NotificationList<string>>();
      _uiParameters = new NamedList<UIParamMeta>();
      Properties = new NotificationList<string>();
      _processorMetas = new NotificationList<ProcessorMeta>();
      _paramMetaNameMap = new Dictionary<string, ParameterMeta>();
      FactoryPresetName = factoryPresetName;
    }

    public override string ToString()
    {
      return string.Format("{0}<Display:{1}:{2}>", Name, DisplayName, MetaMode);
    }

    /// <summary>
    /// Looks only in the Acq section list, using the key form that ToParamMetaName gives.
    /// </summary>
    public bool IsAcqParameter(RecordParams parameterName)
    {
      var scopes = new List<ParameterScopeEnum> { ParameterScopeEnum.Acq };

      foreach (ParameterScopeEnum scopeEnum in scopes) {
        if (Exist(GetSectionName(scopeEnum), ToParamMetaName(parameterName))) return true;
      }
      return false;
    }

    /// <summary>
    /// Maps a scope to the XML section name; other scopes such as Local throw
    /// NotSupportedException.
    /// </summary>
    public static string GetSectionName(ParameterScopeEnum scopeEnum)
    {
      switch (scopeEnum) {
        case ParameterScopeEnum.Acq:
          return "AcqParameters";
        case ParameterScopeEnum.ProcessManager:
          return "ProcessManagerParameters";
        case ParameterScopeEnum.Record:
          return "RecordParameters";
        case ParameterScopeEnum.DM:
          return "DataManagerParameters";
        default:
          throw new NotSupportedException();
      }
    }

    /// <summary>
    /// For example, the Probe priority with a probe type id X gives "probes/X". ProbeApp adds the
    /// application identifier after that, and any other priority name gives an empty string.
    /// </summary>
    public static string GetRelativePath(IProbe probe, ParameterMetaPriority priority)
    {
      switch (priority.Name) {
        case "GlobalApp":
          return String.Format("{0}/{1}", Apps, probe.Application.GetNativeIdentifier());
        case "ProbeApp":
          return String.Format("probes/{0}/{1}", probe.TypeInfo.Id, probe.Application.GetNativeIdentifier());
        case "Probe":
          return String.Format("probes/{0}", probe.TypeInfo.Id);
        default:
          return String.Empty;
      }
    }

    public void LoadMeta(IParameterMetasManager parameterMetasManager, IProbe probe)
    {
      // The whole load runs inside a Performance scope built from the probe id, application and
      // mode.
      using (new Performance("Load mode meta with priority. Probe:{0}, app:{1}.MetaMode:{2}", probe.TypeInfo.Id, probe.Application, MetaMode)) {
        var factoryPresetName = Name.ToLower();
        // With a RootPath of "metas", MetaMode Tissue and Name "Abc", this gives
        // "metas/tissue/abc_modemeta.xml".
        var path = string.Format("{0}/{1}/{2}_modemeta.xml", parameterMetasManager.RootPath, MetaMode.ToString().ToLower(), factoryPresetName);

        // The mode XML is parsed only on the first call; later calls for another probe reuse those
        // sections and only re-merge the parameter metas.
        if (!_modeMetaLoaded) {
          using (var stream = ResourceStream.Read(path)) {
            LoadModeMeta(stream);
            Logger.ForceWriteLine("LoadMeta:{0}", path);
          }

          _modeMetaLoaded = true;
        }

        // The mode metas are reloaded for this probe before the common metas are checked.
        var modeMetas = (ParameterMetas)parameterMetasManager[MetaMode];
        modeMetas.Reload(MetaMode, probe);

        var commonMetas = (ParameterMetas)parameterMetasManager[MetaModeEnum.Common];
        // Without common metas the method returns before it clears the maps or raises MetaUpdated,
        // so the earlier merge result stays in place.
        if (commonMetas == null) {
          Logger.WriteLineError("Common parametermetas doesn't initialize.");
          return;
        }

        commonMetas.Reload(MetaModeEnum.Common, probe);

        var results = ParameterMetas.MergeMetas(commonMetas, modeMetas, probe, _modeParameterSections);
        Logger.WriteLineInfoIf(DebugModeMeta, "Load parameter meta done. ");

        // Both caches are cleared first, because UpdateParameterMetas only appends and keeps first
        // entries.
        _parameterMetaSections.Clear();
        _paramMetaNameMap.Clear();
        UpdateParameterMetas(results);

        // A failure in the user-defined override is logged and the merged metas stay usable;
        // MetaUpdated is still raised.
        try {
          ReloadParamMetaIfTender(probe);
        } catch (Exception ex) {
          Logger.WriteLineError("ReloadParamMetaIfTender failed: {0}.", ex);
        }


        var handler = MetaUpdated;
        if (handler != null) {
          handler(this, EventArgs.Empty);
        }
      }
    }

    public static bool IsSpecificApp(IProbe probe)
    {
      // A null probe counts as not specific; otherwise the application's native identifier must
      // start with "Specific".
      return probe != null && probe.Application.GetNativeIdentifier().StartsWith("Specific");
    }

    /// <summary>
    /// Replaces range metas in _paramMetaNameMap with values from a per-probe table file. Tissue
    /// modes skip this unless Name is N.B or "TNonL"; other meta modes always go on to the checks
    /// below.
    /// </summary>
    void ReloadParamMetaIfTender(IProbe probe)
    {
      if (MetaMode == MetaModeEnum.Tissue && Name != N.B && Name != "TNonL") {
        return;
      }

      // Both the probe IPN (looked up by the probe's physical display name) and the folder name
      // come from resources; an empty IPN stops the override.
      var ipn = ResourceManager.GetValue("ProbeIPN", probe.PhysicalDisplayName, string.Empty);
      var redefineFolder = ResourceManager.GetValue("FactoryDebug", "SpecificAppParamRedefineFolder", "SpecificAppParams");
      var redefinePath = new AlsarenDirectoryInfo(Path.Combine(ServiceManager.UserDefinedPath, redefineFolder));

      if (IsSpecificApp(probe) && !string.IsNullOrEmpty(ipn) && redefinePath.Exists) {
        IList<ParamMetaSection> results = new ParamMetaSection[0];
        // Looks for top-level folders whose name ends in the IPN in brackets. Only exactly one
        // match is used, and the table read is named after MetaMode with a .tbl extension.
        var files = redefinePath.GetDirectories("*[" + ipn + "]", SearchOption.TopDirectoryOnly);

        if (files.Length == 1) {
          var tableFile = Path.Combine(files[0].FullName, string.Format("{0}.tbl", MetaMode));
          if (AlsarenFile.Exists(tableFile)) {
            using (var stream = new AlsarenFileStream(tableFile, FileMode.Open)) {
              var parameterMetaLoader = new ParameterMetaLoader();
              results = parameterMetaLoader.LoadParamMetas(stream);
            }
          }
        }

        // Returns when no folder matched, no table exists, or the table has no sections.
        if (results.Count() == 0) {
          return;
        }
        // Sections are walked in reverse, so where two sections redefine the same parameter the
        // one listed earlier is written last and wins.
        foreach (var sectionName in _modeParameterSections.Reverse()) {
          var redefineSection = results.FirstOrDefault(x => x.Name == sectionName);
          if (redefineSection == null) {
            continue;
          }

          // Only range-type metas are considered, and only the eight names mapped below; any other
          // name keeps PNotValue and is skipped.
          foreach (var interestingParam in redefineSection.Params.OfType<IRangeMeta>()) {
            var metaId = RecordParams.PNotValue;

            switch (((ParameterMeta)interestingParam).Name)
            {
              case "BFrequencyDisp":
                metaId = RecordParams.BfrequencyDisp;
                break;
              case "HFrequencyDisp":
                metaId = RecordParams.HfrequencyDisp;
                break;
              case "ScanMaxDepth":
                metaId = RecordParams.ReScanMaxDepth;
                break;
              case "FSFrequency":
                metaId = RecordParams.FsFrequency;
                break;
              case "DispFrequency":
                metaId = RecordParams.DisplayFrequency;
                break;
              case "DynamicRangeDisp":
                metaId = RecordParams.DynamicRangeDisp;
                break;
              case "ScanMaxWidth":
                metaId = RecordParams.ReScanMaxWidth;
                break;
              case "PRF_PW":
                metaId = RecordParams.PrfPw;
                break;
              default:
                break;
            }

            // An existing meta is replaced only by one of the same kind, array for array and
            // linear for linear. The name and (for arrays) the section stay the current ones,
            // while the values come from the table and the priority becomes UserDefined.
            if (metaId != RecordParams.PNotValue && _paramMetaNameMap.TryGetValue(VName.ToDesc(metaId), out var currentParamMeta)) {
              if (currentParamMeta is ArrayMeta currentArray && interestingParam is ArrayMeta redefineArray)
              {
                var newParamMeta = new ArrayMeta(currentArray.Name, interestingParam.Values)
                {
                  RawValue = redefineArray.RawValue,
                  Section = currentArray.Section,
                  Priority = ParameterMetaPriorities.UserDefined
                };
                _paramMetaNameMap[newParamMeta.Name] = newParamMeta;
              }
              else if (currentParamMeta is LinearMeta currentLinear && interestingParam is LinearMeta redefineLinear)
              {
                var newParamMeta = new LinearMeta(currentLinear.Name, interestingParam.Min, interestingParam.Max, redefineLinear.Steps)
                {
                  RawValue = redefineLinear.RawValue,
                  Section = redefineLinear.Section,
                  Priority = ParameterMetaPriorities.UserDefined
                };

                _paramMetaNameMap[newParamMeta.Name] = newParamMeta;
              }
            }
            else if (metaId == RecordParams.DynamicRangeDisp)
            {
              var newParamMeta = new ArrayMeta(VName.ToDesc(metaId), interestingParam.Values)
              {
                RawValue = ((ParameterMeta)interestingParam).RawValue,
                Section = ((ParameterMeta)interestingParam).Section,
                Priority = ParameterMetaPriorities.UserDefined
              };
              _paramMetaNameMap[newParamMeta.Name] = newParamMeta;
            }
            else if (metaId == RecordParams.PrfPw)
            {
              var newParamMeta = new ArrayMeta(VName.ToDesc(metaId), interestingParam.Values)
              {
                RawValue = ((ParameterMeta)interestingParam).RawValue,
                Section = ((ParameterMeta)interestingParam).Section,
                Priority = ParameterMetaPriorities.UserDefined
              };
              _paramMetaNameMap[newParamMeta.Name] = newParamMeta;
            }
          }
        }
      }
    }

    /// <summary>
    /// Appends to the section list without clearing it, so callers clear first. A name met in an
    /// earlier section keeps its meta, and later duplicates are ignored.
    /// </summary>
    public void UpdateParameterMetas(List<ParamMetaSection> parameterMetaSections)
    {
      foreach (var section in parameterMetaSections) {
        _parameterMetaSections.Add(section);
      }

      foreach (var section in parameterMetaSections) {
        foreach (var param in section.Params) {
          if (_paramMetaNameMap.TryGetValue(param.Name, out var meta)) {
          }
          else {
            _paramMetaNameMap[param.Name] = param;
          }
        }
      }
    }


    /// <summary>
    /// Builds the info-window list in the order the XML gave, leaving out parameters that
    /// IsIgnoredInfoParameter hides for this probe and product.
    /// </summary>
    public IRecordParamList<ParameterBase> CreateInfoWindowParameters(IProbe probe, IRecordParamList<ParameterBase> source)
    {
      var readingParameters = new RecordNamedList<ParameterBase>();
      if (_infoWindowParameterNames.Length != 0) {
        for (int i = 0; i < _infoWindowParameterNames.Length; i++) {
          var id = VName.ToEnum(_infoWindowParameterNames[i]);

          if (IsIgnoredInfoParameter(id, probe)) {
            continue;
          }

          readingParameters.Add(source.TryGetItem(id));
        }
      }

      return readingParameters;
    }

    /// <summary>
    /// M1PRF is hidden unless the VSI optional feature equals 1, and PostPresets is hidden for
    /// pencil probes. A null probe hides nothing.
    /// </summary>
    private bool IsIgnoredInfoParameter(RecordParams id, IProbe probe)
    {
      switch (id)
      {
        case RecordParams.M1PRF:
          return ResourceManager.GetValue("Product-OptionalFeatures", "VSI", 0) != 1;
        case RecordParams.PostPresets:
          return probe?.TypeInfo.IsPencil ?? false;
      }

      return false;
    }

    /// <summary>
    /// Like CreateInfoWindowParameters but for the simple list, with no filtering.
    /// </summary>
    public IRecordParamList<ParameterBase> CreateSimpleInfoWindowParameters(IRecordParamList<ParameterBase> source)
    {
      var readingParameters = new RecordNamedList<ParameterBase>();
      if (_infoWindowSimpleParameterNames.Length != 0) {
        for (int i = 0; i < _infoWindowSimpleParameterNames.Length; i++) {
          readingParameters.Add(source.TryGetItem(VName.ToEnum(_infoWindowSimpleParameterNames[i])));
        }
      }

      return readingParameters;
    }

    /// <summary>
    /// Needs LoadMeta first, both for the section lists and for the merged meta map.
    /// </summary>
    public IRecordParamList<ParameterBase> CreateParameters()
    {
      if (!_modeMetaLoaded) {
        throw new InvalidOperationException("Can not create parameter before meta is initialized");
      }

      Logger.WriteLineInfoIf(DebugModeMeta, "CreateParameters");

      var parameterBases = new RecordNamedList<ParameterBase>();

      // Scopes are visited in this order, so a name listed in several sections takes the scope of
      // the first one that holds a meta for it.
      var scopes = new[] {
                               ParameterScopeEnum.Acq,
                               ParameterScopeEnum.Record,
                               ParameterScopeEnum.ProcessManager,
                               ParameterScopeEnum.DM
                             };

      foreach (ParameterScopeEnum scopeEnum in scopes) {
        var sectionName = GetSectionName(scopeEnum);
        // A section name with a meta creates a typed parameter. One without a meta still gets a
        // plain string parameter, so every listed name is present.
        if (_sections.TryGetValue(sectionName, out var sectionParams)) {
          foreach (var item in sectionParams) {
            if (_paramMetaNameMap.TryGetValue(item, out var modeMeta)) {
              var paramBase = parameterBases.TryGetItem(VName.ToEnum(item));
              if (paramBase == null) {
                var newbase = modeMeta.CreateParameter();
                newbase.Name = ToParamName(item);
                ((IModeParameter)newbase).Scope = scopeEnum;
                parameterBases.Add(newbase);
              }
            }
            else {
              var para = new StringMeta(item);
              var b = new StringParameter(para) { Name = ToParamName(item) };
              ((IModeParameter)b).Scope = scopeEnum;
              parameterBases.Add(b);
            }
          }
        }
      }

      // Keys the created parameters by meta-name form, so the next loop can find metas that no
      // section listed.
      var paramNamsMap = new Dictionary<string, ParameterBase>();
      foreach (var item in parameterBases) {
        paramNamsMap[ToParamMetaName(item.NameId())] = item;
      }

      var localParameters = new Dictionary<string, ParameterBase>();
      // Each meta not listed in any section becomes a Local-scope parameter, so every loaded meta
      // yields a parameter.
      foreach (var param in _paramMetaNameMap.Keys) {
        if (!paramNamsMap.ContainsKey(param) && !localParameters.ContainsKey(param)) {
          var meta = _paramMetaNameMap[param];
          var metaBase = meta.CreateParameter();
          metaBase.Name = ToParamName(meta.Name);
          ((IModeParameter)metaBase).Scope = ParameterScopeEnum.Local;
          parameterBases.Add(metaBase);

          localParameters[metaBase.Name] = metaBase;
        }
      }

      // Sorts case-insensitively by name, then moves UI parameters to the front in UI order.
      parameterBases.Sort((left, right) => String.Compare(left.Name, right.Name, StringComparison.OrdinalIgnoreCase));
      PushUiParametersInFront(parameterBases);
      return parameterBases;
    }

    /// <summary>
    /// Returns the meta name unchanged when _useParamNameInEtc is set; otherwise converts it to the
    /// enum and back to its description, so both spellings give one name.
    /// </summary>
    internal static string ToParamName(string paramMetaName)
    {
      return _useParamNameInEtc ? paramMetaName : VName.ToDesc(VName.ToEnum(paramMetaName));
    }

    static string ToParamMetaName(RecordParams paramName)
    {
      // With _useParamNameInEtc set the key is the description; otherwise it is the enum's
      // integer, for example a value of 42 gives the key "42".
      return _useParamNameInEtc ? VName.ToDesc(paramName) : ((int)paramName).ToString(CultureInfo.InvariantCulture);
    }


    /// <summary>
    /// Walks the UI list backwards and moves each found parameter to index 0, so the UI order ends
    /// up at the front. For UI [A,B] and list [X,A,Y,B], B first gives [B,X,A,Y], then A gives
    /// [A,B,X,Y]. Index 0 needs no move, and -1 means not present.
    /// </summary>
    void PushUiParametersInFront(RecordNamedList<ParameterBase> parameters)
    {
      for (int uiIndex = _uiParameters.Count - 1; uiIndex >= 0; uiIndex--) {
        var paramName = _uiParameters[uiIndex].ParamId;
        var index = parameters.FindIndex(param => param.Name == paramName);
        if (index > 0) {
          var param = parameters[index];
          parameters.Remove(param);
          parameters.Insert(0, param);
        }
      }
    }

    /// <summary>
    /// An unknown name logs a warning and returns the shared DummyParam instead of null.
    /// </summary>
    public ParameterMeta GetParameterMeta(RecordParams parameterName)
    {
      if (!_paramMetaNameMap.TryGetValue(ToParamMetaName(parameterName), out var meta)) {
        Logger.WriteLineWarning("ModeMeta:{0}, parameter meta {1} does not exist", Name, parameterName);
        meta = DummyParam;
      }

      return meta;
    }


    public static IMode CreateMode(ModeMeta meta, IVisual visual)
    {
      IMode mode = null;
      var func = CreateModeHandle;

      if (func != null) {
        mode = func(meta, visual);
      }
      return mode;
    }

    public IReadableList<RecordParams> GetParameterNames(ParameterScopeEnum parameterScope)
    {
      var sectionName = GetSectionName(parameterScope);
      return GetParameterNames(sectionName);
    }

    /// <summary>
    /// An unknown section name yields an empty list, never null. Each raw name is converted to its
    /// enum through VName.
    /// </summary>
    public IReadableList<RecordParams> GetParameterNames(string sectionName)
    {
      NotificationList<string> sectionParams = null;
      if (!_sections.TryGetValue(sectionName, out sectionParams)) {
        sectionParams = new NotificationList<string>();
      }
      var parameters = new NotificationList<RecordParams>();
      foreach (string param in sectionParams) {
        parameters.Add(VName.ToEnum(param));
      }

      return parameters;
    }

    /// <summary>
    /// Reads each element group of the mode XML into its field. Most entries that fail to parse are
    /// logged and skipped one by one. An Extension element missing its name attribute or a missing
    /// ParameterSections element raises out of the method instead.
    /// </summary>
    void LoadModeMeta(Stream inputStream)
    {
      using (var reader = new StreamReader(inputStream)) {
        var document = new XmlDocument();
        // With no resolver, the document loads without fetching external DTDs or entities.
        document.XmlResolver = null;
        document.Load(reader);

        var root = document.DocumentElement;

        var sectionsNodes = root.SelectNodes("./Sections/Section");
        if (sectionsNodes != null) {
          foreach (XmlNode node in sectionsNodes) {
            try {
              string sectionName = node.SelectSingleNode("@name").Value;
              var sectionParams = new NotificationList<string>(TokenHelper.FromString(node.InnerText));
              // A repeated section name replaces the earlier list. A Section element without a
              // name attribute throws and is logged, and that section is skipped.
              _sections[sectionName] = sectionParams;
            }
            catch (Exception ex) {
              Logger.WriteLineError("{0}", ex);
            }
          }
        }

        var uiParameterNodes = root.SelectNodes("./UIParameters/UIParam");
        if (uiParameterNodes != null) {
          foreach (XmlNode node in uiParameterNodes) {
            try {
              // A UIParam without a key attribute throws at the next line, and the whole entry is
              // dropped by the catch.
              XmlAttribute attribute = node.Attributes["key"];
              string key = attribute.Value;

              // Defaults for every optional attribute; any attribute left out keeps these values.
              string unit = null;
              float multiplay = 1f;
              float baseValue = 0f;
              bool index = false;
              bool displayEnabled = true;
              bool percentOfIndex = false;
              bool reverseOrder = false;
              int precision = 1;
              string info = null;
              bool isCyclic = true;
              var shortcutName = string.Empty;
              float accFactor = 1.0f;
              var accIntervals = 0;
              var isDelayUpload = false;
              var ignoreInParamTool = false;
              var otvfSensitive = false;

              attribute = node.Attributes["unit"];
              if (attribute != null) unit = attribute.Value;

              attribute = node.Attributes["baseValue"];
              if (attribute != null) {
                // Decimals are read with a dot whatever the culture. Any parse failure drops the
                // whole UIParam through the catch below.
                baseValue = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
              }

              attribute = node.Attributes["isIndex"];
              if (attribute != null) {
                // Flags like this are on only for the integer text "1"; any other integer turns
                // them off, and non-integer text drops the entry.
                index = int.Parse(attribute.Value) == 1;
              }

              attribute = node.Attributes["percentOfIndex"];
              if (attribute != null) {
                percentOfIndex = int.Parse(attribute.Value) == 1;
              }

              attribute = node.Attributes["multiplay"];
              if (attribute != null) {
                multiplay = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
              }

              attribute = node.Attributes["displayEnabled"];
              if (attribute != null) {
                displayEnabled = int.Parse(attribute.Value) == 1;
              }

              attribute = node.Attributes["reverseOrder"];
              if (attribute != null) {
                reverseOrder = int.Parse(attribute.Value) == 1;
              }

              attribute = node.Attributes["isCyclic"];
              if (attribute != null) {
                isCyclic = int.Parse(attribute.Value) == 1;
              }

              attribute = node.Attributes["precision"];
              if (attribute != null) {
                precision = int.Parse(attribute.Value);
              }

              attribute = node.Attributes["info"];
              if (attribute != null) {
                info = attribute.Value;
              }

              attribute = node.Attributes["short"];
              if (attribute != null) {
                shortcutName = attribute.Value;
              }

              attribute = node.Attributes["accFactor"];
              if (attribute != null)
              {
                accFactor = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
              }

              attribute = node.Attributes["accIntervals"];
              if (attribute != null)
              {
                accIntervals = int.Parse(attribute.Value);
              }

              attribute = node.Attributes["isDelayUpload"];
              if (attribute != null) {
                isDelayUpload = int.Parse(attribute.Value) == 1;
              }

              attribute = node.Attributes["IgnoreInParamTool"];
              if (attribute != null) {
                // This flag and otvfSensitive are parsed as "true" or "false", unlike the integer
                // flags above.
                ignoreInParamTool = bool.Parse(attribute.Value);
              }

              attribute = node.Attributes["otvfSensitive"];
              if (attribute != null) {
                otvfSensitive = bool.Parse(attribute.Value);
              }

              // ParamId goes through ToParamName so it matches the Name of parameters built by
              // CreateParameters, which PushUiParametersInFront compares against.
              var uiMeta = new UIParamMeta() {
                Index = index,
                Key = key,
                Multiplay = multiplay,
                BaseValue = baseValue,
                PercentOfIndex = percentOfIndex,
                ParamId = ToParamName(node.InnerText),
                Unit = unit,
                DisplayEnabled = displayEnabled,
                ReverseOrder = reverseOrder,
                IsCyclic = isCyclic,
                Precision = precision,
                Info = info,
                ShortcutName = shortcutName,
                AccFactor = accFactor,
                AccIntervals = accIntervals,
                IgnoreInParamTool = ignoreInParamTool,
                OtvfSensitive = otvfSensitive
              };

              // The delay-upload flag from the XML is applied only when the product specification
              // allows it; otherwise the meta keeps its own default.
              var allowing = ResourceManager.GetValue("Product-GeneralSpecification", "AllowDelayUploadParameter", false);
              if (allowing)
              {
                uiMeta.IsDelayUpload = isDelayUpload;
              }

              _uiParameters.Add(uiMeta);
            }
            catch (Exception) {
              Logger.WriteLineError("Invalid UIParam definition:" + node);
            }
          }
        }

        // A missing element keeps the empty list, so the info-window builders return empty lists.
        var infoWindowParametersNode = root.SelectSingleNode(".//InfoWindowParameters");
        if (infoWindowParametersNode != null) {
          _infoWindowParameterNames = TokenHelper.FromString(infoWindowParametersNode.InnerText);
        }

        var simpleInfoWindowParametersNode = root.SelectSingleNode(".//SimpleInfoWindowParameters");
        if (simpleInfoWindowParametersNode != null) {
          _infoWindowSimpleParameterNames = TokenHelper.FromString(simpleInfoWindowParametersNode.InnerText);
        }

        var processorNodes = root.SelectNodes(".//Processors/Processor");
        if (processorNodes != null) {
          foreach (XmlNode node in processorNodes) {
            try {
              // All three attributes are required; a missing one throws, and the processor is
              // skipped by the catch.
              string name = node.Attributes["parameter"].Value;
              string type = node.Attributes["type"].Value;
              string assembly = node.Attributes["assembly"].Value;

              var processorMeta = new ProcessorMeta() {
                Name = name,
                Type = type,
                Assembly = assembly
              };
              _processorMetas.Add(processorMeta);
            }
            catch (Exception ex) {
              Logger.WriteLineError("{0}", ex);
            }
          }
        }

        var path = "./ParameterExtension/Extension";
        var extensionNodes = root.SelectNodes(path);

        // The XML lists parameters per extension; this loop turns it around into extensions per
        // parameter, adding each extension name once per time it is listed.
        foreach (XmlNode node in extensionNodes) {
          var extensionName = node.Attributes["name"].Value;
          var parameters = new List<string>(TokenHelper.FromString(node.InnerText));
          foreach (var parameter in parameters) {
            ParameterExtension parameterExtension = null;
            if (!_parameterExtensions.TryGetValue(parameter, out parameterExtension)) {
              parameterExtension = new ParameterExtension(parameter);
              _parameterExtensions[parameter] = parameterExtension;
            }

            parameterExtension.AppendExtension(extensionName);
          }
        }
        var modeParameterSectionNode = root.SelectSingleNode("//ParameterSections");
        // ParameterSections must be present, since its node is read without a null check.
        _modeParameterSections = TokenHelper.FromString(modeParameterSectionNode.InnerText);
      }
    }

    /// <summary>
    ///   Exists the specified section.
    /// </summary>
    /// <param name="section"> The section. </param>
    /// <param name="parameterMetaName"> The parameter. </param>
    /// <returns> </returns>
    bool Exist(string section, string parameterMetaName)
    {
      NotificationList<string> sectionParams = null;
      if (_sections.TryGetValue(section, out sectionParams)) {
        if (sectionParams.Exists(item => item == parameterMetaName)) {
          return true;
        }
      }

      return false;
    }

    public ParamMetaSection GetSection(string sectionName)
    {
      // Returns the first merged section with that name, or null before LoadMeta or when absent.
      return _parameterMetaSections.FirstOrDefault(x => x.Name == sectionName);
    }


    /// <summary>
    /// Exposes the live map itself, so changes made through it are seen by every lookup in this
    /// class.
    /// </summary>
    internal Dictionary<string, ParameterMeta> ParamMetaNameMap
    {
      get { return _paramMetaNameMap; }
    }

    /// <summary>
    /// False when the parameter has no extensions at all.
    /// </summary>
    public bool ContainsExtension(ParameterBase parameter, string extensionName)
    {
      ParameterExtension extension = null;
      if (!_parameterExtensions.TryGetValue(ToParamMetaName(parameter.NameId()), out extension)) {
        return false;
      }

      return extension.Contains(extensionName);
    }

    /// <summary>
    /// An empty name list or a parameter without extensions gives false.
    /// </summary>
    public bool ContainsAnyExtension(ParameterBase parameter, params string[] extensionNames)
    {
      ParameterExtension extension = null;
      if (_parameterExtensions.TryGetValue(ToParamMetaName(parameter.NameId()), out extension)) {
        foreach (string extensionName in extensionNames) {
          if (extension.Contains(extensionName)) return true;
        }
      }

      return false;
    }

    /// <summary>
    /// A parameter without extensions gives false, while an empty name list gives true for one that
    /// has any.
    /// </summary>
    public bool ContainsAllExtension(ParameterBase parameter, params string[] extensionNames)
    {
      ParameterExtension extension = null;
      if (!_parameterExtensions.TryGetValue(ToParamMetaName(parameter.NameId()), out extension)) {
        return false;
      }

      foreach (string extensionName in extensionNames) {
        if (!extension.Contains(extensionName)) return false;
      }

      return true;
    }
  }
}
