/*
 * Keeps the list of FtpFolder records and persists it as FtpFolderRepository.xml under the
 * user-defined path. The private constructor loads the file, so the eagerly created singleton
 * reads it when the type is first used; Add changes memory only, and SaveChange rewrites the whole
 * file from the list. Serialize nests one FtpFolder element per record under a root element named
 * TypeName, and Initailize reads the same shape back.
 */
#region Importing References

using System.IO;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Persistence;

#endregion

namespace Alsaren.Services.SystemServices.Workstation
{
    /// <summary>
    /// 文件夹名仓库.
    /// </summary>
    public class FtpFolderRepository : ISerializableData
    {
        /// <summary>
        /// 数据文件存储xml名.
        /// </summary>
        public const string FileName = "FtpFolderRepository.xml";

        /// <summary>
        /// Not readonly because ToObject replaces the list on the instance it creates.
        /// </summary>
        private NotificationList<FtpFolder> _ftpFolders;

        /// <summary>
        /// 初始化<see cref="FtpFolderRepository"/>类的新实例.
        /// </summary>
        private FtpFolderRepository()
        {
            // The list must exist before Load, because Initailize appends into it.
            _ftpFolders = new NotificationList<FtpFolder>();

            // A missing file leaves the list empty; malformed XML makes XmlDocument.Load throw out
            // of this constructor.
            Load();
        }

        /// <summary>
        /// 获取文件夹名序列.
        /// </summary>
        public IReadableList<FtpFolder> FtpFolders
        {
            // Exposed as a read-only view; records are added through Add.
            get { return _ftpFolders; }
        }

        /// <summary>
        /// 获取实例.
        /// </summary>
        public static FtpFolderRepository Instance
        {
            // The static initializer has already built the instance, so the null branch creates
            // one only if that field is null.
            get { return _instance ?? (_instance = new FtpFolderRepository()); }
        }

        #region ISerializableData 成员

        /// <summary>
        /// 获取类型名称.
        /// </summary>
        public static readonly string TypeName = "FtpFolderRepository";

        /// <summary>
        /// Static fields initialize in textual order, so TypeName above is already set when this
        /// constructor runs Load and selects by it.
        /// </summary>
        private static FtpFolderRepository _instance = new FtpFolderRepository();

        string ISerializableData.TypeName
        {
            get { return TypeName;}
        }

        /// <summary>
        /// 序列化.
        /// </summary>
        /// <param name="xmlDoc">Xml文档(不为空).</param>
        /// <returns>序列化后的xml.</returns>
        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            XmlElement node = xmlDoc.CreateElement(TypeName);

            // 依次序列化每个文件夹名
            foreach (FtpFolder data in FtpFolders)
            {
                // Every record is serialized with the same document so its element can be appended
                // to this node.
                node.AppendChild(data.Serialize(xmlDoc));
            }

            return node;
        }

        /// <summary>
        /// 根据指定的xml元素初始化文件夹名仓库.
        /// </summary>
        /// <param name="xmlElement">xml元素(不为空).</param>
        /// <param name="context">上下文类型.</param>
        public void Initailize(XmlElement xmlElement, object context)
        {
            // Selecting by the record type name matches only direct child elements with that name.
            XmlNodeList ftpFolderNodeSet = xmlElement.SelectNodes(FtpFolder.TypeName);
            if (ftpFolderNodeSet != null)
            {
                foreach (XmlElement node in ftpFolderNodeSet)
                {
                    // ToObject returns a non-null FtpFolder for any non-null node, so the null
                    // check guards only the cast.
                    var ftpFolder = FtpFolder.ToObject(this, node) as FtpFolder;
                    if (ftpFolder!=null)
                    {
                        // Records are appended to what the list already holds, so initializing
                        // twice from the same element duplicates them.
                        _ftpFolders.Add(ftpFolder);
                    }
                }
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
            var tmp = obj as FtpFolderRepository;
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
            if (xmlElement == null)
            {
                return null;
            }

            // The constructor also loads the file; the list is then replaced so only records from
            // the given element remain.
            var repository = new FtpFolderRepository();
            repository._ftpFolders = new NotificationList<FtpFolder>();
            repository.Initailize(xmlElement, null);
            return repository;
        }

        /// <summary>
        /// 加载文件夹名仓库.
        /// </summary>
        private void Load()
        {
            string filePath = GetFilePath();
            var xmld = new XmlDocument();
            if (File.Exists(filePath))
            {
                // XmlDocument.Load throws on malformed XML, and nothing here catches it.
                xmld.Load(filePath);
                // The root element must be named TypeName, otherwise nothing is loaded.
                var xmlElement = xmld.SelectSingleNode(TypeName) as XmlElement;
                if (xmlElement != null)
                {
                    Initailize(xmlElement, null);
                }
            }
        }

        /// <summary>
        /// 保存更改到xml文件.
        /// </summary>
        public void SaveChange()
        {
            // GetFilePath also creates the directory if it is missing.
            string filePath = GetFilePath();

            var xmld = new XmlDocument();
            XmlElement ftpNode = Serialize(xmld);
            // FileMode.Create truncates an existing file, so the saved file holds exactly the
            // current list; write-through sends each write straight to disk.
            using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 65536, FileOptions.WriteThrough))
            {
                // The serialized node becomes the document root before saving.
                xmld.AppendChild(ftpNode);
                xmld.Save(stream);
            }
        }

        /// <summary>
        /// 获取FtpFolderRepository文件路径.
        /// </summary>
        /// <returns>FtpFolderRepository文件路径.</returns>
        public string GetFilePath()
        {
            // 初始化数据保存的绝对路径
            string directoryPath = ServiceManager.UserDefinedPath;
            // 确保目录存在
            if (!Directory.Exists(directoryPath))
            {
                // CreateDirectory also creates any missing parent directories.
                Directory.CreateDirectory(directoryPath);
            }

            return Path.Combine(directoryPath, FileName);
        }

        /// <summary>
        /// 添加一个FtpFolder.
        /// </summary>
        /// <param name="ftpFolder">待添加的FtpFolder.</param>
        public void Add(FtpFolder ftpFolder)
        {
            // The record is held in memory only until SaveChange writes the file.
            _ftpFolders.Add(ftpFolder);
        }
    }
}
