using System;
using System.Globalization;
using System.Xml;

namespace Alsaren.Models.Base.Persistence
{
    /// <summary>
    /// Reads and writes the XML attributes of serializable data, culture-invariant.
    /// </summary>
    public static class SerializeHelper
    {
        public static XmlAttribute CreateAttribute<T>(XmlDocument xmlDoc, string name, T value)
        {
            XmlAttribute attribute = xmlDoc.CreateAttribute(name);
            attribute.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
            return attribute;
        }

        /// <summary>
        /// The attribute's text, or null when the element lacks it.
        /// </summary>
        public static string ParseAttributeValue(XmlElement element, string name)
        {
            XmlAttribute attribute = element.Attributes[name];
            return attribute != null ? attribute.Value : null;
        }

        /// <summary>
        /// The attribute converted to T ("0"/"1" also read as bool, enums by name or number);
        /// defaultValue when it is missing or does not convert.
        /// </summary>
        public static T ParseAttributeValue<T>(XmlElement element, string name, T defaultValue)
        {
            string text = ParseAttributeValue(element, name);
            if (text == null)
            {
                return defaultValue;
            }
            try
            {
                Type type = typeof(T);
                if (type == typeof(string))
                {
                    return (T)(object)text;
                }
                if (type == typeof(bool) && (text == "0" || text == "1"))
                {
                    return (T)(object)(text == "1");
                }
                if (type.IsEnum)
                {
                    return (T)Enum.Parse(type, text, true);
                }
                return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
            catch (OverflowException)
            {
                return defaultValue;
            }
        }
    }
}
