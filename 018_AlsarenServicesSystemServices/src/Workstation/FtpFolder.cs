/*
 * A serializable record of a date folder name, a file list string and a hospital id, stored as one
 * XML element whose three attributes carry those values. The static ToXml and ToObject wrap
 * Serialize and Initailize for callers that hold only the ISerializableData interface or an XML
 * element.
 */
#region Importing References

using System.Xml;
using Alsaren.Models.Base.Persistence;

#endregion

namespace Alsaren.Services.SystemServices.Workstation
{
    /// <summary>
    /// 数据类.
    /// </summary>
    public class FtpFolder : ISerializableData
    {
        /// <summary>
        /// 类型名称.
        /// </summary>
        public static readonly string TypeName = "FtpFolder";

        #region ISerializableData 构造

        /// <summary>
        /// 获取、设置文件列表.
        /// </summary>
        public string Files
        {
            get;
            set;
        }

        /// <summary>
        /// 获取、设置日期文件夹.
        /// </summary>
        public string DateFolder
        {
            get;
            set;
        }

        /// <summary>
        /// 获取、设置医院ID.
        /// </summary>
        public long HospitalId
        {
            get;
            set;
        }

        #endregion

        #region ISerializableData 成员

        /// <summary>
        /// The interface name is the same static TypeName, which is also used as the XML element
        /// name.
        /// </summary>
        string ISerializableData.TypeName
        {
            get { return TypeName; }
        }

        /// <summary>
        /// 序列化.
        /// </summary>
        /// <param name="xmlDoc">Xml文档(不为空).</param>
        /// <returns>序列化后的xml.</returns>
        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            // The element is named TypeName so the repository can find each record by that name
            // among its children.
            XmlElement node = xmlDoc.CreateElement(TypeName);

            // 依次序列化日期文件夹名、文件名、医院编号
            node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "DateFolder", DateFolder));
            node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Files", Files));
            // The id is written as decimal text and read back with long.TryParse in Initailize.
            node.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "HospitalId", HospitalId.ToString()));

            return node;
        }

        /// <summary>
        /// 根据指定的xml元素初始化文件夹名数据.
        /// </summary>
        /// <param name="xmlElement">xml元素(不为空).</param>
        /// <param name="context">上下文类型.</param>
        public void Initailize(XmlElement xmlElement, object context)
        {
            DateFolder = SerializeHelper.ParseAttributeValue(xmlElement, "DateFolder");
            Files = SerializeHelper.ParseAttributeValue(xmlElement, "Files");
            long tmpId;
            // A missing or non-numeric id leaves HospitalId unchanged, which is 0 on a freshly
            // created record.
            if (long.TryParse(SerializeHelper.ParseAttributeValue(xmlElement, "HospitalId"), out tmpId))
            {
                HospitalId = tmpId;
            }
        }

        #endregion

        /// <summary>
        /// 对象转换为xml.
        /// </summary>
        /// <param name="obj">serializableData对象</param>
        /// <param name="xmlDocument">xml文档.</param>
        /// <returns>转换后的xml元素.</returns>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            // Any object that is not an FtpFolder yields null instead of an element.
            var tmp = obj as FtpFolder;
            if (tmp != null)
            {
                return tmp.Serialize(xmlDocument);
            }
            return null;
        }

        /// <summary>
        /// 转换为对象.
        /// </summary>
        /// <param name="context">上下文.</param>
        /// <param name="xmlElement">xml元素.</param>
        /// <returns>转换后的对象.</returns>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            // A null element yields null rather than an empty record.
            if (xmlElement == null)
            {
                return null;
            }

            var folder = new FtpFolder();
            // The context is passed as null; Initailize does not use it.
            folder.Initailize(xmlElement, null);
            return folder;
        }
    }
}
