/*
 * Builds a measure application's mode, folder, item and calculator meta by applying cached meta
 * sections in a fixed order of layers: Root, GlobalCategory, GlobalApp, FactoryDefault, then
 * UserDefined unless the "ParamsPresetMode" setting is on. Each layer flows down UpdateAppMeta,
 * UpdateModeMeta, UpdateFolderMeta and UpdateItemMeta/UpdateCalculatorMeta, which create missing
 * folders, items, outputs and params by name and hand the layer's priority to every parameter
 * update. The first new folder of a mode type is built from the Root application's general folder,
 * and its items are cached in _cachedBaseFolders so later new folders of that type are cloned from
 * them. Saving writes changed mode and folder params into the cached FactoryDefault or UserDefined
 * section, serializes it to an XML file and then synchronizes dirty params so their defaults take
 * the saved priority; resetting runs the same synchronization in cancel mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.SystemServices;
using Alsaren.Modules.MeasureModule.Applications;
using System.Windows;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.Measure;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    internal partial class MeasureAppMetas
    {
        #region Read Meta

        /// <summary>
        /// Layers are applied from lowest to highest priority, each passing its own
        /// DefinitionPriorityEnum value to the param updates, so which value wins is decided by the
        /// priority each value carries.
        /// </summary>
        public void LoadApplicationMeta(MeasureApplication measureApp, string probeName)
        {
            if (_cachedApplications.Contains(measureApp) || measureApp == null) return;

            using (new Performance("LoadApplicationMeta {0}", measureApp.Description))
            {
                MeasureMetaSection measureAppSection;

                // System default
                if (_cachedAppSections[DefinitionPriorityEnum.Root].TryGetValue(RootApp, out measureAppSection))
                {
                    // The Root layer uses the fixed key RootApp, so every application starts from
                    // the same system section.
                    UpdateAppMeta(measureApp, measureAppSection, DefinitionPriorityEnum.Root, probeName);
                }

                string appCategory = measureApp.Category;
                string appId = measureApp.Id;
                // By default the per-application key is built from the app's own category and id,
                // and the same key is used for both the FactoryDefault and UserDefined lookups
                // below.
                string userDefinedKey = string.Format(UserDefinedAppKey, appCategory, appId);

                // When ReferenceId names an entry in _predefinedProbeApplications, the two global
                // layers are looked up by the referenced application's category and id, and the
                // per-application key switches to ProbeAppKeyFormat. An unknown reference id
                // leaves the app's own category, id and key in place.
                if (!string.IsNullOrEmpty(measureApp.ReferenceId))
                {
                    ApplicationInfo referenceApp;
                    if (_predefinedProbeApplications.TryGetValue(measureApp.ReferenceId,out referenceApp))
                    {
                        // A null entry stored under the reference id is treated like a missing
                        // one, so no lookup values change.
                        if(referenceApp != null)
                        {
                            appCategory = referenceApp.CategoryName;
                            appId = referenceApp.Id;
                            userDefinedKey = string.Format(ProbeAppKeyFormat, measureApp.Probe, measureApp.Category,measureApp.Id);
                        }
                    }
                }

                // Global category
                if (_cachedAppSections[DefinitionPriorityEnum.GlobalCategory].TryGetValue(appCategory, out measureAppSection))
                {
                    UpdateAppMeta(measureApp, measureAppSection, DefinitionPriorityEnum.GlobalCategory, probeName);
                }

                // Global application
                if (_cachedAppSections[DefinitionPriorityEnum.GlobalApp].TryGetValue(appId, out measureAppSection))
                {
                    UpdateAppMeta(measureApp, measureAppSection, DefinitionPriorityEnum.GlobalApp, probeName);
                }

                // Factory default
                if (_cachedAppSections[DefinitionPriorityEnum.FactoryDefault].TryGetValue(userDefinedKey, out measureAppSection))
                {
                    string refId;
                    // A missing reference id attribute becomes an empty string, and the section is
                    // applied only when it equals the app's ReferenceId exactly. For example, a
                    // section saved with reference id "A" is skipped for an app whose ReferenceId
                    // is "B".
                    measureAppSection.Attributes.TryGetValue(MeasureMetaSection.AppRefIdKey, out refId);
                    refId = refId ?? string.Empty;

                    if(string.Equals(measureApp.ReferenceId,refId))                   
                        UpdateAppMeta(measureApp, measureAppSection, DefinitionPriorityEnum.FactoryDefault, probeName);
                }

                #region Paramters Preset Mode

                var systemSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
                // A missing setting, or one that is not a BoolParameter, counts as preset mode
                // off.
                var paramsPresetMode = systemSetting.Parameters.TryGetItem("ParamsPresetMode") as BoolParameter;
                bool presetMode = paramsPresetMode != null && paramsPresetMode.Value;

                // With preset mode on, the UserDefined layer is skipped, so the app shows values
                // up to FactoryDefault; SaveMeasureAppMetas then writes into the FactoryDefault
                // layer instead.
                if (!presetMode)
                {
                    // User defined
                    if (_cachedAppSections[DefinitionPriorityEnum.UserDefined].TryGetValue(userDefinedKey, out measureAppSection))
                    {
                        string refId;
                        // The same reference id filter as for the factory layer keeps a user
                        // section from applying to an app with a different ReferenceId.
                        measureAppSection.Attributes.TryGetValue(MeasureMetaSection.AppRefIdKey, out refId);
                        refId = refId ?? string.Empty;

                        if (string.Equals(measureApp.ReferenceId, refId))    
                            UpdateAppMeta(measureApp, measureAppSection, DefinitionPriorityEnum.UserDefined, probeName);
                    }
                }
                #endregion

                // With _isCacheMeasureApplication off, the set keeps only the application loaded
                // last, so only an immediate repeat load of that same instance is skipped.
                if (!_isCacheMeasureApplication)
                {
                    _cachedApplications.Clear();
                }

                _cachedApplications.Add(measureApp);
            }
        }

        public void ClearCachedApplications()
        {
            _cachedApplications.Clear();
        }

        /// <summary>
        /// Each child section of an application section is a mode matched by name against the app's
        /// existing modes. Modes are never created here; a section naming an unknown mode is logged
        /// and ignored.
        /// </summary>
        private void UpdateAppMeta(MeasureApplication measureApp, MeasureMetaSection section, DefinitionPriorityEnum priority, string probeName)
        {
            foreach (MeasureMetaSection modeSection in section)
            {
                MeasureMode modeMeta = measureApp.Modes.TryGetItem(modeSection.Name);

                if (modeMeta != null)
                {
                    UpdateModeMeta(modeMeta, modeSection, priority, probeName);
                }
                else
                {
                    Logger.WriteLineError("Can't find mode:{0}, igore update.", modeSection.Name);
                }
            }
        }

        private void UpdateModeMeta(MeasureMode modeMeta, MeasureMetaSection modeSection, DefinitionPriorityEnum priority, string microProbe)
        {
            // Folder creation, folder updates and the mode param updates at the end all run inside
            // the LockOnAvailableFoldersChanging scope.
            using (modeMeta.LockOnAvailableFoldersChanging())
            {
                foreach (MeasureMetaSection folderSection in modeSection)
                {
                    bool foldAppended = false;

                    // Get folder meta.
                    MeasureFolder folderMeta = modeMeta.AvailableFolders.TryGetItem(folderSection.Name);

                    // Unlike modes, a folder named in the section but absent from the mode is
                    // created with the current layer's priority and added at once.
                    if (folderMeta == null)
                    {
                        folderMeta = new MeasureFolder(folderSection.Name, modeMeta, priority);
                        modeMeta.AddFolder(folderMeta);

                        // *** is hack for base-folder mode (status_box, status_tmp, status_hr, odg_box, odg_tmp,odg_hr )
                        IList<ItemMeta> baseFolder;
                        if (_cachedBaseFolders.TryGetValue(modeMeta.ModeType, out baseFolder) && baseFolder != null)
                        {                            
                            List<ItemMeta> cloned = baseFolder.Select(availableItemMeta => availableItemMeta.Clone(true)).ToList();                           
                            folderMeta.AvailableItemMetas.AddRange(cloned);
                        }
                        else
                        {
                            // Update folder meta according to base folders.
                            MeasureMetaSection baseCategory;
                            // With no cached base items, the Root application's section for this
                            // mode type and its GeneralFolderKey folder supply the new folder's
                            // items. If any of those three lookups fails, foldAppended stays false
                            // and only the folder's own section is applied.
                            if (_cachedAppSections[DefinitionPriorityEnum.Root].TryGetValue(RootApp, out baseCategory))
                            {
                                MeasureMetaSection baseModeSection = baseCategory.FirstOrDefault(x => string.Equals(x.Name, modeMeta.ModeType.ToString()));
                                if (baseModeSection != null)
                                {
                                    MeasureMetaSection baseFolderSection = baseModeSection.FirstOrDefault(x => string.Equals(x.Name, GeneralFolderKey));
                                    if (baseFolderSection != null)
                                    {
                                        string baseModeType = MeasureModeTypes.GetModeTypeForUnit(modeMeta.ModeType);

                                        if (baseModeType != modeMeta.ModeType)
                                        {
                                            _cachedBaseFolders.TryGetValue(baseModeType, out baseFolder);
                                        }

                                        UpdateFolderMeta(folderMeta, baseFolderSection, priority, baseFolder);

                                        if (baseModeType == modeMeta.ModeType)
                                        {
                                            // UpdateBaseFolderMeta runs only for a mode type that
                                            // is its own base type, and it receives the probe name
                                            // passed down from LoadApplicationMeta.
                                            UpdateBaseFolderMeta(folderMeta.AvailableItemMetas, modeMeta.ModeType, microProbe);
                                        }

                                        _cachedBaseFolders[modeMeta.ModeType] = folderMeta.CloneItemMetas();
                                        foldAppended = true;
                                    }
                                }
                            }
                        }
                    }

                    if (!foldAppended)
                    {
                        // Update folder meta.
                        UpdateFolderMeta(folderMeta, folderSection, priority);
                    }
                }

                // Mode params take new defaults from section attributes of the same name.
                // Attributes that match no param are ignored, and no new mode params are created
                // here.
                foreach (MeasureParam param in modeMeta.Params)
                {
                    string value;
                    if (modeSection.Attributes.TryGetValue(param.Name, out value))
                    {
                        param.UpdateDefaultValue(value, priority, false);
                    }
                }
            }
        }

        /// <summary>
        /// Item sections are matched by name against the folder's items. When cachedBaseFolderItems
        /// is given, a cached base item of the same name is cloned and used as the starting point
        /// in place of the folder's item.
        /// </summary>
        private void UpdateFolderMeta(MeasureFolder folderMeta, MeasureMetaSection folderSection, DefinitionPriorityEnum priority, IList<ItemMeta> cachedBaseFolderItems = null)
        {
            using (folderMeta.AvailableItemMetas.LockOnCollectionChanged())
            {
                foreach (MeasureMetaSection itemSection in folderSection)
                {
                    ItemMeta itemMeta = folderMeta.AvailableItemMetas.TryGetItem(itemSection.Name);

                    // dynamicAdd is fixed before the clone substitution below. A cloned base item
                    // is therefore added only when the folder had no item of that name; otherwise
                    // the clone is updated and not stored in the folder.
                    bool dynamicAdd = (itemMeta == null);

                    if (cachedBaseFolderItems != null)
                    {
                        ItemMeta cachedBaseItem = cachedBaseFolderItems.FirstOrDefault(x => x.Name == itemSection.Name);
                        if (cachedBaseItem != null)
                        {
                            itemMeta = cachedBaseItem.Clone(true);
                        }
                    }

                    // Coming item meta is definition, include basetype definition and tradition definition.
                    UpdateItemMeta(ref itemMeta, itemSection, priority);

                    if (itemMeta != null)
                    {
                        MeasureParam prefix;
                        // The item's own prefix arg, if it has one, is pushed to the item and all
                        // of its descendants with the prefix's priority.
                        prefix = itemMeta.Args.TryGetItem(MeasureParam.PrefixKey);

                        UpdatePrefix(itemMeta, prefix);
                    }

                    if (dynamicAdd && itemMeta != null)
                    {
                        folderMeta.AvailableItemMetas.Add(itemMeta);
                    }
                }
            }       

            // Folder params follow the same rule as mode params: matching attributes only, and no
            // params are created.
            foreach (MeasureParam param in folderMeta.Params)
            {
                string value;
                if (folderSection.Attributes.TryGetValue(param.Name, out value))
                {
                    param.UpdateDefaultValue(value, priority, false);
                }
            }
        }

        /// <summary>
        /// itemMeta is passed by ref because a new ItemMeta may be created here and must reach the
        /// caller. newType stays null when the section has no BaseTypeKey attribute or when
        /// TryParseBaseType returns null.
        /// </summary>
        private void UpdateItemMeta(ref ItemMeta itemMeta, MeasureMetaSection itemSection, DefinitionPriorityEnum priority)
        {
            string measureType;
            BaseType newType = null;

            if (itemSection.Attributes.TryGetValue(MeasureParam.BaseTypeKey, out measureType))
            {
                newType = MeasureTypes.TryParseBaseType(measureType, false);
            }

            // A null item whose section names no base type stays null and the method returns, so
            // the caller adds nothing. With a base type, the new item is seeded from the cached
            // base-type meta via UpdateBaseType, or else by applying the base-type section
            // recursively at Root priority, and this section's own content is then applied on top.
            if (itemMeta == null)
            {
                //  Node name is itemMeta meta name, determine whether a measure item meta node.
                if (newType != null)
                {
                    itemMeta = new ItemMeta(itemSection.Name, newType, priority);

                    // item meta basetype changed, get measure item definition node, update item meta name.
                    ItemMeta baseTypeMeta;
                    if (_baseTypeMetas.TryGetValue(newType, out baseTypeMeta) && baseTypeMeta != null)
                    {
                        // update basetype item meta node.
                        itemMeta.UpdateBaseType(newType, priority, baseTypeMeta);
                    }
                    else
                    {
                        // update basetype item meta section.
                        MeasureMetaSection baseSection;
                        if (_baseTypeSections.TryGetValue(newType, out baseSection) && baseSection != null)
                        {
                            UpdateItemMeta(ref itemMeta, baseSection, DefinitionPriorityEnum.Root);
                        }
                    }
                }
                else
                {
                    return;
                }
            }
            else if (newType != null && newType != itemMeta.BaseType)
            {
                // item meta basetype changed, get measure item definition node, update item meta name.
                ItemMeta baseTypeMeta;
                if (_baseTypeMetas.TryGetValue(newType, out baseTypeMeta) && baseTypeMeta != null)
                {
                    // update basetype item meta node.
                    itemMeta.UpdateBaseType(newType, priority, baseTypeMeta);
                }
                else
                {
                    itemMeta.UpdateBaseType(newType, priority, null);

                    // update basetype item meta section.
                    MeasureMetaSection baseSection;
                    if (_baseTypeSections.TryGetValue(newType, out baseSection) && baseSection != null)
                    {
                        UpdateItemMeta(ref itemMeta, baseSection, DefinitionPriorityEnum.Root);
                    }
                }
            }
         
            // For child items traversal
            foreach (MeasureMetaSection subItemSection in itemSection)
            {
                // Child sections of type Item recurse with the same priority and are appended only
                // if newly created. Calculator sections merge into the item's existing Calculator,
                // and other section types are ignored.
                if (subItemSection.SectionType == MeasureSectionType.Item)
                {
                    ItemMeta subItem = itemMeta.ChildItems.TryGetItem(subItemSection.Name);

                    bool dynamicAdd = (subItem == null);

                    UpdateItemMeta(ref subItem, subItemSection, priority);

                    if (dynamicAdd && subItem != null)
                    {
                        itemMeta.ChildItems.Add(subItem);
                    }
                }
                else if (subItemSection.SectionType == MeasureSectionType.Calculator)
                {
                    CalculatorMeta calculatorMeta = itemMeta.Calculator;
                    UpdateCalculatorMeta(calculatorMeta, subItemSection, priority);
                }                
            }

            // For item meta attributes update
            foreach (KeyValuePair<string, string> keyValue in itemSection.Attributes)
            {
                string key = keyValue.Key;

                // BaseTypeKey was already handled above, so it is skipped; every other attribute
                // becomes or updates an item arg with this layer's priority.
                if (string.Equals(key, MeasureParam.BaseTypeKey)) continue;

                UpdateArg(itemMeta.Args, key, keyValue.Value, priority);
            }

            // When the section named no base type, the item's current base type decides whether
            // the multi-method step below runs.
            if (newType == null)
            {
                newType = itemMeta.BaseType;
            }

            // For multi-method items, the parent calculator's args are copied onto every child
            // calculator with their own priorities. Output args are copied only into outputs the
            // child already has, while a parent processor missing from the child is cloned in; for
            // example, a parent processor P absent from a child is added to that child as
            // P.Clone().
            if (newType.IsMultiMethod)
            {
                foreach (ItemMeta subItemMeta in itemMeta.ChildItems)
                {
                    CalculatorMeta calculatorMeta = subItemMeta.Calculator;

                    foreach (MeasureParam param in itemMeta.Calculator.Args)
                    {
                        UpdateArg(calculatorMeta.Args, param.Name, param.Value, param.Priority);
                    }

                    foreach (OutputItemMeta output in itemMeta.Calculator.AvailableOutputs)
                    {
                        OutputItemMeta subOutput = calculatorMeta.AvailableOutputs.TryGetItem(output.Name);
                        if (subOutput != null)
                        {
                            foreach (MeasureParam param in output.Args)
                            {
                                UpdateArg(subOutput.Args, param.Name, param.Value, param.Priority);
                            }
                        }
                    }

                    foreach (CalculatorProcessorMeta processor in itemMeta.Calculator.AvailableProcessors)
                    {
                        CalculatorProcessorMeta subProcessor = calculatorMeta.AvailableProcessors.TryGetItem(processor.Name);
                        if (subProcessor != null)
                        {
                            foreach (MeasureParam param in processor.Args)
                            {
                                UpdateArg(subProcessor.Args, param.Name, param.Value, param.Priority);
                            }
                        }
                        else
                        {
                            calculatorMeta.AvailableProcessors.Add(processor.Clone());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Child sections of type OutPut, Formular or Processor are each found by name or created
        /// and added, and their attributes are merged into the found or new object's args. The
        /// calculator section's own attributes are merged into the calculator args last.
        /// </summary>
        private void UpdateCalculatorMeta(CalculatorMeta calculatorMeta, MeasureMetaSection calculatorSection, DefinitionPriorityEnum priority)
        {
            foreach (MeasureMetaSection outputSection in calculatorSection)
            {
                if (outputSection.SectionType == MeasureSectionType.OutPut)
                {
                    OutputItemMeta outputMeta = calculatorMeta.AvailableOutputs.TryGetItem(outputSection.Name);
                    if (outputMeta == null)
                    {
                        outputMeta = new OutputItemMeta(outputSection.Name);
                        calculatorMeta.AvailableOutputs.Add(outputMeta);
                    }

                    foreach (KeyValuePair<string, string> keyValue in outputSection.Attributes)
                    {
                        MeasureParam param = outputMeta.Args.TryGetItem(keyValue.Key);
                        if (param != null)
                        {
                            // The unit arg keeps its current value when IsHigherPriority reports
                            // that its existing priority is higher than this layer's. Every other
                            // existing arg always receives the incoming value, and unknown keys
                            // are added as new args at this priority.
                            if (param.Name == MeasureParam.UnitKey)
                            {
                                if (!param.Priority.IsHigherPriority(priority))
                                    param.UpdateDefaultValue(keyValue.Value, priority, false);
                            }
                            else
                            {
                                param.UpdateDefaultValue(keyValue.Value, priority, false);
                            }
                        }
                        else
                        {
                            outputMeta.Args.Add(new MeasureParam(keyValue.Key, keyValue.Value, priority));
                        }
                    }
                }
                else if (outputSection.SectionType == MeasureSectionType.Formular)
                {
                    FormularMeta formularMeta = calculatorMeta.AvailableFormulars.TryGetItem(outputSection.Name);
                    if (formularMeta == null)
                    {
                        formularMeta = new FormularMeta(outputSection.Name);
                        calculatorMeta.AvailableFormulars.Add(formularMeta);
                    }

                    foreach (KeyValuePair<string, string> keyValue in outputSection.Attributes)
                    {
                        MeasureParam param = formularMeta.Args.TryGetItem(keyValue.Key);
                        if (param != null)
                        {
                            param.UpdateDefaultValue(keyValue.Value, priority, false);
                        }
                        else
                        {
                            formularMeta.Args.Add(new MeasureParam(keyValue.Key, keyValue.Value, priority));
                        }
                    }
                }
                else if (outputSection.SectionType == MeasureSectionType.Processor)
                {
                    CalculatorProcessorMeta processorMeta = calculatorMeta.AvailableProcessors.TryGetItem(outputSection.Name);
                    if (processorMeta == null)
                    {
                        processorMeta = new CalculatorProcessorMeta(outputSection.Name);
                        calculatorMeta.AvailableProcessors.Add(processorMeta);
                    }

                    foreach (KeyValuePair<string, string> keyValue in outputSection.Attributes)
                    {
                        MeasureParam param = processorMeta.Args.TryGetItem(keyValue.Key);
                        if (param != null)
                        {
                            param.UpdateDefaultValue(keyValue.Value, priority, false);
                        }
                        else
                        {
                            processorMeta.Args.Add(new MeasureParam(keyValue.Key, keyValue.Value, priority));
                        }
                    }
                }
            }

            foreach (KeyValuePair<string, string> keyValue in calculatorSection.Attributes)
            {
                MeasureParam param = calculatorMeta.Args.TryGetItem(keyValue.Key);
                if (param != null)
                {
                    param.UpdateDefaultValue(keyValue.Value, priority, false);
                }
                else
                {
                    calculatorMeta.Args.Add(new MeasureParam(keyValue.Key, keyValue.Value, priority));
                }
            }
        }

        /// <summary>
        /// Updates the named arg's default with the given priority, or adds a new arg when the list
        /// has no arg of that name.
        /// </summary>
        private static void UpdateArg(NamedList<MeasureParam> args, string name, string value, DefinitionPriorityEnum priority)
        {
            MeasureParam param = args.TryGetItem(name);
            if (param != null)
            {
                param.UpdateDefaultValue(value, priority, false);
            }
            else
            {
                args.Add(new MeasureParam(name, value, priority));
            }
        }

        /// <summary>
        /// Walks the item tree depth-first, giving each node the same prefix value and priority. A
        /// null item or null prefix stops the walk, and the start item also receives its own prefix
        /// again.
        /// </summary>
        private static void UpdatePrefix(ItemMeta item, MeasureParam parentPrefix)
        {
            if (item != null && parentPrefix != null)
            {
                UpdateArg(item.Args, MeasureParam.PrefixKey, parentPrefix.Value, parentPrefix.Priority);

                // For child items traversal
                foreach (ItemMeta child in item.ChildItems)
                {
                    UpdatePrefix(child, parentPrefix);
                }
            }
        }

        #endregion

        #region Save Meta

        /// <summary>
        /// Picks the target layer from preset mode, merges the app's changed mode and folder params
        /// into that layer's cached section, writes the section to a file only when something
        /// changed, and then synchronizes the live params. Returns true on every path, including
        /// after an exception has been logged.
        /// </summary>
        public bool SaveMeasureAppMetas(MeasureApplication measureApp)
        {
            bool updated = false;

            try
            {
                // *** switch preset mode, save to factorydefault or userdefined
                MeasureAppSections cachedMeasureAppSections = null;
                MeasureMetaSection measureAppSection = null;

                // *** is Hack, measure panel check factory
                var systemSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
                DefinitionPriorityEnum defPriority = DefinitionPriorityEnum.UserDefined;              

                var paramsPresetMode = systemSetting.Parameters.TryGetItem("ParamsPresetMode") as BoolParameter;
                if (paramsPresetMode != null && paramsPresetMode.Value)
                {
                    defPriority = DefinitionPriorityEnum.FactoryDefault;
                    // Preset mode on means edits are stored as factory defaults, which matches the
                    // loader skipping the UserDefined layer in that mode.
                    cachedMeasureAppSections = _cachedAppSections[DefinitionPriorityEnum.FactoryDefault];
                }
                else
                {
                    cachedMeasureAppSections = _cachedAppSections[DefinitionPriorityEnum.UserDefined];
                }

                // The key is built the same way as in LoadApplicationMeta, so the saved file and
                // the cache entry are found again under the same key on load.
                string sectionKey = string.Format(UserDefinedAppKey, measureApp.Category, measureApp.Id);
                ApplicationInfo appInfo = null;

                if (!string.IsNullOrEmpty(measureApp.ReferenceId))
                {
                    if (_predefinedProbeApplications.TryGetValue(measureApp.ReferenceId, out appInfo) && appInfo != null)
                    {
                        sectionKey = string.Format(ProbeAppKeyFormat, measureApp.Probe, measureApp.Category, measureApp.Id);
                    }
                }

                // A missing section is created and stored in the cache right away, before it is
                // known whether any mode has changes.
                if (!cachedMeasureAppSections.TryGetValue(sectionKey, out measureAppSection))
                {
                    measureAppSection = new MeasureMetaSection(measureApp.Id, MeasureSectionType.Application);
                    cachedMeasureAppSections.Add(sectionKey, measureAppSection);
                }

                foreach (MeasureMode measureMode in measureApp.Modes)
                {
                    // A mode section is reused by name or created, and a newly created one joins
                    // the application section only when UpdateModeMetaSection reports a change.
                    MeasureMetaSection modeSection = measureAppSection.FirstOrDefault(ms => ms.Name == measureMode.ModeType) ?? new MeasureMetaSection(measureMode.ModeType, MeasureSectionType.MeasureMode);

                    if (UpdateModeMetaSection(modeSection, measureMode))
                    {
                        if (!measureAppSection.Contains(modeSection))
                        {
                            measureAppSection.Add(modeSection);
                        }

                        updated = true;
                    }
                }

                bool updatedGlobalSetting = SaveGlobalSettings();

                if (measureAppSection != null && updated)
                {
                    // The reference id attribute written here is the one LoadApplicationMeta
                    // compares against ReferenceId. When no predefined reference was found the
                    // attribute is not set, and the loader then treats it as empty.
                    measureAppSection.Attributes["Version"] = "1.0.0.1";

                    if (appInfo!=null)
                    {
                        measureAppSection.Attributes[MeasureMetaSection.AppRefIdKey] = appInfo.Id;
                    }

                    // The target directory comes from the service according to whether this is the
                    // factory layer, and it is created if it does not exist.
                    var dir = _measureServiceImpl.GetPath(defPriority == DefinitionPriorityEnum.FactoryDefault);

                    if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);

                    var path = Path.Combine(dir, sectionKey) + FileExt;

                    // FileMode.Create replaces any existing file for this key, and
                    // FileOptions.WriteThrough asks the system to write through its cache to disk.
                    using (var stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 64 * 1024, FileOptions.WriteThrough))
                    {
                        SaveMeasureMetaSection(measureAppSection, stream);
                    }                    
                }

                // Synchronizing without cancel makes each dirty value the new default at the
                // layer's priority.
                if(updatedGlobalSetting ||  updated)
                    SynchronizeAppMeta(measureApp, false,defPriority);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("UpdateMeasureAppMetas error: {0}", ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Cancel mode restores each dirty param to its DefaultValue with the priority of its
        /// owning node, so the layer chosen here does not change the outcome.
        /// </summary>
        public void ResetMeasureAppMetas(MeasureApplication measureApp)
        {
            // *** Hack, query measure panel will restore config, according to factory or userdefined  
            var systemSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
            DefinitionPriorityEnum defPriority = DefinitionPriorityEnum.UserDefined;   
            var paramsPresetMode = systemSetting.Parameters.TryGetItem("ParamsPresetMode") as BoolParameter;
            if (paramsPresetMode != null && paramsPresetMode.Value)
            {
                defPriority = DefinitionPriorityEnum.FactoryDefault;
            }           

            SynchronizeAppMeta(measureApp, true,defPriority);
        }

        private void SaveMeasureMetaSection(MeasureMetaSection measureMetaSection, Stream stream)
        {
            // The whole section tree becomes one root element built by
            // CreateMeasureMetaSectionNode, and the document is saved to the caller's stream.
            XmlDocument doc = new XmlDocument();
            XmlElement xmlElem = CreateMeasureMetaSectionNode(measureMetaSection, doc);
            doc.AppendChild(xmlElem);
            doc.Save(stream);
        }

        private void SynchronizeAppMeta(MeasureApplication measureApplication, bool cancelled = false, DefinitionPriorityEnum priority = DefinitionPriorityEnum.UserDefined)
        {
            if (measureApplication != null)
            {
                foreach (MeasureMode modeMeta in measureApplication.Modes)
                {
                    // In cancel mode each mode keeps its own priority; otherwise the given layer
                    // priority is passed down.
                    SynchronizeSectionModeMeta(modeMeta, cancelled ? modeMeta.Priority : priority, cancelled);
                }
            }
        }

        /// <summary>
        /// Only dirty params are touched: each folder's items, working items param and default item
        /// param, plus the mode's working folders and default folder params. Other mode params are
        /// not synchronized here.
        /// </summary>
        private void SynchronizeSectionModeMeta(MeasureMode mode, DefinitionPriorityEnum priority = DefinitionPriorityEnum.UserDefined, bool cancelled = false)
        {
            if (mode != null)
            {
                foreach (MeasureFolder folder in mode.AvailableFolders)
                {
                    foreach (ItemMeta itemMeta in folder.AvailableItemMetas)
                    {
                        SynchronizeItemMeta(itemMeta, cancelled ? itemMeta.Priority : priority, cancelled);
                    }

                    if (folder.WorkingItemsParam.Dirty)
                    {
                        // Without cancel the current Value becomes the default at the new
                        // priority; with cancel the stored DefaultValue is written back with the
                        // folder's own priority.
                        folder.WorkingItemsParam.UpdateDefaultValue(cancelled ? folder.WorkingItemsParam.DefaultValue : folder.WorkingItemsParam.Value,cancelled ? folder.Priority : priority, false);
                    }

                    if (folder.DefaultItemParam.Dirty)
                    {
                        folder.DefaultItemParam.UpdateDefaultValue(cancelled ? folder.DefaultItemParam.DefaultValue : folder.DefaultItemParam.Value,cancelled ? folder.Priority : priority, false);
                    }
                }

                var workingFolderParam = mode.Params.TryGetItem(MeasureParam.WorkingFoldersKey);
                if (workingFolderParam != null && workingFolderParam.Dirty)
                {
                    workingFolderParam.UpdateDefaultValue(cancelled ? workingFolderParam.DefaultValue : workingFolderParam.Value,cancelled? mode.Priority : priority, false);
                }

                var defaultFolderParam = mode.Params.TryGetItem(MeasureParam.DefaultFolderKey);
                if (defaultFolderParam != null && defaultFolderParam.Dirty)
                {
                    defaultFolderParam.UpdateDefaultValue(cancelled ? defaultFolderParam.DefaultValue : defaultFolderParam.Value,cancelled ? mode.Priority : priority, false);
                }
            }
        }

        /// <summary>
        /// Nothing happens for an item that is not Dirty, and its children are skipped as well.
        /// Otherwise dirty args, dirty calculator args, every output and every child are
        /// synchronized, with cancel mode using the item's own priority.
        /// </summary>
        private void SynchronizeItemMeta(ItemMeta itemMeta, DefinitionPriorityEnum priority = DefinitionPriorityEnum.UserDefined, bool cancelled = false)
        {
            if (itemMeta.Dirty)
            {
                foreach (MeasureParam arg in itemMeta.Args)
                {
                    if (arg.Dirty)
                    {
                        arg.UpdateDefaultValue(cancelled ? arg.DefaultValue : arg.Value,cancelled ? itemMeta.Priority : priority, false);
                    }
                }

                foreach (MeasureParam calcuArg in itemMeta.Calculator.Args)
                {
                    if (calcuArg.Dirty)
                    {
                        calcuArg.UpdateDefaultValue(cancelled ? calcuArg.DefaultValue : calcuArg.Value,cancelled ?  itemMeta.Priority : priority, false);
                    }
                }

                foreach (OutputItemMeta calcuOutput in itemMeta.Calculator.AvailableOutputs)
                {
                    SynchronizeOutputItemMeta(calcuOutput,cancelled ? itemMeta.Priority : priority, cancelled);
                }

                foreach (ItemMeta child in itemMeta.ChildItems)
                {
                    SynchronizeItemMeta(child, cancelled ? itemMeta.Priority : priority, cancelled);
                }
            }
        }      

        /// <summary>
        /// Each dirty output arg is synchronized like other args, except for the unit arg in the
        /// case handled below.
        /// </summary>
        private void SynchronizeOutputItemMeta(OutputItemMeta outputItemMeta, DefinitionPriorityEnum priority = DefinitionPriorityEnum.UserDefined, bool cancelled = false)
        {
            foreach (MeasureParam arg in outputItemMeta.Args)
            {
                if (arg.Dirty)
                {
                    string value;
                    DefinitionPriorityEnum previousPriority;

                    // when unit param under factory mode changed, it shouldn't broadcast to measure panel.
                    if(arg.Name == MeasureParam.UnitKey && !cancelled  && arg.Priority == priority && 
                            arg.TryGetPreviousPriorityValue(priority,out previousPriority,out value) && (arg.Value == value))
                    {
                        arg.UpdateDefaultValue(arg.Value,previousPriority, false);
                    }
                    else
                        arg.UpdateDefaultValue(cancelled ? arg.DefaultValue : arg.Value,cancelled ? arg.Priority : priority, false);
                }
            }
        }

        /// <summary>
        /// Copies the mode's working folders and default folder params into the section attributes,
        /// then merges each folder into a section found by name or created. A new folder section is
        /// added only when it changed, and the result reports whether any step changed something.
        /// </summary>
        private bool UpdateModeMetaSection(MeasureMetaSection modeSection, MeasureMode measureMode)
        {
            bool updated = UpdateArgToAttribute(measureMode.Params, modeSection.Attributes, MeasureParam.WorkingFoldersKey);

            if (UpdateArgToAttribute(measureMode.Params, modeSection.Attributes, MeasureParam.DefaultFolderKey))
            {
                updated = true;
            }

            foreach (MeasureFolder folder in measureMode.AvailableFolders)
            {
                MeasureMetaSection folderSection = modeSection.FirstOrDefault(ms => ms.Name == folder.Name) ?? new MeasureMetaSection(folder.Name, MeasureSectionType.Folder);

                if (UpdateFolderMetaSection(folderSection, folder))
                {
                    if (!modeSection.Contains(folderSection))
                    {
                        modeSection.Add(folderSection);
                    }

                    updated = true;
                }
            }

            return updated;
        }

        #endregion
    }
}
