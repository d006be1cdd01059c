/*
 * Writes changed measurement settings from in-memory item metadata into a tree of
 * MeasureMetaSection nodes (mode, folder, item, calculator, output), and loads, saves and
 * reapplies global unit settings kept as XML files at several priority levels. The
 * Update*MetaSection methods walk folders, items, child items and calculator outputs, copy only
 * dirty arguments, attach a new section to its parent only when something was written, and report
 * whether anything changed. The global-settings part caches one root section per priority in
 * _globalSettings, fills it from files, writes the user-defined or factory-default root back to
 * disk, and pushes cached units into base item metas layer by layer. ReloadByGlobalSettingsChanged
 * chains these steps: refresh length units, reload application modes, record the units as
 * defaults, then save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Services.SystemServices;
using Alsaren.Models.Base.Measure;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    internal partial class MeasureAppMetas
    {
        /// <summary>
        /// Name of the one folder section kept under each mode in global settings;
        /// UpdateBaseFolderMeta reads only a folder with this name.
        /// </summary>
        internal static readonly string GeneralFolderKey = "General";

        /// <summary>
        /// Returns true if any attribute or child section changed. Only the WorkingItemsKey and
        /// DefaultItemKey params are copied into the folder's attributes. Each available item is
        /// then matched by name to an existing child section or given a fresh one, and a fresh one
        /// is attached only if the item update wrote something, so untouched items add no empty
        /// sections.
        /// </summary>
        private bool UpdateFolderMetaSection(MeasureMetaSection folderSection, MeasureFolder folder)
        {
            bool isDirty = UpdateArgToAttribute(folder.Params, folderSection.Attributes, MeasureParam.WorkingItemsKey);
            // A separate call rather than a short-circuiting OR, so the second key is still
            // written when the first one already changed.
            if (UpdateArgToAttribute(folder.Params, folderSection.Attributes, MeasureParam.DefaultItemKey))
            {
                isDirty = true;
            }

            foreach (var item in folder.AvailableItemMetas)
            {
                MeasureMetaSection itemSection = folderSection.FirstOrDefault(ms => ms.Name == item.Name) ??
                                                 new MeasureMetaSection(item.Name, MeasureSectionType.Item);
                if (UpdateItemMetaSection(itemSection, item))
                {
                    // The Contains check keeps a section that FirstOrDefault found from being
                    // added a second time.
                    if (!folderSection.Contains(itemSection))
                    {
                        folderSection.Add(itemSection);
                    }
                    isDirty = true;
                }
            }
            return isDirty;
        }

        /// <summary>
        /// Recursively copies dirty item args, then the calculator section, then child item
        /// sections. methodCalSection is the calculator section of a multi-method parent. It is
        /// passed down so that calculator values equal to the parent's are not stored again in the
        /// child.
        /// </summary>
        private bool UpdateItemMetaSection(MeasureMetaSection itemSection, ItemMeta itemMeta, MeasureMetaSection methodCalSection = null)
        {
            bool isDirty = false;

            // A null item meta counts as no change and leaves itemSection untouched.
            if (itemMeta == null)
                return false;

            foreach (var arg in itemMeta.Args)
            {
                if (!arg.Dirty)
                    continue;
                // Dirty args overwrite the stored value without comparing it, so the method
                // returns true whenever any arg is dirty, even if the value is the same.
                itemSection.Attributes[arg.Name] = arg.Value;
                isDirty = true;
            }

            MeasureMetaSection itemCalSection = null;
            if (itemMeta.Calculator != null)
            {
                // An item has at most one calculator section, and it is found by section type, not
                // by name; a new one is named "Calculator".
                itemCalSection = itemSection.FirstOrDefault(x => x.SectionType == MeasureSectionType.Calculator) ??
                                                 new MeasureMetaSection("Calculator", MeasureSectionType.Calculator);
                if (UpdateCalculatorMetaSection(itemCalSection, itemMeta.Calculator, methodCalSection))
                {
                    if (!itemSection.Contains(itemCalSection))
                    {
                        itemSection.Add(itemCalSection);
                    }
                    isDirty = true;
                }
            }

            // Only a multi-method item passes its calculator section to its children as the common
            // method section; children of other items get null and compare against nothing.
            // itemCalSection is also null here when the item has no calculator.
            var comMethodSection = itemMeta.BaseType.IsMultiMethod ? itemCalSection : null;
            foreach (var childItemMeta in itemMeta.ChildItems)
            {
                MeasureMetaSection childitemSection = itemSection.FirstOrDefault(x => x.Name == childItemMeta.Name) ??
                                                    new MeasureMetaSection(childItemMeta.Name, MeasureSectionType.Item);
                if (UpdateItemMetaSection(childitemSection, childItemMeta, comMethodSection))
                {
                    if (!itemSection.Contains(childitemSection))
                    {
                        itemSection.Add(childitemSection);
                    }
                    isDirty = true;
                }
            }
            return isDirty;
        }

        /// <summary>
        /// Copies dirty calculator args and dirty outputs into calSection and returns whether
        /// anything was written. With a parentCalSection, a value equal to the one the parent
        /// already holds is skipped. For example, the parent holds "X" for an attribute: a dirty
        /// arg with "X" is skipped, while a dirty arg with "Y" is written to the child.
        /// </summary>
        private bool UpdateCalculatorMetaSection(MeasureMetaSection calSection, CalculatorMeta calculatorMeta,
                                                 MeasureMetaSection parentCalSection = null)
        {
            bool isDirty = false;
            string oldValue;
            foreach (var arg in calculatorMeta.Args)
            {
                if (!arg.Dirty)
                    continue;
                if (parentCalSection != null)
                {
                    // If the parent lacks the key, TryGetValue fails and the arg is written.
                    if (parentCalSection.Attributes.TryGetValue(arg.Name, out oldValue) &&
                        string.Equals(oldValue, arg.Value))
                    {
                        continue;
                    }
                }

                calSection.Attributes[arg.Name] = arg.Value;
                isDirty = true;
            }

            if (calculatorMeta.AvailableOutputs.Count > 0)
            {
                foreach (var outputItemMeta in calculatorMeta.AvailableOutputs)
                {
                    // An output not flagged dirty as a whole is skipped without looking at its
                    // individual args.
                    if (!outputItemMeta.Dirty)
                        continue;
                    MeasureMetaSection parentItemSection = null;
                    if (parentCalSection != null)
                    {
                        // The same-named output section in the parent calculator becomes the
                        // baseline for this output's args; it is null when there is no parent, or
                        // the parent has no such output.
                        parentItemSection = parentCalSection.FirstOrDefault(x => x.Name == outputItemMeta.Name);
                    }
                    MeasureMetaSection itemSection = calSection.FirstOrDefault(x => x.Name == outputItemMeta.Name) ??
                                                     new MeasureMetaSection(outputItemMeta.Name,
                                                                            MeasureSectionType.OutPut);

                    // A new output section is attached only when the output update actually wrote
                    // an attribute.
                    if (UpdateOutoutItemMetaSection(itemSection, outputItemMeta, parentItemSection))
                    {
                        if (!calSection.Contains(itemSection))
                        {
                            calSection.Add(itemSection);
                        }
                        isDirty = true;
                    }
                }
            }

            return isDirty;
        }

        /// <summary>
        /// Copies dirty output args, compared against the parent output section when one is given.
        /// The unit arg is left out here; units are written through UpdateGlobalCalculatorSection
        /// into the global settings instead. Returns false when the meta or its Args is null.
        /// </summary>
        private bool UpdateOutoutItemMetaSection(MeasureMetaSection outputItemSection, OutputItemMeta outputItemMeta,
                                                 MeasureMetaSection parentOutputItemSection = null)
        {
            bool isDirty = false;
            if (outputItemMeta != null && outputItemMeta.Args != null)
            {
                foreach (var arg in outputItemMeta.Args)
                {
                    if (!arg.Dirty || arg.Name == MeasureParam.UnitKey)
                        continue;

                    if (parentOutputItemSection != null)
                    {
                        string oldValue;
                        if (parentOutputItemSection.Attributes.TryGetValue(arg.Name, out oldValue) &&
                            string.Equals(oldValue, arg.Value))
                        {
                            continue;
                        }
                    }

                    outputItemSection.Attributes[arg.Name] = arg.Value;
                    isDirty = true;
                }
            }

            return isDirty;
        }

        /// <summary>
        /// Copies one param into the attributes only if the param exists, is dirty and differs from
        /// the stored value; a missing key counts as different. Returns true only when a write
        /// happened. For example, stored "A" and dirty param "A" give false, while stored "A" and
        /// dirty param "B" write "B" and give true.
        /// </summary>
        private static bool UpdateArgToAttribute(INamedList<MeasureParam> sourceParams,
                                                 Dictionary<string, string> targetAttributes, string key)
        {
            bool isDirty = false;
            MeasureParam param = sourceParams.TryGetItem(key);
            if (param != null && param.Dirty)
            {
                string oldValue;
                if (!targetAttributes.TryGetValue(key, out oldValue) || !string.Equals(oldValue, param.Value))
                {
                    targetAttributes[key] = param.Value;
                    isDirty = true;
                }
            }
            return isDirty;
        }

        #region Global Settings

        /// <summary>
        /// Fills _globalSettings for GlobalApp, FactoryDefault and UserDefined from their files. A
        /// priority that is already cached is not reloaded. A missing or unreadable file leaves its
        /// slot empty, so a later call tries again. Nothing is loaded unless rootPath names an
        /// existing directory, even for the two priorities whose folders come from the measure
        /// service.
        /// </summary>
        private void CacheGlobalSections(string rootPath)
        {
            if (string.IsNullOrEmpty(rootPath) || !Directory.Exists(rootPath))
                return;

            DefinitionPriorityEnum priority = DefinitionPriorityEnum.GlobalApp;
            if (!_globalSettings.ContainsKey(priority))
            {
                // The extension is appended after Path.Combine, so GlobalSettingsFile is a base
                // name without extension.
                string fileName = Path.Combine(rootPath, GlobalSettingsFile) + FileExt;
                MeasureMetaSection globalSection = LoadGlobalSettingSection(fileName);
                if (globalSection != null)
                {
                    _globalSettings[priority] = globalSection;
                }
            }

            priority = DefinitionPriorityEnum.FactoryDefault;
            if (!_globalSettings.ContainsKey(priority))
            {
                // GetPath(true) is the folder used for factory defaults and GetPath(false) the one
                // for user settings; SaveGlobalSettings picks between them in the same way.
                string folder = _measureServiceImpl.GetPath(true);
                if (Directory.Exists(folder))
                {
                    string fileName = Path.Combine(folder, GlobalSettingsFile) + FileExt;
                    MeasureMetaSection globalSection = LoadGlobalSettingSection(fileName);
                    if (globalSection != null)
                    {
                        _globalSettings[priority] = globalSection;
                    }
                }
            }

            priority = DefinitionPriorityEnum.UserDefined;
            if (!_globalSettings.ContainsKey(priority))
            {
                string folder = _measureServiceImpl.GetPath(false);
                if (Directory.Exists(folder))
                {
                    string fileName = Path.Combine(folder, GlobalSettingsFile) + FileExt;
                    MeasureMetaSection globalSection = LoadGlobalSettingSection(fileName);
                    if (globalSection != null)
                    {
                        _globalSettings[priority] = globalSection;
                    }
                }
            }
        }

        /// <summary>
        /// Parses a settings file into a root Application section. Root attributes are copied
        /// first. Then each child element becomes a MeasureMode section, each of its child elements
        /// a Folder section, and each folder child is parsed by LoadMeasureItemSection as an item.
        /// Returns null when the file does not exist or parsing throws.
        /// </summary>
        private MeasureMetaSection LoadGlobalSettingSection(string fileName)
        {
            if (File.Exists(fileName))
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open))
                {
                    MeasureMetaSection rootSection = new MeasureMetaSection(GlobalSettingName, MeasureSectionType.Application);

                    // On malformed XML the error is logged and no root is returned, so a partly
                    // filled root is never cached.
                    try
                    {
                        using (StreamReader sr = new StreamReader(fs))
                        {
                            var doc = new XmlDocument();
                            // With no resolver, XmlDocument does not fetch external DTDs or
                            // entities while loading.
                            doc.XmlResolver = null;
                            doc.Load(sr);
                            var root = doc.DocumentElement;
                            foreach (XmlNode attribute in root.Attributes)
                            {
                                rootSection.Attributes[attribute.Name] = attribute.Value;
                            }

                            // Mode and folder elements without an id attribute are skipped.
                            // Non-element children, such as comments, are skipped too.
                            foreach (XmlElement modeNode in root.ChildNodes.OfType<XmlElement>())
                            {
                                MeasureMetaSection modeSection = null;
                                string subName = modeNode.GetAttribute(MeasureParam.IdKey);
                                if (string.IsNullOrEmpty(subName))
                                    continue;
                                modeSection = new MeasureMetaSection(subName, MeasureSectionType.MeasureMode);
                                foreach (XmlNode attribute in modeNode.Attributes)
                                {
                                    modeSection.Attributes[attribute.Name] = attribute.Value;
                                }

                                foreach (XmlElement folderNode in modeNode.ChildNodes.OfType<XmlElement>())
                                {
                                    string folderId = folderNode.GetAttribute(MeasureParam.IdKey);
                                    if (string.IsNullOrEmpty(folderId))
                                        continue;

                                    MeasureMetaSection folderSection = new MeasureMetaSection(folderId, MeasureSectionType.Folder);
                                    foreach (XmlNode attribute in folderNode.Attributes)
                                    {
                                        folderSection.Attributes[attribute.Name] = attribute.Value;
                                    }

                                    foreach (XmlElement itemNode in folderNode.ChildNodes.OfType<XmlElement>())
                                    {
                                        MeasureMetaSection itemSection = null;
                                        MeasureSectionType secType = MeasureSectionType.Item;
                                        // LoadMeasureItemSection fills itemSection through the ref
                                        // argument; the result is added only when the call reports
                                        // success and yields a non-null section that is not
                                        // already present.
                                        if (LoadMeasureItemSection(itemNode, ref itemSection, secType))
                                        {
                                            if (itemSection != null && !folderSection.Contains(itemSection))
                                            {
                                                folderSection.Add(itemSection);
                                            }
                                        }
                                    }

                                    // The folder is added even when none of its items loaded, so
                                    // empty folders in the file are kept.
                                    if (!modeSection.Contains(folderSection))
                                    {
                                        modeSection.Add(folderSection);
                                    }
                                }

                                if (!rootSection.Contains(modeSection))
                                {
                                    rootSection.Add(modeSection);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only the exception message is logged; the caller sees a null result,
                        // just as for a missing file.
                        Logger.WriteLineError("Failed load Global Setting Section: {0}", ex.Message);
                        return null;
                    }

                    return rootSection;
                }
            }

            return null;
        }

        /// <summary>
        /// Writes the cached global settings of one priority back to its file. The priority is
        /// UserDefined unless the system parameter ParamsPresetMode is a BoolParameter set to true,
        /// in which case it is FactoryDefault. Each cached base folder keyed by its own mode type
        /// is merged into that priority's root. If nothing changed, nothing is written and the
        /// method returns false. If the changes leave no mode sections, the file is deleted;
        /// otherwise the whole tree is rewritten.
        /// </summary>
        private bool SaveGlobalSettings()
        {
            ISystemSettingManager systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            DefinitionPriorityEnum priority = DefinitionPriorityEnum.UserDefined;
            BoolParameter parameter = systemSettingManager.Parameters.TryGetItem("ParamsPresetMode") as BoolParameter;
            if (parameter != null)
            {
                if (parameter.Value)
                {
                    //Factory preset mode:save to factory default file
                    priority = DefinitionPriorityEnum.FactoryDefault;
                }
            }

            MeasureMetaSection rootSection = null;
            // The cached root is updated in place, so cache and file stay in step. When nothing is
            // cached, a new root is built and is cached only if it becomes dirty.
            _globalSettings.TryGetValue(priority, out rootSection);

            if (rootSection == null)
            {
                rootSection = new MeasureMetaSection(GlobalSettingName, MeasureSectionType.Application);
            }

            bool isDirty = false;
            foreach (var globalSection in _cachedBaseFolders)
            {
                // Keys that map to a different mode type are skipped, so each global mode is saved
                // only from the folder whose key is the mode type itself.
                string globalSettingModeType = MeasureModeTypes.GetModeTypeForUnit(globalSection.Key);
                if (globalSettingModeType != globalSection.Key)
                    continue;
                MeasureMetaSection modeSection =
                    rootSection.FirstOrDefault(ms => ms.Name == globalSettingModeType) ??
                    new MeasureMetaSection(globalSettingModeType, MeasureSectionType.MeasureMode);
                if (globalSection.Value != null)
                {
                    if (UpdateGlobalModeSection(modeSection, globalSection.Value, priority))
                    {
                        // A mode emptied by the update is removed rather than saved as an empty
                        // element.
                        if (modeSection.Count == 0)
                        {
                            rootSection.Remove(modeSection);
                        }
                        else if (!rootSection.Contains(modeSection))
                        {
                            rootSection.Add(modeSection);
                        }
                        isDirty = true;
                    }
                }
            }

            if (isDirty)
            {
                if (!_globalSettings.ContainsKey(priority))
                {
                    _globalSettings[priority] = rootSection;
                }

                // The Version attribute is stamped on the root on every write.
                rootSection.Attributes["Version"] = "1.0.0.1";

                string folder = _measureServiceImpl.GetPath(priority == DefinitionPriorityEnum.FactoryDefault);
                string fileName = Path.Combine(folder, GlobalSettingsFile) + FileExt;
                // When no mode sections remain, the file is deleted rather than written with only
                // root attributes. A failed delete is only logged, and the method still returns
                // true.
                if (rootSection.Count == 0)
                {
                    //delete file.
                    if (File.Exists(fileName))
                    {
                        try
                        {
                            File.Delete(fileName);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError("Failed delete measure global setting file:{0}. ex:{1}", fileName, ex);
                        }
                    }
                }
                else
                {
                    // The target folder may not exist yet on the first save at a priority, so it
                    // is created first.
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }

                    // FileMode.Create truncates an existing file, and WriteThrough asks the OS to
                    // pass writes straight through to disk.
                    using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 0x10000, FileOptions.WriteThrough))
                    {
                        SaveMeasureMetaSection(rootSection, fs);
                    }
                }
            }

            return isDirty;
        }

        /// <summary>
        /// Merges item unit changes into the mode's first child folder, or into a new General
        /// folder when the mode has none. Item sections left empty are removed and new non-empty
        /// ones are added. The folder itself is removed if it ends up empty, and is added only when
        /// something changed and it is not already present.
        /// </summary>
        private bool UpdateGlobalModeSection(MeasureMetaSection modeSection, IList<ItemMeta> itemMetas, DefinitionPriorityEnum priority)
        {
            bool isDirty = false;

            MeasureMetaSection folderSection = modeSection.FirstOrDefault() ??
                new MeasureMetaSection(GeneralFolderKey, MeasureSectionType.Folder);

            foreach (var itemMeta in itemMetas)
            {
                MeasureMetaSection itemSection = folderSection.FirstOrDefault(x => x.Name == itemMeta.Name) ??
                                                 new MeasureMetaSection(itemMeta.Name, MeasureSectionType.Item);
                if (UpdateGlobalItemSection(itemSection, itemMeta, priority))
                {
                    if (itemSection.Count == 0)
                    {
                        folderSection.Remove(itemSection);
                    }
                    else if (!folderSection.Contains(itemSection))
                    {
                        folderSection.Add(itemSection);
                    }
                    isDirty = true;
                }
            }

            // This runs even when nothing changed, so an empty folder already in the mode is
            // dropped too.
            if (folderSection.Count == 0)
            {
                modeSection.Remove(folderSection);
            }
            else if (isDirty && !modeSection.Contains(folderSection))
            {
                modeSection.Add(folderSection);
            }

            return isDirty;
        }

        /// <summary>
        /// Global counterpart of UpdateItemMetaSection that handles only calculator output units,
        /// not item args. The children of a multi-method item receive its calculator section, so
        /// that units equal to the common method's are not stored again for each child.
        /// </summary>
        private bool UpdateGlobalItemSection(MeasureMetaSection itemSection, ItemMeta itemMeta,
                                             DefinitionPriorityEnum priority, MeasureMetaSection methodCalSection = null)
        {
            bool isDirty = false;

            MeasureMetaSection itemCalSection = null;
            if (itemMeta.Calculator != null)
            {
                itemCalSection = itemSection.FirstOrDefault(x => x.SectionType == MeasureSectionType.Calculator) ??
                                                 new MeasureMetaSection("Calculator", MeasureSectionType.Calculator);
                if (UpdateGlobalCalculatorSection(itemCalSection, itemMeta.Calculator, priority, methodCalSection))
                {
                    // A calculator section emptied by the update is removed from the item.
                    if (itemCalSection.Count == 0)
                    {
                        itemSection.Remove(itemCalSection);
                    }
                    else if (!itemSection.Contains(itemCalSection))
                    {
                        itemSection.Add(itemCalSection);
                    }
                    isDirty = true;
                }
            }

            var comMethodSection = itemMeta.BaseType.IsMultiMethod ? itemCalSection : null;
            foreach (var childItemMeta in itemMeta.ChildItems)
            {
                MeasureMetaSection childitemSection = itemSection.FirstOrDefault(x => x.Name == childItemMeta.Name) ??
                                                    new MeasureMetaSection(childItemMeta.Name, MeasureSectionType.Item);
                if (UpdateGlobalItemSection(childitemSection, childItemMeta, priority, comMethodSection))
                {
                    if (childitemSection.Count == 0)
                    {
                        itemSection.Remove(childitemSection);
                    }
                    else if (!itemSection.Contains(childitemSection))
                    {
                        itemSection.Add(childitemSection);
                    }
                    isDirty = true;
                }
            }
            return isDirty;
        }

        /// <summary>
        /// Handles only outputs whose unit param is dirty. If the unit was set at this priority and
        /// equals the value TryGetPreviousPriorityValue reports, the output's section is removed.
        /// Otherwise the unit is written, unless it equals the value the common method section
        /// holds for that output. For example, with a previous value of "mm", a UserDefined change
        /// to "cm" is written, and a later change back to "mm" removes the entry.
        /// </summary>
        private bool UpdateGlobalCalculatorSection(MeasureMetaSection calSection, CalculatorMeta calculatorMeta,
                                                   DefinitionPriorityEnum priority,
                                                   MeasureMetaSection methodCalSection = null)
        {
            bool isDirty = false;

            if (calculatorMeta != null)
            {
                if (calculatorMeta.AvailableOutputs != null && calculatorMeta.AvailableOutputs.Count > 0)
                {
                    foreach (var outputItemMeta in calculatorMeta.AvailableOutputs)
                    {
                        MeasureParam arg = outputItemMeta.Args.TryGetItem(MeasureParam.UnitKey);
                        if (arg == null || !arg.Dirty)
                            continue;

                        string oldValue;
                        DefinitionPriorityEnum oldPriority;
                        //check whether change back to old value, if so, remove it
                        if (arg.Priority == priority &&
                            arg.TryGetPreviousPriorityValue(priority, out oldPriority, out oldValue) && arg.Value == oldValue)
                        {
                            // Counts as a change even when there was no section to remove.
                            isDirty = true;
                            //remove the output item section from global settings
                            MeasureMetaSection itemSection = calSection.FirstOrDefault(x => x.Name == outputItemMeta.Name);
                            if (calSection.Contains(itemSection))
                            {
                                calSection.Remove(itemSection);
                            }
                        }
                        else
                        {
                            if (methodCalSection != null)
                            {
                                MeasureMetaSection methodItemSection = methodCalSection.FirstOrDefault(x => x.Name == outputItemMeta.Name);
                                string oldMethodValue;
                                if (methodItemSection != null &&
                                    methodItemSection.Attributes.TryGetValue(arg.Name, out oldMethodValue) &&
                                    string.Equals(oldMethodValue, arg.Value))
                                {
                                    continue;
                                }
                            }
                            isDirty = true;

                            MeasureMetaSection itemSection =
                                        calSection.FirstOrDefault(x => x.Name == outputItemMeta.Name) ??
                                        new MeasureMetaSection(outputItemMeta.Name, MeasureSectionType.OutPut);
                            // Only the unit attribute is written here; any other attributes on an
                            // existing output section stay as they are.
                            itemSection.Attributes[arg.Name] = arg.Value;
                            if (!calSection.Contains(itemSection))
                            {
                                calSection.Add(itemSection);
                            }
                        }
                    }
                }
            }

            return isDirty;
        }

        /// <summary>
        /// Pushes unit settings into base item metas in a fixed order. First come Root, then the
        /// measure-service length unit at Global, then GlobalApp and FactoryDefault, and last
        /// UserDefined. Each layer passes its own priority to UpdateDefaultValue. In preset mode
        /// the user-defined layer is not applied, matching SaveGlobalSettings, which writes to the
        /// factory file in that mode.
        /// </summary>
        private void UpdateBaseFolderMeta(NamedList<ItemMeta> itemMetas, string modeType, string probeName)
        {
            MeasureMetaSection globalSection;
            //Load from root
            if (_globalSettings.TryGetValue(DefinitionPriorityEnum.Root, out globalSection))
            {
                UpdateBaseFolderMeta(itemMetas, modeType, globalSection, DefinitionPriorityEnum.Root);
            }

            UpdateBaseItemMetaUnitFromGlobalSettings(itemMetas, probeName);

            if (_globalSettings.TryGetValue(DefinitionPriorityEnum.GlobalApp, out globalSection))
            {
                UpdateBaseFolderMeta(itemMetas, modeType, globalSection, DefinitionPriorityEnum.GlobalApp);
            }

            if (_globalSettings.TryGetValue(DefinitionPriorityEnum.FactoryDefault, out globalSection))
            {
                UpdateBaseFolderMeta(itemMetas, modeType, globalSection, DefinitionPriorityEnum.FactoryDefault);
            }

            ISystemSettingManager systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            BoolParameter parameter = systemSettingManager.Parameters.TryGetItem("ParamsPresetMode") as BoolParameter;
            bool isPresetMode = parameter != null && parameter.Value;
            if (!isPresetMode)
            {
                //Load user defined
                if (_globalSettings.TryGetValue(DefinitionPriorityEnum.UserDefined, out globalSection))
                {
                    UpdateBaseFolderMeta(itemMetas, modeType, globalSection, DefinitionPriorityEnum.UserDefined);
                }
            }
        }

        /// <summary>
        /// Finds the section for the global mode type of modeType, then its General folder, and
        /// returns silently if either is missing. Item sections with no same-named meta are
        /// ignored.
        /// </summary>
        private void UpdateBaseFolderMeta(NamedList<ItemMeta> itemMetas, string modeType,
                                          MeasureMetaSection globalSection, DefinitionPriorityEnum priority)
        {
            string globalModeType = MeasureModeTypes.GetModeTypeForUnit(modeType);
            MeasureMetaSection globalModeSection = globalSection.FirstOrDefault(x => x.Name == globalModeType);
            if (globalModeSection == null)
                return;

            MeasureMetaSection folderSection = globalModeSection.FirstOrDefault(x => x.Name == GeneralFolderKey);
            if (folderSection == null)
                return;

            foreach (var itemSection in folderSection)
            {
                ItemMeta itemMeta = itemMetas.TryGetItem(itemSection.Name);
                if (itemMeta != null)
                {
                    UpdateBaseItemMeta(itemMeta, itemSection, priority);
                }
            }
        }

        /// <summary>
        /// Walks an item section recursively. Child Item sections go to same-named child metas. In
        /// the Calculator section, each output that has a unit attribute sets that output's unit
        /// default at the given priority. Names with no matching meta are ignored.
        /// </summary>
        private void UpdateBaseItemMeta(ItemMeta itemMeta, MeasureMetaSection itemSection,
                                        DefinitionPriorityEnum priority)
        {
            foreach (var childItemSection in itemSection)
            {
                if (childItemSection.SectionType == MeasureSectionType.Item)
                {
                    ItemMeta childItemMeta = itemMeta.ChildItems.TryGetItem(childItemSection.Name);
                    if (childItemMeta != null)
                    {
                        UpdateBaseItemMeta(childItemMeta, childItemSection, priority);
                    }
                }
                else if (childItemSection.SectionType == MeasureSectionType.Calculator)
                {
                    CalculatorMeta calMeta = itemMeta.Calculator;
                    if (calMeta != null)
                    {
                        foreach (var section in childItemSection)
                        {
                            string unit;
                            if (section.SectionType == MeasureSectionType.OutPut &&
                                section.Attributes.TryGetValue(MeasureParam.UnitKey, out unit))
                            {
                                OutputItemMeta outputItemMeta = calMeta.AvailableOutputs.TryGetItem(section.Name);
                                if (outputItemMeta != null)
                                {
                                    MeasureParam unitParam = outputItemMeta.Args.TryGetItem(MeasureParam.UnitKey);
                                    if (unitParam != null)
                                    {
                                        unitParam.UpdateDefaultValue(unit, priority, false);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // For multi-method items, copies each common calculator output's unit, with its
            // priority, into the same-named output of every child through UpdateArg.
            if (itemMeta.BaseType.IsMultiMethod)
            {
                //merge commen methods unit to child items
                foreach (var childMeta in itemMeta.ChildItems)
                {
                    CalculatorMeta childCalMeta = childMeta.Calculator;
                    foreach (var outputMeta in itemMeta.Calculator.AvailableOutputs)
                    {
                        OutputItemMeta childOutputItemMeta =
                            childCalMeta.AvailableOutputs.TryGetItem(outputMeta.Name);
                        MeasureParam unitParam = outputMeta.Args.TryGetItem(MeasureParam.UnitKey);
                        if (childOutputItemMeta != null && unitParam != null)
                        {
                            UpdateArg(childOutputItemMeta.Args, unitParam.Name, unitParam.Value, unitParam.Priority);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Update BaseFolder Meta UnitOutput From Global Settings
        /// </summary>
        private void UpdateBaseItemMetaUnitFromGlobalSettings(IList<ItemMeta> itemMetas, string probeName, bool isUpdateAsDefaultValue = true)
        {
            // The global unit is resolved once from the probe and shared by every item in the
            // walk.
            string globalUnit = GetGlobalUnitByProbe(probeName);
            foreach (var itemMeta in itemMetas)
            {
                UpdateBaseItemMetaUnitFromGlobalSettings(itemMeta, globalUnit, isUpdateAsDefaultValue);
            }
        }

        /// <summary>
        /// Recursively sets length-type output units to globalUnit. With isUpdateAsDefaultValue,
        /// the unit's default at Global priority is updated. Otherwise the current value is
        /// overwritten only when its priority is not higher than Global, so a unit set at a higher
        /// level keeps its value.
        /// </summary>
        private void UpdateBaseItemMetaUnitFromGlobalSettings(ItemMeta itemMeta, string globalUnit, bool isUpdateAsDefaultValue = true)
        {
            CalculatorMeta calMeta = itemMeta.Calculator;
            if (calMeta != null)
            {
                foreach (var section in calMeta.AvailableOutputs)
                {
                    MeasureParam unitParam = section.Args.TryGetItem(MeasureParam.UnitKey);
                    // Whether a unit is length-type is judged from the param's current value, so a
                    // unit that already holds a non-length value is never touched.
                    if (unitParam != null && IsLengthTypeUnit(unitParam))   //Only Length type unit
                    {
                        if (isUpdateAsDefaultValue)
                        {
                            unitParam.UpdateDefaultValue(globalUnit, DefinitionPriorityEnum.Global, true);
                        }
                        else
                        {
                            if (!(unitParam.Priority).IsHigherPriority(DefinitionPriorityEnum.Global))
                            {
                                //Only need update unhigher priority than Global
                                unitParam.Value = globalUnit;
                            }
                        }
                    }
                }
            }

            foreach (var childMeta in itemMeta.ChildItems)
            {
                UpdateBaseItemMetaUnitFromGlobalSettings(childMeta, globalUnit, isUpdateAsDefaultValue);
            }
        }


        /// <summary>
        /// Whether is Length Type Unit
        /// </summary>
        private static bool IsLengthTypeUnit(MeasureParam unitParam)
        {
            if (unitParam == null)
                return false;

            // A unit counts as length-type when its value parses as a Unit enum member and that
            // unit converts to cm; values that do not parse give false.
            Unit unit;
            //Only Length type unit
            if (Enum.TryParse(unitParam.Value, out unit) &&
                unit.GetConvertibleUnits().Contains(Unit.cm))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Applies a changed global length unit in four steps. First, base item units get
        /// globalUnit as their current value, except where a higher priority is set. Next, every
        /// mode of each cached application is reloaded. Then the units are recorded as Global
        /// defaults. Finally, the global settings are saved. As in SaveGlobalSettings, only base
        /// folders keyed by their own mode type are touched.
        /// </summary>
        internal void ReloadByGlobalSettingsChanged(string probeName)
        {
            //Update Base Measure Item Units
            foreach (var globalSection in _cachedBaseFolders)
            {
                string globalSettingModeType = MeasureModeTypes.GetModeTypeForUnit(globalSection.Key);
                if (globalSettingModeType == globalSection.Key)
                {
                    UpdateBaseItemMetaUnitFromGlobalSettings(globalSection.Value, probeName, false);
                }
            }

            //Update loaded applications
            foreach (var app in _cachedApplications)
            {
                foreach (var mode in app.Modes)
                {
                    mode.Reload();
                }
            }

            foreach (var globalSection in _cachedBaseFolders)
            {
                string globalSettingModeType = MeasureModeTypes.GetModeTypeForUnit(globalSection.Key);
                if (globalSettingModeType == globalSection.Key)
                {
                    UpdateBaseItemMetaUnitFromGlobalSettings(globalSection.Value, probeName);
                }
            }

            SaveGlobalSettings();
        }


        #endregion

        /// <summary>
        /// A probe is high-frequency only if it is listed in _highFrequencyProbes; a null or empty
        /// name gives false.
        /// </summary>
        private bool IsHighFrequencyProbe(string probe)
        {
            if (string.IsNullOrEmpty(probe))
                return false;
            if (_highFrequencyProbes.Contains(probe))
                return true;
            return false;
        }

        /// <summary>
        /// Picks the high-frequency or the normal length unit setting for the probe. It returns the
        /// enum name, which is the form IsLengthTypeUnit parses back.
        /// </summary>
        private string GetGlobalUnitByProbe(string probe)
        {
            if (IsHighFrequencyProbe(probe))
            {
                return _measureServiceImpl.Settings.HighFrequencyProbeLengthUnit.ToString();
            }
            return _measureServiceImpl.Settings.LengthTypeUnit.ToString();
        }
    }
}
