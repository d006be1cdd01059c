/*
 * Models one node of a measurement configuration tree. A node has a name, a section type and a
 * string attribute map, and its children are the list the class itself is. Clone copies the
 * attributes and recursively clones the children, so the copy shares no nodes with the source.
 * Equals compares by value, matching each child to the first child of the other node with that
 * name, so child order does not matter. List methods such as Contains therefore find a node that
 * is equal in value, not only the same instance. GetArgValue reads an attribute as a typed value,
 * with a default for missing, empty or unparsable text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Models.Base.Measure
{
    /// <summary>
    /// 计算配置文件采用XML格式，每一个配置节点（包括根节点）被抽象成一个MeasureMetaSection类型的对象，其中儿子节点由List来表示
    /// </summary>
    public class MeasureMetaSection : List<MeasureMetaSection>, ICloneable, IEquatable<MeasureMetaSection>
    {
        //重要属性的Key
        /// <summary>
        /// 子项应用项的名字的属性Key
        /// </summary>
        public static readonly string AppCategoryKey = "Category";

        /// <summary>
        /// 子项应用项的Type属性Key
        /// </summary>
        public static readonly string AppProbeKey = "Probe";

        /// <summary>
        /// 子项应用项的RefId属性Key
        /// </summary>
        public static readonly string AppRefIdKey = "RefId";

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 子项应用项的类型
        /// </summary>
        public MeasureSectionType SectionType { get; private set; }

        /// <summary>
        /// 子项应用项的属性，如Formula
        /// </summary>
        public Dictionary<string, string> Attributes { get; private set; }

        public bool HasAttributes
        {
            get { return Attributes.Count > 0; }
        }

        public MeasureMetaSection(string name, MeasureSectionType sectionType)
        {
            Attributes = new Dictionary<string, string>();

            SectionType = sectionType;
            Name = name;
        }

        public MeasureMetaSection(string name, MeasureSectionType sectionType, params KeyValuePair<string, string>[] attributes)
            : this(name, sectionType)
        {
            foreach (var attribute in attributes)
            {
                // A key repeated in the pairs overwrites its earlier value instead of throwing.
                Attributes[attribute.Key] = attribute.Value;
            }
        }

        public MeasureMetaSection(string name, MeasureSectionType sectionType, Dictionary<string, string> attributes)
            : this(name, sectionType)
        {
            foreach (var attribute in attributes)
            {
                Attributes[attribute.Key] = attribute.Value;
            }
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public MeasureMetaSection Clone()
        {
            var o = new MeasureMetaSection(Name, SectionType);
            if (HasAttributes)
            {
                foreach (var attribute in Attributes)
                {
                    // Add cannot collide here because the new copy starts with no attributes.
                    o.Attributes.Add(attribute.Key, attribute.Value);
                }
            }

            foreach (var child in this)
            {
                o.Add(child.Clone());
            }
            return o;
        }

        public T GetArgValue<T>(string argKey, T defaultValue)
        {
            var t = typeof(T);
            string strValue;
            if (!string.IsNullOrEmpty(argKey) && Attributes.TryGetValue(argKey, out strValue))
            {
                // An attribute that is present but empty counts as missing and returns the
                // default.
                if (!string.IsNullOrEmpty(strValue))
                {
                    if (t == typeof(string))
                    {
                        return (T)(object)strValue;
                    }
                    // For bool, "0" and "1" are handled here. Other text goes on to
                    // Convert.ChangeType, so "true" still parses, while "yes" fails and gives the
                    // default.
                    if (t == typeof(bool) && (strValue == "0" || strValue == "1"))
                    {
                        return (T)(object)(strValue != "0");
                    }
                    try
                    {
                        if (t.IsEnum)
                        {
                            // Enum text is matched ignoring case, and a numeric string is also
                            // accepted by Enum.Parse.
                            return (T)Enum.Parse(t, strValue, true);
                        }
                        // Uses the current culture, so decimal text such as "1.5" depends on the
                        // decimal mark. A nullable T cannot be converted this way and falls back
                        // to the default.
                        return (T)Convert.ChangeType(strValue, t);
                    }
                    catch
                    {
                        return defaultValue;
                    }
                }
            }
            return defaultValue;
        }

        public string GetAttributeIdKey()
        {
            // Groups are identified by GroupId, all other types by Id; the loaders and
            // CreateMeasureMetaSectionNode rely on this split.
            return SectionType == MeasureSectionType.Group ? "GroupId" : "Id";
        }

        public override string ToString()
        {
            return Name;
        }

        public bool Equals(MeasureMetaSection other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (Name != other.Name) return false;
            if (SectionType != other.SectionType) return false;
            if (HasAttributes != other.HasAttributes) return false;
            if (Attributes.Count != other.Attributes.Count) return false;
            foreach (var attribute in Attributes)
            {
                // Values are compared with ordinal string equality, so case differences make the
                // sections unequal.
                if (!other.Attributes.ContainsKey(attribute.Key) || Attributes[attribute.Key] != other.Attributes[attribute.Key])
                    return false;
            }
            if (Count != other.Count) return false;
            foreach (var childSection in this)
            {
                // With duplicate child names, every child of this node is compared against the
                // first match in other.
                var comparingChildSection = other.FirstOrDefault(x => x.Name == childSection.Name);
                if (comparingChildSection == null || !childSection.Equals(comparingChildSection))
                    return false;
            }
            return true;
        }

        public void SetAttributeValue(string key, string value)
        {
            if (Attributes.ContainsKey(key))
            {
                Attributes[key] = value;
            }
            else
            {
                Attributes.Add(key, value);
            }
        }
    }
}
