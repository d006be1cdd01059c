/*
 * Builds a two-level table of viewport layouts from an INI file embedded in the assembly, and
 * returns lists from it by outer and inner layout name. One instance is created on first access of
 * Instance, and its constructor loads the whole table, so every lookup reads data fixed at that
 * point. Loading parses the sections with ConfigManager and passes them, in file order, to
 * CreateLayoutSections. That method fills the outer and inner keys and hands the remaining
 * sections to CreateLayoutViewPorts, which appends viewports. An exception while filling is logged
 * and keeps whatever was added before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.IUS.Common.Configuration;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo.Measure;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo
{
    internal class LayoutInitialize
    {
        private static LayoutInitialize _layoutInitialize;

        public static LayoutInitialize Instance
        {
            get
            {
                return _layoutInitialize ?? (_layoutInitialize = new LayoutInitialize());
            }
        }

        /// <summary>
        /// The outer key is a name listed in the Layout section, and the inner key is a name listed
        /// in that name's own section. Each list gathers the viewports whose section names the
        /// inner key. Inner dictionaries and lists start as null until a later section fills them.
        /// </summary>
        private readonly IDictionary<string, Dictionary<string, List<LayoutViewPort>>> _layouts = new Dictionary<string, Dictionary<string, List<LayoutViewPort>>>();
        private LayoutInitialize()
        {
            Load();
        }

        /// <summary>
        /// //得到ViewPort
        /// </summary>
        /// <param name="layoutSection"></param>
        /// <param name="layout"></param>
        /// <returns></returns>
        public List<LayoutViewPort> GetViewPorts(string layoutSection, string layout)
        {
            // Throws KeyNotFoundException when either name is absent, and returns null when the
            // inner name was declared but no viewport section was read for it.
            return _layouts[layoutSection][layout];
        }

        private void Load()
        {
            var name = this.GetType().Assembly.GetName().Name;
            var layoutsFilePath = string.Format("{0}.Common.Layout.Layouts.ini", name);

            using (var layoutsStream = this.GetType().Assembly.GetManifestResourceStream(layoutsFilePath))
            {
                // A missing resource leaves the table empty, so every later GetViewPorts call
                // throws.
                if (layoutsStream == null)
                {
                    return;
                }

                using (var sr = new StreamReader(layoutsStream))
                {
                    var configManager = new ConfigManager();
                    var sections = configManager.GetSections(sr.ReadToEnd());

                    try
                    {
                        CreateLayoutSections(sections);
                    }
                    catch (Exception e)
                    {
                        Logger.WriteLineError(string.Format("Load layouts.ini failed:{0}", e));
                    }
                }
            }
        }


        private void CreateLayoutSections(IEnumerable<ConfigSection> sections)
        {
            foreach (var section in sections)
            {
                if (section.Name == "Layout")
                {
                    //根据设置的Layout值得到下一层Section中的数据
                    foreach (var item in section.Items)
                    {
                        // Each item value becomes an outer key with no inner dictionary yet. A
                        // repeated value makes Add throw, which stops loading at that point.
                        _layouts.Add(item.Value, null);
                    }
                    continue;
                }

                //得到具体的Section中的ViewPort的数据
                if (_layouts.Keys.Contains(section.Name))
                {
                    //如果已经被创建则那么继续添加数据
                    var layout = _layouts[section.Name];
                    // The first section named after an outer key creates its inner dictionary from
                    // the item values. A later section with the same name adds its item keys
                    // instead.
                    if (layout == null)
                    {
                        layout = new Dictionary<string, List<LayoutViewPort>>();
                        foreach (var item in section.Items)
                        {
                            layout.Add(item.Value, null);
                        }
                        _layouts[section.Name] = layout;
                    }
                    else
                    {
                        foreach (var item in section.Items)
                        {
                            layout.Add(item.Key, null);
                        }
                    }
                }
                else
                {
                    // Sections matched neither way are treated as viewport data. A viewport
                    // section read before the sections that declare its outer and inner names
                    // makes the lookup in CreateLayoutViewPorts throw.
                    CreateLayoutViewPorts(section);
                }
            }
        }

        private void CreateLayoutViewPorts(ConfigSection section)
        {
            if (section.Items.Any())
            {
                var layoutViewPort = new LayoutViewPort(section);
                var firstKeyValue = section.Items.First();

                // Only sections whose first item is PatientId are used: its value selects the
                // outer key and the section's own name selects the inner key. For example, a
                // section named B that starts with PatientId=Alsaren_View_AreaLayouts appends to
                // the list returned by GetViewPorts("Alsaren_View_AreaLayouts", "B"). If that
                // inner key was never declared, the indexer throws and loading stops.
                if (firstKeyValue.Key == "PatientId")
                {
                    var patientId = firstKeyValue.Value;

                    if (_layouts[patientId][section.Name] == null)
                    {
                        var list = new List<LayoutViewPort>();

                        list.Add(layoutViewPort);

                        _layouts[patientId][section.Name] = list;
                    }
                    else
                    {
                        _layouts[patientId][section.Name].Add(layoutViewPort);
                    }
                }
            }
        }
    }
}
