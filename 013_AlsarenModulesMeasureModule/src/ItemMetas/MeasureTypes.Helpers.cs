/*
 * Builds and registers the measurement base types for the partial MeasureTypes class, and turns
 * each one into a tree of MeasureMetaSection prototypes: an item section holding a calculator
 * section, which in turn holds output and formula sections, each with string attributes.
 * CreateBaseType adds every type to _baseTypes and rejects duplicate ids, and
 * UpdateOptionalBaseTypes then moves types whose product feature is switched off in the app
 * settings into _disabledBaseTypes. Lookups in TryParseBaseType see only active types unless a
 * saved result is being restored, while CreateBaseTypeMetas builds prototypes for both active and
 * disabled types. InitializeDefaultUnits supplies the unit attribute written on output sections.
 * MeasureParamConverters maps RepetitionType to and from its text form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Measure;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    public static partial class MeasureTypes
    {
        #region 静态构造函数

        #region baseType构造
        /// <summary>
        /// 创建BaseType
        /// </summary>
        /// <typeparam name="T"> 计算器类型 </typeparam>
        /// <param name="id"> Id </param>
        /// <param name="calculator"> 计算器 </param>
        /// <param name="isMultiMethod"> 是是否是多方法Type </param>
        /// <param name="metaCreator"> 参数元数据构建器 </param>
        /// <param name="modes"> 支持的模式 </param>
        /// <returns> 构建好的<see cref="BaseType" /> </returns>
        private static BaseType CreateBaseType<T>(string id, T calculator, bool isMultiMethod = false,
            System.Func<BaseType, MeasureMetaSection> metaCreator = null, params ModeTypeEnum[] modes) where T : class, ICalculator, ISupportedFormulars, ISupportedOutputs
        {
            // With no calculator the type gets exactly one output named after itself, e.g.
            // CreateBaseType("Distance", null) gives outputs ["Distance"] and no formulas; a
            // calculator supplies its own output keys and formulas instead.
            var outputs = calculator != null ? calculator.SupportedOutputKeys : new[] { id };
            var formulars = calculator != null ? calculator.SupportedFormulars : null;

            // Registration and the duplicate check happen in the non-generic overload, so both
            // overloads follow the same rules.
            return CreateBaseType(id, outputs, formulars, isMultiMethod, metaCreator, modes);
        }

        /// <summary>
        /// 创建BaseType
        /// </summary>
        /// <param name="id"> Id </param>
        /// <param name="outputs">输出集合</param>
        /// <param name="formulars"> 公式集合 </param>
        /// <param name="isMultiMethod"> 是是否是多方法Type </param>
        /// <param name="metaCreator"> 参数元数据构建器 </param>
        /// <param name="modes"> 支持的模式 </param>
        /// <returns> 构建好的<see cref="BaseType" /> </returns>
        private static BaseType CreateBaseType(string id, string[] outputs = null, string[] formulars = null, bool isMultiMethod = false,
            System.Func<BaseType, MeasureMetaSection> metaCreator = null, params ModeTypeEnum[] modes)
        {
            // A null creator falls back to DefaultBaseTypeCreator, so every BaseType carries a
            // usable meta creator.
            metaCreator = metaCreator ?? DefaultBaseTypeCreator;
            // The object is built before the duplicate check; when the id is already taken it is
            // thrown away and the registry stays unchanged.
            var baseType = new BaseType(id, outputs, formulars, modes, isMultiMethod, metaCreator);

            // Base type ids must be unique across all registrations; a second CreateBaseType with
            // the same id throws instead of replacing the first one.
            if (_baseTypes.ContainsKey(id)) throw new Exception(String.Format("BaseType:{0} exists!",id));

            // Only types added here can be found by TryParseBaseType or get a prototype from
            // CreateBaseTypeMetas.
            _baseTypes.Add(baseType);
            return baseType;
        }
        #endregion

        #region 初始化可选的BaseType
        /// <summary>
        /// 更新可选的BaseType
        /// </summary>
        private static void UpdateOptionalBaseTypes()
        {
            // Each feature below is read from this settings section with a fallback of "0", so a
            // missing key counts as switched off. Only the exact string "1" enables a feature;
            // values such as "true" or " 1" disable it.
            var featureKey = "Product-OptionalFeatures";
            //若无AutoIMT可选配置
            if ("1" != ResourceManager.AppSettings(featureKey, "Auto IMT", "0"))
            {
                // One switch controls both the single and the bilateral variant.
                _disabledBaseTypes.Add(AutoIMT);
                _disabledBaseTypes.Add(AutoIMTBilateral);
            }
            //若无AutoNT可选配置
            if ("1" != ResourceManager.AppSettings(featureKey, "Auto NT", "0"))
            {
                _disabledBaseTypes.Add(AutoNT);
            }
            //若无弹性成像可选配置
            if ("1" != ResourceManager.AppSettings(featureKey, "Elastic imaging", "0"))
            {
                _disabledBaseTypes.Add(Strain);
                _disabledBaseTypes.Add(StrainRatio);
            }
            //若无AutoOB可选配置
            if ("1" != ResourceManager.AppSettings(featureKey, "Auto OB", "0"))
            {
                _disabledBaseTypes.Add(AutoOBDistance);
                _disabledBaseTypes.Add(AutoPerimeter);
            }
            //若无AutoBladder可选配置
            if ("1" != ResourceManager.AppSettings(featureKey, "Auto Bladder", "0"))
            {
                _disabledBaseTypes.Add(AutoBladder);
            }
            //若无CF Velocity Profile可选配置
            if ("1" != ResourceManager.AppSettings(featureKey, "CF Velocity Profile", "0"))
            {
                // One switch covers all three velocity-profile base types.
                _disabledBaseTypes.Add(FlowVelocity);
                _disabledBaseTypes.Add(FlowVelocityProfile);
                _disabledBaseTypes.Add(CFVP);
            }
            //若无EF可选配置
            if ("1" != ResourceManager.AppSettings(featureKey, "Auto EF", "0"))
            {
                _disabledBaseTypes.Add(SimpsonAutoTrace);
            }

            // Removal runs only after every switch has been read, so this must be called after all
            // the listed base types are registered. Disabled types stay in _disabledBaseTypes, so
            // saved results and prototypes can still reach them.
            foreach (var baseType in _disabledBaseTypes)
                _baseTypes.Remove(baseType);
        }
        #endregion

        #region 设置默认测量单位
        /// <summary>
        /// 设置默认测量单位
        /// </summary>
        /// <returns>输出键与默认单位</returns>
        private static Dictionary<string, Unit> InitializeDefaultUnits()
        {
            // Keys are matched exactly and case-sensitively against output ids by GetDefaultUnit.
            // The collection initializer calls Add, so a repeated key would throw when this runs.
            // Outputs not listed here get no unit attribute.
            return new Dictionary<string, Unit>
                       {
                           { "HC", Unit.mm },//out
                           { "BPD", Unit.mm },//out
                           { "AC", Unit.mm },//out
                           { "FL", Unit.mm },//out
                           { "TTD", Unit.mm },//out
                           { "FTA", Unit.cm2 },
                           { "APTD", Unit.mm },
                           { "THD", Unit.mm },
                           { "OFD", Unit.mm },
                           { "APAD", Unit.mm },//out
                           { "TAD", Unit.mm },//out
                           { "AxT", Unit.cm2 },//out
                           { "SL", Unit.mm },//out
                           { "TCD", Unit.mm },//out
                           { "AFI", Unit.mm },//out
                           { "Baseline", Unit.KHz },//out
                           { "Depth", Unit.mm },//out
                           { "Distance", Unit.mm },//out
                           { "Perimeter", Unit.mm },//out
                           { "Area", Unit.cm2 },//out
                           { "Volume", Unit.cm3 },//out
                           { "Angle", Unit.KHz },//out
                           { "%Stenosis", Unit.percent },//out
                           { "A/B Ratio", Unit.None },//out
                           { "Time", Unit.s }, // formular得,不可见
                           { "Timespan", Unit.s },
                           { "Velocity", Unit.cms },//out
                           { "HR", Unit.HR },//out
                           { "Acceleration", Unit.cms2 },//out
                           { "PS", Unit.cms },//out
                           { "ED", Unit.cms },//out
                           { "MD", Unit.cms },//out
                           { "TAMAX", Unit.cms },//out
                           { "TAMEAN", Unit.cms },//out
                           { "TAMIN", Unit.cms },//out
                           { "PI", Unit.None },//out
                           { "RI", Unit.None },//out
                           { "FLOW VOL", Unit.mlmin},
                           { "FLOW VOL(MAX)", Unit.mlmin },
                           { "Max PG", Unit.mmHg },
                           { "Mean PG", Unit.mmHg},
                           { "PG", Unit.mmHg },
                           { "Flow Area", Unit.cm2 },
                           { "Bladder", Unit.ml },
                           { "Bladder Vol.", Unit.ml },
                           { "Renal", Unit.mm },
                           { "Renal Vol.(L)", Unit.cm3},
                           { "Renal Vol.(R)", Unit.cm3 },
                           { "Prostate", Unit.cm3 },
                           { "BNR", Unit.mm }, { "BNS", Unit.mm }, { "BND", Unit.mm }, { "DWT", Unit.mm }, { "RUV", Unit.ml }, { "UTDMAX", Unit.cm }, { "RADMAX", Unit.cm },
                           { "Rectocele", Unit.None },
                           { "Levator Hiatus Stress", Unit.mm },
                           { "Prostate Volume", Unit.cm3 },
                           { "PSAD", Unit.UnitMlSqcm },
                           { "PSA", Unit.ngml },
                           { "PPSA", Unit.None },
                           { "PPSA Coefficient", Unit.None },
                           { "LV Study", Unit.None },
                           { "BSA", Unit.m2 },
                           { "EDV", Unit.cm3 },
                           { "ESV", Unit.cm3 },
                           { "SI", Unit.mlm2 },
                           { "SV", Unit.ml },
                           { "EF", Unit.percent },
                           { "CO", Unit.Lmin },
                           { "CI", Unit.Lminm2 },
                           { "IVSd", Unit.mm },
                           { "LVIDd", Unit.mm },
                           { "LVPWd", Unit.mm },
                           { "IVSs", Unit.mm },
                           { "LVIDs", Unit.mm },
                           { "LVPWs", Unit.mm },
                           { "LVEDV", Unit.ml },
                           { "LVESV", Unit.ml },
                           { "LVIDd Index", Unit.None },
                           { "LVd Mass", Unit.g },
                           { "LVd Mass Index", Unit.None },
                           { "LVd Mass(ASE)", Unit.g },
                           { "LVd Mass Index(ASE)", Unit.None },
                           { "LVIDs Index", Unit.None },
                           { "LVs Mass", Unit.g },
                           { "LVs Mass Index", Unit.None },
                           { "LVs Mass(ASE)", Unit.g },
                           { "LVs Mass Index(ASE)", Unit.None },
                           { "%FS", Unit.percent },
                           { "%IVS", Unit.percent },
                           { "%LVPW", Unit.percent },
                           { "RWT", Unit.mm },
                           { "LVET", Unit.s },
                           { "MVcf", Unit.msec },
                           { "Strain", Unit.percent },
                           { "Tei Index", Unit.None },
                           { "VTI", Unit.mm },
                           { "VTI(Mean)", Unit.mm },
                           { "Peak PG", Unit.mmHg },
                           { "Ti Env", Unit.s },
                           { "MMPG", Unit.mmHg },
                           { "MPG", Unit.mmHg },
                           { "Vmax", Unit.cms },
                           { "AT", Unit.s },
                           { "Angle α", Unit.KHz },
                           { "Angle β", Unit.KHz },
                           { "Slope", Unit.cms },
                           { "DT", Unit.s },
                           { "Avg", Unit.mm }
                       };
        }

        /// <summary>
        /// 取得对应输出的默认测量单位
        /// </summary>
        /// <param name="outputId"> 输出Id </param>
        /// <returns> 默认测量单位 </returns>
        private static Unit GetDefaultUnit(string outputId)
        {
            Unit outDefaultUnit;
            // A null or empty id, an unset _units table, or an id missing from the table all end
            // in Unit.None. InitializeCalculatorSection treats Unit.None as "write no unit".
            if(!string.IsNullOrEmpty(outputId) && _units != null && _units.TryGetValue(outputId, out outDefaultUnit))
            {
                return outDefaultUnit;
            }

            return Unit.None;
        }
        #endregion
        #endregion

        #region public interfaces methods

        /// <summary>
        /// 根据id尝试返回测量项目基本类型
        /// </summary>
        /// <param name="id"> 测量项目基本类型Id </param>
        /// <param name="forResultDeserialize"> 是否用于报告中反序列化恢复 </param>
        /// <returns> 测量项目基本类型 </returns>
        public static BaseType TryParseBaseType(string id, bool forResultDeserialize = false)
        {
            // Active types are always searched first, so a disabled type can be returned only when
            // nothing active has that id.
            var baseType = _baseTypes.TryGetItem(id);
            // Disabled types are searched only when a stored result is being restored. This lets a
            // report that used a feature now switched off still be read back, while new
            // measurements cannot pick that type.
            if(baseType == null && forResultDeserialize)
            {
                baseType = _disabledBaseTypes.TryGetItem(id);
            }

            return baseType;
        }
        #endregion

        /// <summary>
        /// 创建测量项目原型
        /// </summary>
        /// <returns> 测量项目<see cref="BaseType" />参数原型的MetaSection集合 </returns>
        internal static Dictionary<BaseType, MeasureMetaSection> CreateBaseTypeMetas()
        {
            var typeMetas = new Dictionary<BaseType, MeasureMetaSection>();
            // The list copies the active types and then appends the disabled ones, so prototypes
            // also exist for features that are switched off.
            var baseTypes = new List<BaseType>(_baseTypes);
            baseTypes.AddRange(_disabledBaseTypes);
            foreach (var baseType in baseTypes)
            {
                // The indexer assigns rather than adds, so a type present in both collections
                // overwrites its earlier entry instead of throwing.
                typeMetas[baseType] = baseType.CreateMetaSection();
            }

            return typeMetas;
        }


        #region private helper methods
        /// <summary>
        /// 默认基础项参数设置器
        /// </summary>
        /// <param name="baseType"> 基础项 </param>
        /// <returns> 基础项参数原型 </returns>
        private static MeasureMetaSection DefaultBaseTypeCreator(BaseType baseType)
        {
            // All defaults are used: the item section is named after the base type's Id, and
            // because no item id is given, the calculator section is filled with every output and
            // formula of the type.
            return CreateItemMetaSectionFull(baseType);
        }

        /// <summary>
        /// 构建可配置的参数
        /// </summary>
        /// <param name="argumentId"> 参数Id </param>
        /// <param name="value"> 参数值 </param>
        /// <param name="meta"> 参数类型(参考:MeasureParam.Arg开头) </param>
        /// <returns> 参数键值对 </returns>
        private static IEnumerable<KeyValuePair<string, string>> CreateConfigurableArg(string argumentId, string value, string meta)
        {
            // The meta entry's key is the argument id followed by MeasureParam.ArgMetaPostfixKey,
            // so a reader can pair each value with its description by appending that postfix.
            var metaKey = string.Format("{0}{1}", argumentId, MeasureParam.ArgMetaPostfixKey);
            return new[]
                       {
                           new KeyValuePair<string, string>(argumentId, value),
                           new KeyValuePair<string, string>(metaKey, meta),
                       };
        }

        /// <summary>
        /// 构建可选的参数
        /// </summary>
        /// <param name="argumentId"> 参数Id </param>
        /// <param name="availables"> 可选的参数集合 </param>
        /// <returns> 可选的参数 </returns>
        private static KeyValuePair<string, string> CreateAvailableArg(string argumentId, params string[] availables)
        {
            // A null array yields an empty value string rather than a null one.
            var availablesArg = string.Empty;
            if (availables != null)
            {
                foreach (var available in availables)
                {
                    // Names are joined with ';', e.g. ("A","B") gives "A;B". TrimEnd removes every
                    // trailing ';', so empty trailing entries vanish: ("A","") gives "A".
                    availablesArg += available + ";";
                }
                availablesArg = availablesArg.TrimEnd(new[] { ';' });
            }

            return new KeyValuePair<string, string>(argumentId, availablesArg);
        }

        /// <summary>
        /// 构建占位参数
        /// </summary>
        /// <param name="isEnabled"> 是否占位 </param>
        /// <returns> 占位参数 </returns>
        private static KeyValuePair<string, string> CreatePlaceHoldArg(bool isEnabled)
        {
            // The invariant culture makes the stored value "True" or "False" whatever the UI
            // culture is.
            return new KeyValuePair<string, string>(MeasureParam.PlaceholderKey, isEnabled.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }



        /// <summary>
        /// 构建测量单位参数
        /// </summary>
        /// <param name="unit"> 测量单位 </param>
        /// <returns> 测量单位参数 </returns>
        private static KeyValuePair<string, string> CreateUnitArgument(Unit unit)
        {
            // The unit is stored as its enum name, e.g. Unit.mm becomes "mm".
            return new KeyValuePair<string, string>(MeasureParam.UnitKey, unit.ToString());
        }


        /// <summary>
        /// 构建当前测量项条目参数原型
        /// </summary>
        /// <param name="baseType"> 测量项基类型 </param>
        /// <param name="itemId"> 测量项Id </param>
        /// <param name="description"> 项目描述 </param>
        /// <param name="isEnabled"> 是否是子项 </param>
        /// <param name="supportedMethods"> 支持的方法集合 </param>
        /// <param name="defaultMethod"> 默认的方法 </param>
        /// <param name="workingOutputs"> 当前计算的输出结果集(Key:输出Id） </param>
        /// <returns> 条目参数原型 </returns>
        private static MeasureMetaSection CreateItemMetaSection(BaseType baseType, string itemId = null, string description = null, bool isEnabled = false, List<MeasureMetaSection> supportedMethods = null, string defaultMethod = null, params string[] workingOutputs)
        {
            // Entries are gathered in a list and written onto the section later by
            // UpdateMetaSectionArgs. Because they are applied after the method entries that
            // CreateItemMetaSectionFull builds from the children, any entry here overrides those.
            var itemArguments = new List<KeyValuePair<string, string>>();
            if(!string.IsNullOrEmpty(description))
            {
                itemArguments.Add(new KeyValuePair<string, string>(MeasureParam.DescriptionKey, description));
            }


            #region 设置method参数
            // Method entries are written only for multi-method types; for other types
            // supportedMethods are still passed on as child sections but are not listed as
            // methods.
            if (baseType.IsMultiMethod)
            {
                //设置可选的方法集合
                if(supportedMethods!=null && supportedMethods.Count>0)
                {
                    var supportedMethodParam = string.Empty;
                    foreach(var supportedMethod in supportedMethods)
                    {
                        // Names are joined with ';'. The first child becomes the default only when
                        // the caller gave none, e.g. methods M1,M2 with no default give
                        // AvailableMethods "M1;M2" and WorkingMethod "M1".
                        supportedMethodParam += supportedMethod.Name + ";";
                        if(string.IsNullOrEmpty(defaultMethod))
                        {
                            defaultMethod = supportedMethod.Name;
                        }
                    }
                    supportedMethodParam = supportedMethodParam.TrimEnd(new[] {';'});
                    itemArguments.Add(new KeyValuePair<string, string>(MeasureParam.AvailableMethodsKey, supportedMethodParam));
                }
                
                //设置默认的方法
                if(!string.IsNullOrEmpty(defaultMethod))
                {
                    itemArguments.Add(new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey, defaultMethod));
                }
            }
            #endregion

            #region 设置输出结果集
            // This dictionary stays empty. UpdateCalculatorSection ignores an empty dictionary, so
            // no output sections come from it.
            Dictionary<string, List<KeyValuePair<string, string>>> outputsArguments = null;
            List<KeyValuePair<string, string>> calculatorArguments = null;
            if(workingOutputs != null && workingOutputs.Length > 0)
            {
                //空格作为测量占位项 占位项无输出结果集
                if (!workingOutputs.Contains(MeasureParam.PlaceholderKey))
                {
                    outputsArguments = new Dictionary<string, List<KeyValuePair<string, string>>>();
                    //设置默认输出
                    var defaultOutput = workingOutputs[0];
                    calculatorArguments = new List<KeyValuePair<string, string>>();
                    calculatorArguments.Add(new KeyValuePair<string, string>(MeasureParam.PrimaryOutputKey, defaultOutput));

                    //设置可选输出
                    calculatorArguments.Add(CreateAvailableArg(MeasureParam.OutputsKey, workingOutputs));
                }
            }
            #endregion

            // The calculator entries are passed on, so they override the defaults on the
            // calculator section; the supported methods are also passed as the item's child
            // sections.
            var itemSection = CreateItemMetaSectionFull(baseType, itemId, itemArguments, !isEnabled, calculatorArguments, outputsArguments, supportedMethods);
            return itemSection;
        }


        /// <summary>
        /// 构建完整的参数集合原型
        /// </summary>
        /// <param name="baseType"> 基础类型 </param>
        /// <param name="itemId"> 测量项Id </param>
        /// <param name="itemArguments"> 项目参数 </param>
        /// <param name="isEnabled"> 是否要创建默认计算器信息 </param>
        /// <param name="calculatorArguments"> 计算器参数(Key:参数Id; Value:参数默认值； 没提供值:等价于占位参数) </param>
        /// <param name="args"> 测量项目输出参数集合(Key:输出项Id; Value:输出项参数 ) </param>
        /// <param name="childSections"> 子项集合 </param>
        /// <returns> 完整的参数集合原型 </returns>
        private static MeasureMetaSection CreateItemMetaSectionFull(BaseType baseType, string itemId = null, List<KeyValuePair<string, string>> itemArguments = null, bool isEnabled = true, List<KeyValuePair<string, string>> calculatorArguments = null, Dictionary<string, List<KeyValuePair<string, string>>> args = null, List<MeasureMetaSection> childSections = null)
        {
            // The caller's flag is replaced here: calculator defaults are filled in only when no
            // item id is given, that is, for the base type's own prototype. Named items carry just
            // their override entries, and the full calculator definition stays in one place per
            // BaseType.
            isEnabled = string.IsNullOrEmpty(itemId);      //只针对第一个子项初始化计算器属性 其他的子项自动继续使用相同的打基类型
            // An unnamed section takes the base type's Id as its name.
            itemId = string.IsNullOrEmpty(itemId) ? baseType.Id : itemId;
            
            //构建条目Section
            var itemSection = new MeasureMetaSection(itemId, MeasureSectionType.Item);

            #region 设置method参数
            // This repeats the method-list logic of CreateItemMetaSection using the child
            // sections, so the first child always becomes the working method at this point.
            if (baseType.IsMultiMethod)
            {
                //设置可选的方法集合
                if (childSections != null && childSections.Count>0)
                {
                    var setArguments = new List<KeyValuePair<string, string>>();
                    var supportedMethodParam = string.Empty;
                    string defaultMethod = string.Empty;
                    foreach (var supportedMethod in childSections)
                    {
                        supportedMethodParam += supportedMethod.Name + ";";
                        if (string.IsNullOrEmpty(defaultMethod))
                        {
                            defaultMethod = supportedMethod.Name;
                        }
                    }
                    supportedMethodParam = supportedMethodParam.TrimEnd(new[] { ';' });
                    setArguments.Add(new KeyValuePair<string, string>(MeasureParam.AvailableMethodsKey, supportedMethodParam));

                    //设置默认的方法
                    if (!string.IsNullOrEmpty(defaultMethod))
                    {
                        setArguments.Add(new KeyValuePair<string, string>(MeasureParam.WorkingMethodKey, defaultMethod));
                    }

                    // These method entries are written before the item entries on the next step,
                    // so a WorkingMethod passed in itemArguments replaces the first-child default
                    // chosen here.
                    UpdateMetaSectionArgs(itemSection, setArguments);
                }
            }
            #endregion

            UpdateMetaSectionArgs(itemSection, itemArguments);      //设置条目参数

            #region 如果没有子项或整个计算器全隐藏(或置灰) 只构建条目section即可 否则添加计算器和输出Section
            // The base type id is always stamped on the item, even when no calculator section
            // follows.
            itemSection.Attributes[MeasureParam.BaseTypeKey] = baseType.Id;     //添加BaseType类型
            // A type with no outputs gets no calculator section at all, only the item section, its
            // entries and any children.
            if (baseType.AvaiableOutputs.Length > 0)     //有子项的构建计算器和输出Section
            {
                MeasureMetaSection calSection = null;
                // When defaults are skipped, calSection stays null and UpdateCalculatorSection
                // creates it only if there are entries to write; with neither, no calculator
                // section is added.
                if (isEnabled)     //默认计算器信息和公式 确保每个BaseType参数一致
                {
                    InitializeCalculatorSection(baseType, ref calSection);
                }
                UpdateCalculatorSection(ref calSection, calculatorArguments, args);
                if (calSection != null) itemSection.Add(calSection);
            }
            #endregion
            // Children are merged last, so a child with the same name and section type as an
            // existing section, e.g. the calculator, is merged into it instead of being added
            // twice.
            UpdateChildSections(itemSection, childSections);  //最后添加所有子项

            return itemSection;
        }

        /// <summary>
        /// 更新Section下面的参数
        /// </summary>
        /// <param name="section"> 参数集合的Section </param>
        /// <param name="args"> 参数集合 </param>
        /// <remarks> 主要用于设置条目和计算器参数 防止MetaSection的本身结构被篡改 </remarks>
        private static void UpdateMetaSectionArgs(MeasureMetaSection section, List<KeyValuePair<string, string>> args)
        {
            // Null or empty argument lists leave the section unchanged.
            if (section != null && args != null && args.Count > 0)
            {
                foreach (var arg in args)
                {
                    // Entries with an empty key are skipped. A later entry with the same key
                    // overwrites an earlier one, so the last value wins.
                    if (!string.IsNullOrEmpty(arg.Key))
                    {
                        section.Attributes[arg.Key] = arg.Value;
                    }
                }
            }
        }

        /// <summary>
        /// 更新子项参数section下面的子参数集合
        /// </summary>
        /// <param name="parent"> 父参数Section </param>
        /// <param name="childSections"> 子项集合 </param>
        /// <remarks>会自动合并同名同类型的section, 若没有则直接添加(浅拷贝) </remarks>
        private static void UpdateChildSections(MeasureMetaSection parent, List<MeasureMetaSection> childSections = null)
        {
            if (parent != null && childSections != null && childSections.Count > 0)
            {
                foreach (var childSection in childSections)
                {
                    //查找是否已经存在
                    var existedChild = parent.FirstOrDefault(x => (x.Name == childSection.Name && x.SectionType == childSection.SectionType));
                    if (existedChild == null)       //不存在则直接添加
                    {
                        // A section with no match is added as it is, along with any children it
                        // has.
                        parent.Add(childSection);
                    }
                    else        //已经存在 将该child下面的参数拷贝过来
                    {
                        foreach (var arg in childSection.Attributes)
                        {
                            // Attributes from the incoming section overwrite those of the same key
                            // on the existing one, and keys the incoming section lacks are kept.
                            existedChild.Attributes[arg.Key] = arg.Value;
                        }
                        //递归添加
                        UpdateChildSections(existedChild, childSection);
                    }
                }
            }
        }


        /// <summary>
        /// 初始化计算器Section
        /// </summary>
        /// <param name="baseType"> 基础项 </param>
        /// <param name="calSection"> 输出计算器Section(调用前置为null) </param>
        /// <remarks> 统一计算类型用 </remarks>
        private static void InitializeCalculatorSection(BaseType baseType, ref MeasureMetaSection calSection)
        {
            //创建计算器Section 输出/公式集合
            calSection = calSection ?? new MeasureMetaSection(MeasureParam.CalculatorKey, MeasureSectionType.Calculator);
            
            #region 添加计算器CalSection支持的输出集合
            var outputs = string.Empty;
            foreach (var outputId in baseType.AvaiableOutputs)
            {
                //保证输出唯一
                if (string.IsNullOrEmpty(outputId)) continue;
                // An output section is looked up by name and type so repeated calls reuse it; the
                // same id listed twice still appears twice in the joined Outputs string.
                var outputSection = calSection.FirstOrDefault(x => x.SectionType == MeasureSectionType.OutPut && x.Name == outputId);
                if (outputSection == null)
                {
                    outputSection = new MeasureMetaSection(outputId, MeasureSectionType.OutPut);
                    calSection.Add(outputSection);
                }

                // Only outputs listed in the default unit table get a unit attribute, e.g.
                // "Distance" gets "mm" while an unlisted output gets none.
                var defaultUnit = GetDefaultUnit(outputId);
                //添加默认测量单位
                if (defaultUnit != Unit.None) outputSection.Attributes[MeasureParam.UnitKey] = defaultUnit.ToString();
                outputs += outputId + ";";
            }

            //输出候选集
            outputs = outputs.TrimEnd(new[] { ';' });
            // Joined output ids, e.g. outputs Distance and Depth give "Distance;Depth".
            calSection.Attributes[MeasureParam.OutputsKey] = outputs;
            #endregion

            #region 添加计算器CalSection支持的计算公式集合
            // Types without formulas get no formula sections and no working formula attribute.
            if (baseType.AvaiableFormulars != null && baseType.AvaiableFormulars.Length>0)
            {
                foreach (var formularId in baseType.AvaiableFormulars)
                {
                    var forumlarSection = calSection.FirstOrDefault(x => x.SectionType == MeasureSectionType.Formular && x.Name == formularId);
                    if (forumlarSection == null)
                    {
                        forumlarSection = new MeasureMetaSection(formularId, MeasureSectionType.Formular);
                        calSection.Add(forumlarSection);
                    }
                }
                // The first formula listed becomes the working formula.
                var workingFormularId = baseType.AvaiableFormulars.FirstOrDefault();
                calSection.Attributes.Add(MeasureParam.WorkingFormularKey, workingFormularId);
            }
            #endregion
        }

        /// <summary>
        /// 更新计算器Section数据
        /// </summary>
        /// <param name="calSection"> 计算器Section(调用前是否初始化取决于传入的参数是否为空) </param>
        /// <param name="calculatorArguments"> 计算器参数(Key:参数Id; Value:参数默认值； 没提供值:等价于占位参数) </param>
        /// <param name="outputsArguments"> 测量项目输出参数集合(Key:输出项Id; Value:输出项参数 ) </param>
        private static void UpdateCalculatorSection(ref MeasureMetaSection calSection, List<KeyValuePair<string, string>> calculatorArguments = null, Dictionary<string, List<KeyValuePair<string, string>>> outputsArguments = null)
        {
            //更新计算器参数
            if (calculatorArguments != null && calculatorArguments.Count > 0)
            {
                // The section is created only when there is something to write, and the ref
                // parameter hands the new instance back to the caller, which adds it to the item
                // only if it is not null.
                calSection = calSection ?? new MeasureMetaSection(MeasureParam.CalculatorKey, MeasureSectionType.Calculator);
                UpdateMetaSectionArgs(calSection, calculatorArguments);
            }

            //更新测量输出
            if (outputsArguments != null && outputsArguments.Count > 0)
            {
                // Outputs alone can also cause the calculator section to be created.
                calSection = calSection ?? new MeasureMetaSection(MeasureParam.CalculatorKey, MeasureSectionType.Calculator);
                foreach (var kv in outputsArguments)
                {
                    var outputId = kv.Key;
                    var outputArguments = kv.Value;

                    // Entries with an empty output id or no arguments are skipped and create no
                    // output section.
                    if (!string.IsNullOrEmpty(outputId) && outputArguments != null && outputArguments.Count > 0)
                    {
                        // An output section made by InitializeCalculatorSection is reused, so
                        // arguments here, such as a unit key, override its defaults.
                        var outputSection = calSection.FirstOrDefault(x => x.SectionType == MeasureSectionType.OutPut && x.Name == outputId);
                        if (outputSection == null)
                        {
                            outputSection = new MeasureMetaSection(outputId, MeasureSectionType.OutPut);
                            calSection.Add(outputSection);
                        }

                        UpdateMetaSectionArgs(outputSection, outputArguments);
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// 测量项目参数转换器
    /// </summary>
    internal static class MeasureParamConverters
    {
        /// <summary>
        /// Any value outside the three cases is written as "Normal", which TryParse reads back as
        /// RepetitionType.Normal.
        /// </summary>
        public static string ConvertToString(RepetitionType repetition)
        {
            switch (repetition)
            {
                case RepetitionType.Normal:
                    return "Normal";
                case RepetitionType.NotRepeat:
                    return "NotRepeat";
                case RepetitionType.AlwaysRepeat:
                    return "AlwaysRepeat";
                default:
                    return "Normal";
            }
        }
        
        /// <summary>
        /// Matching ignores case, so "notrepeat" is accepted. Null or unknown text returns false
        /// and leaves value as Normal, so callers can use value even when parsing fails.
        /// </summary>
        public static bool TryParse(string args, out RepetitionType value)
        {
            value = RepetitionType.Normal;
            if (string.Equals(args, "Normal", StringComparison.OrdinalIgnoreCase))
            {
                value = RepetitionType.Normal;
                return true;
            }
            else if (string.Equals(args, "NotRepeat", StringComparison.OrdinalIgnoreCase))
            {
                value = RepetitionType.NotRepeat;
                return true;
            }
            else if (string.Equals(args, "AlwaysRepeat", StringComparison.OrdinalIgnoreCase))
            {
                value = RepetitionType.AlwaysRepeat;
                return true;
            }
            return false;
        }
    }
}
