/*
 * Loads tutorial content from disk, one ApplicationTutorialMaterial per folder. Top-level .txt
 * files become Description entries keyed by language. Files whose extension is in VideoFileFormats
 * become TutorialMaterialInfo entries when their name parses as a material type and fits the
 * current language. The same classes carry XML attributes, so XmlSerializer can also read them
 * back through the parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;

namespace Alsaren.Mode.Interfaces.Tutorials
{
    public class Description
    {
        [XmlAttribute("Lang")]
        public string Lang { get; set; }
        [XmlAttribute("Detail")]
        public string Detail { get; set; }
    }

    public class ApplicationTutorialMaterial
    {
        [XmlArray("Materials")]
        [XmlArrayItem("Meterial", typeof(TutorialMaterialInfo))]
        public List<TutorialMaterialInfo> Materials { get; set; }

        [XmlArray("Descriptions")]
        [XmlArrayItem("Description", typeof(Description))]
        public List<Description> Details { get; set; }

        public string Name { get; private set; }

        [XmlAttribute("ID")]
        public string Id { get; set; }

        public static string[] VideoFileFormats { get; }

        static ApplicationTutorialMaterial()
        {
            // Read once per process in the static constructor; the third argument is a built-in
            // list. The value is split on commas and spaces with empty entries removed, so ".avi,
            // .mp4" gives [".avi", ".mp4"].
            VideoFileFormats = ResourceManager.GetValue<string>("Tutorial", "VideoFileFormats", ".avi,.wmv,.mp4,.bmp,.jpg,.png")
                    .Split(new[] {",", " "}, System.StringSplitOptions.RemoveEmptyEntries);
        }
        /// <summary>
        /// Id holds the organ id while Name holds the folder name; the folder is scanned right away
        /// in the constructor.
        /// </summary>
        /// <summary>
        /// An empty set, filled by its caller (and by XmlSerializer).
        /// </summary>
        public ApplicationTutorialMaterial()
        {
            Materials = new List<TutorialMaterialInfo>();
            Details = new List<Description>();
        }

        public ApplicationTutorialMaterial(string organId, AlsarenDirectoryInfo directoryInfo)
        {
            Id = organId;
            Name = directoryInfo.Name;
            

            // ParseFiles creates Materials and Details itself, so this constructor needs no list
            // setup of its own.
            ParseFiles(directoryInfo);
        }

        public void Add(TutorialMaterialInfo entry)
        {
            Materials.Add(entry);
        }

        private void ParseFiles(AlsarenDirectoryInfo directoryInfo)
        {
            Materials = new List<TutorialMaterialInfo>();
            Details = new List<Description>();

            // Subfolders are not searched; only files directly in the folder count.
            var files = directoryInfo.GetFiles("*", SearchOption.TopDirectoryOnly);

            foreach (var file in files)
            {
                if (IsMatchDescriptionFile(file.FullName))
                {
                    var content = "N/A";
                    // The text is decoded as UTF-16 (Encoding.Unicode), whatever encoding the file
                    // was saved in.
                    using (var reader = new AlsarenStreamReader(file.FullName, Encoding.Unicode))
                    {
                        content = reader.ReadToEnd();
                    }

                    // Lang is the bare file name, so en.txt yields Lang "en".
                    Details.Add(new Description()
                    {
                        Lang = Path.GetFileNameWithoutExtension(file.FullName),
                        Detail = content
                    });
                }

                // This is not an else, so a file is tested against both rules; the extension check
                // ignores case, so .MP4 matches .mp4.
                if (VideoFileFormats.Contains(file.Extension, System.StringComparer.OrdinalIgnoreCase))
                {
                    AddMaterial(file.FullName);
                }

            }
            
        }

        private void AddMaterial(string sourceFile)
        {
            //判断文件格式是否符合要求
            var fileName = Path.GetFileNameWithoutExtension(sourceFile);
            var currentLang = ServiceManager.Instance.GetService<ISystemSettingValues>().GetParameterValue("Language");

            // A name X with no hyphen is added with type X. X-fr is kept only when the Language
            // setting is fr, and it gets the Tanslated flag. With three or more parts, the extra
            // parts are ignored and no language check is made.
            var param = fileName.Split('-');
            if (!Enum.TryParse<TutorialMeterialTypeEnum>(param[0], true, out var type))
                return;

            if (param.Length == 2)
            {
                if (!string.Equals(param[1], currentLang, System.StringComparison.InvariantCultureIgnoreCase))
                    return;
                type |= TutorialMeterialTypeEnum.Tanslated;
            }

            AddMaterial(type, sourceFile);
        }

        private bool IsMatchDescriptionFile(string fullNme)
        {
            if (string.Equals(Path.GetExtension(fullNme), ".txt", System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        private void AddMaterial(TutorialMeterialTypeEnum meterialType, string sourceFile)
        {
            Materials.Add(new TutorialMaterialInfo(meterialType,  sourceFile));
        }

    }
}
