/*
 * Models configuration as a tree of sections. Each MeasureMetaSection is itself a list of child
 * sections and carries a name, a section type and a string attribute dictionary. Clone copies the
 * whole subtree, so a copy can be edited without affecting the source. MeasureAppSections is a
 * plain string-keyed dictionary of such sections, and MeasureSectionTypeEx turns a section type
 * into its text name.
 */
namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Ini文件节点元数据
    /// <remarks>
    /// <para>节点包括一个Secion类型，可以有属性和多级子节点</para>
    /// </remarks>
    /// </summary>
    internal class MeasureMetaSection : List<MeasureMetaSection>, ICloneable
    {
        public string Name
        {
            get; private set;
        }

        public MeasureSectionType SectionType
        {
            get; private set;
        }
        /// <summary>
        /// Never null: every constructor creates it empty before any attributes are added.
        /// </summary>
        public Dictionary<string, string> Attributes
        {
            get; private set;
        }

        public bool HasAttributes
        {
            get
            {
                return this.Attributes.Count > 0;
            }
        }

       

        public MeasureMetaSection(string name,MeasureSectionType sectionType)
        {
            this.Attributes = new Dictionary<string, string>();
            this.SectionType = sectionType;
            this.Name = name;
        }

        /// <summary>
        /// The indexer is used rather than Add, so when a key repeats among the pairs, the later
        /// value wins and no exception is thrown.
        /// </summary>
        internal MeasureMetaSection(string name, MeasureSectionType sectionType, params KeyValuePair<string, string>[] attributes)
            :this(name, sectionType)
        {
            foreach (var item in attributes)
            {
                this.Attributes[item.Key] = item.Value;
            }
        }
        /// <summary>
        /// Entries are copied, so later changes to the passed dictionary do not reach the section.
        /// </summary>
        internal MeasureMetaSection(string name, MeasureSectionType sectionType, Dictionary<string, string> attributes)
                :this(name, sectionType)
        {
            foreach (var item in attributes)
            {
                this.Attributes[item.Key] = item.Value;
            }
        }


        #region ICloneable Members

        /// <summary>
        /// Explicit ICloneable member, so callers holding the concrete type get the typed Clone
        /// instead of an object.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// A recursive deep copy: attributes are copied entry by entry and each child is cloned in
        /// turn, so only the strings are shared. Add cannot meet a duplicate key, because the
        /// source dictionary already has unique keys.
        /// </summary>
        public MeasureMetaSection Clone()
        {
            var rst = new MeasureMetaSection(this.Name, this.SectionType);
            if (this.HasAttributes)
            {
                foreach (var item in this.Attributes)
                {
                    rst.Attributes.Add(item.Key, item.Value);
                }
            }
            foreach (var section in this)
            {
                rst.Add(section.Clone());
            }
            return rst;
        }

        #endregion

        /// <summary>
        /// Attribute key names shared with other code; AppCategoryKey has the same text as
        /// MeasureParam.CategoryKey.
        /// </summary>
        public static readonly string AppCategoryKey = "Category";

        public static readonly string AppProbeKey = "Probe";

        public static readonly string AppRefIdKey = "RefId";

    }


 

    /// <summary>
    /// 应用节点
    /// </summary>
    internal class MeasureAppSections : Dictionary<string, MeasureMetaSection>
    {
        /// <summary>
        /// Adds nothing to the base dictionary; it only gives the map of named sections its own
        /// type.
        /// </summary>
        public MeasureAppSections()
            : base()
        {
            
        }
    }

    /// <summary>
    /// Ini 元数据的节点类型
    /// </summary>
    internal static class MeasureSectionTypeEx
    {
        public static string ConverterToString(this MeasureSectionType type)
        {
            // Each listed type maps to its own member name. Any other value, including a number
            // cast to the enum that has no member, falls to "None", the same text as
            // MeasureSectionType.None.
            switch (type)
            {
                case MeasureSectionType.None:
                    return "None";
                case MeasureSectionType.Root:
                    return "Root";
                case MeasureSectionType.Application:
                    return "Application";
                case MeasureSectionType.MeasureMode:
                    return "MeasureMode";
                case MeasureSectionType.Folder:
                    return "Folder";
                case MeasureSectionType.Item:
                    return "Item";
                case MeasureSectionType.Calculator:
                    return "Calculator";
                case MeasureSectionType.OutPut:
                    return "OutPut";
                case MeasureSectionType.Formular:
                    return "Formular";
                case MeasureSectionType.Processor:
                    return "Processor";
                case MeasureSectionType.TypeParams:
                    return "TypeParams";
                default:
                    return "None";
            }
        }
    }

 }
