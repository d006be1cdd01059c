/*
 * Keeps report templates as indented UTF-8 JSON files, and digital signature and logo images as
 * image files, under the account folder. It also reads templates and logos from a shared default
 * folder. Store and Delete choose their action by the model's runtime type, while Get and GetAll
 * branch on the requested type T. OnInitialize, run through StorageBase.Initialize, must come
 * first, because it sets the three folder paths and creates the folders. For templates the default
 * folder is searched before the user's folder, and templates read from the user's folder are
 * flagged IsCustom so that Delete removes the file from the right folder.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Local
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Newtonsoft.Json;
    using ReportTemplate.Sections;
    using Common.Utilities;
    using IUS.Common.Utilities;

    class ReportTemplateStorage : StorageBase
    {
        /// <summary>
        /// Folder names under the account folder: templates go in ReportTemplate, and images go in
        /// its DigitalSignature and Logo subfolders.
        /// </summary>
        private const string ReportTemplate = "ReportTemplate";
        private const string DigitalSignature = "DigitalSignature";
        private const string Logo = "Logo";
        private const string JsonExtension = ".json";
        private string _userDefinedFileFolder;
        private string _digitalSignatureFileFolder;
        private string _logoFileFolder;
        /// <summary>
        /// FileInfo.Extension keeps its case and Contains compares exactly, so a file ending in
        /// ".PNG" is skipped by every image lookup here.
        /// </summary>
        private readonly IEnumerable<string> _imageExtensions = new List<string> { ".bmp", ".jpg", ".png", ".jpeg" };

        protected override void OnInitialize()
        {
            // The resulting layout is AccountIdFolder/ReportTemplate, with DigitalSignature and
            // Logo inside it.
            _userDefinedFileFolder = Path.Combine(PlatformManager.AccountIdFolder, ReportTemplate);
            _digitalSignatureFileFolder = Path.Combine(_userDefinedFileFolder, DigitalSignature);
            _logoFileFolder = Path.Combine(_userDefinedFileFolder, Logo);
            CreateFolderIfNotExist(_userDefinedFileFolder);
            CreateFolderIfNotExist(_digitalSignatureFileFolder);
            CreateFolderIfNotExist(_logoFileFolder);
        }

        /// <summary>
        /// The three type checks are independent ifs, and a model that matches none of them is
        /// silently ignored.
        /// </summary>
        public override void Store<T>(T model)
        {
            if (model is ReportTemplateInfo reportTemplateInfo)
            {
                // Templates are always written to the user folder, never to the default folder, as
                // Name plus ".json". For example, a template named "Abdomen" goes to
                // "Abdomen.json", so storing another template with the same name targets the same
                // file.
                string jsonStr = JsonConvert.SerializeObject(model, Formatting.Indented);
                byte[] bytes = new UTF8Encoding().GetBytes(jsonStr);
                FileHelper.SaveFile(Path.Combine(_userDefinedFileFolder, reportTemplateInfo.Name + JsonExtension), bytes);
            }

            if (model is Interfaces.Data.DigitalSignatureImage digitalSignatureImage)
            {
                SaveImage(digitalSignatureImage, _digitalSignatureFileFolder);
            }

            if (model is Interfaces.Data.LogoImage logoImage)
            {
                SaveImage(logoImage, _logoFileFolder);
            }
        }

        /// <summary>
        /// Templates are looked up as key plus ".json", default folder first. Signatures are looked
        /// up only in the user folder. Logos are looked up in the default folder, then in the user
        /// folder. Any other type, or a miss, returns null.
        /// </summary>
        public override T Get<T>(string key)
        {
            if (typeof(T) == typeof(ReportTemplateInfo))
            {
                // 默认模板
                var filePath = Path.Combine(PlatformManager.DefaultReportTemplateFolder, $"{key}{JsonExtension}");
                ReportTemplateInfo reportTemplateInfo = DeserializeReportTemplateInfo(filePath);

                // This branch is reached when the default file is missing or fails to parse,
                // because DeserializeReportTemplateInfo turns every error into null.
                if (reportTemplateInfo == null)// 自定义模板
                {
                    filePath = Path.Combine(_userDefinedFileFolder, $"{key}{JsonExtension}");
                    reportTemplateInfo = DeserializeReportTemplateInfo(filePath);
                    if (reportTemplateInfo != null)
                    {
                        reportTemplateInfo.IsCustom = true;
                    }
                }

                // A default template whose name matches a custom one shadows it here, and the
                // custom copy is never returned by this method.
                return reportTemplateInfo as T;
            }

            if (typeof(T) == typeof(Interfaces.Data.DigitalSignatureImage))
            {
                if (Directory.Exists(_digitalSignatureFileFolder))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(_digitalSignatureFileFolder);
                    // The key is compared with the file name minus its last extension, so
                    // "sign01.png" matches "sign01". If several extensions share that stem, the
                    // first file listed wins.
                    FileInfo fileInfo =
                        directoryInfo.GetFiles()
                            .Where(f => _imageExtensions.Contains(f.Extension))
                            .FirstOrDefault(f => GetKeyFromImageName(f.Name) == key);
                    if (fileInfo != null)
                    {
                        return new Interfaces.Data.DigitalSignatureImage
                        {
                            FileExtension = fileInfo.Extension,
                            Id = key,
                            ImageBytes = File.ReadAllBytes(fileInfo.FullName)
                        } as T;
                    }
                }
            }

            // Default logos are matched on the full file name with its extension, such as
            // "logo.png", while custom logos are matched on the name without it, such as "logo".
            if (typeof(T) == typeof(Interfaces.Data.LogoImage))
            {
                //默认Logo
                var defaultReportTemplateInfo = new DirectoryInfo(PlatformManager.DefaultReportTemplateFolder);
                var fileInfo = defaultReportTemplateInfo.GetFiles()
                    .Where(f => _imageExtensions.Contains(f.Extension))
                    .FirstOrDefault(f => f.Name == key);
                if (fileInfo == null) // 自定义的Logo
                {
                    if (Directory.Exists(_logoFileFolder))
                    {
                        DirectoryInfo directoryInfo = new DirectoryInfo(_logoFileFolder);
                        fileInfo = directoryInfo.GetFiles()
                            .Where(f => _imageExtensions.Contains(f.Extension))
                            .FirstOrDefault(f => GetKeyFromImageName(f.Name) == key);
                    }
                }

                if (fileInfo != null)
                {
                    return new Interfaces.Data.LogoImage
                    {
                        FileExtension = fileInfo.Extension,
                        Id = key,
                        ImageBytes = File.ReadAllBytes(fileInfo.FullName)
                    } as T;
                }
            }

            return null;
        }

        /// <summary>
        /// This method lists templates (defaults first, then custom ones, with unparsable files
        /// dropped) and signature images. Every other type, logos included, gets an empty list.
        /// </summary>
        public override IEnumerable<T> GetAll<T>()
        {
            List<T> result = new List<T>();

            if (typeof(T) == typeof(ReportTemplateInfo))
            {
                // 默认模板
                var defaultReportTemplateJsonFileInfos = GetFilesByPath(PlatformManager.DefaultReportTemplateFolder)
                    .Where(f => f.Extension == JsonExtension);
                // 自定义模板
                var customReportTemplateJsonFileInfos = GetFilesByPath(_userDefinedFileFolder)
                    .Where(f => f.Extension == JsonExtension);

                var defaultReportTemplateInfos = defaultReportTemplateJsonFileInfos
                                                .Select(fileInfo => DeserializeReportTemplateInfo(fileInfo.FullName))
                                                .Where(reportTemplateInfo => reportTemplateInfo != null)
                                                .ToList();

                foreach (ReportTemplateInfo reportTemplateInfo in defaultReportTemplateInfos)
                {
                    // The culture font change is made only on default templates listed here, not
                    // on templates returned by Get.
                    UpdateMainBodyFontFamilyByCulture(reportTemplateInfo);
                }

                // OfType converts the ReportTemplateInfo list to IEnumerable<T>, which is valid
                // because this branch runs only when T is ReportTemplateInfo.
                result.AddRange(defaultReportTemplateInfos.OfType<T>());

                var customReportTemplateInfos = customReportTemplateJsonFileInfos
                                                .Select(fileInfo => DeserializeReportTemplateInfo(fileInfo.FullName))
                                                .Where(reportTemplateInfo => reportTemplateInfo != null)
                                                .ToList();
                foreach (ReportTemplateInfo customReportTemplateInfo in customReportTemplateInfos)
                {
                    // The flag is forced on after reading, whatever the JSON held, so Delete will
                    // target the user folder for these templates.
                    customReportTemplateInfo.IsCustom = true;
                }
                result.AddRange(customReportTemplateInfos.OfType<T>());
            }

            if (typeof(T) == typeof(Interfaces.Data.DigitalSignatureImage))
            {
                if (Directory.Exists(_digitalSignatureFileFolder))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(_digitalSignatureFileFolder);
                    foreach (FileInfo fileInfo in directoryInfo.GetFiles().Where(f => _imageExtensions.Contains(f.Extension)))
                    {
                        string key = GetKeyFromImageName(fileInfo.Name);

                        result.Add(new Interfaces.Data.DigitalSignatureImage
                        {
                            Id = key,
                            ImageBytes = File.ReadAllBytes(fileInfo.FullName),
                            FileExtension = fileInfo.Extension
                        } as T);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A template without IsCustom is deleted from the default folder. A signature is deleted
        /// by Id plus FileExtension, and other models, logos included, are ignored.
        /// </summary>
        public override void Delete<T>(T model)
        {
            if (model is ReportTemplateInfo reportTemplateInfo)
            {
                var filePath = Path.Combine(PlatformManager.DefaultReportTemplateFolder,
                    reportTemplateInfo.Name + JsonExtension);
                if (reportTemplateInfo.IsCustom)
                {
                    filePath = Path.Combine(_userDefinedFileFolder, reportTemplateInfo.Name + JsonExtension);
                }

                FileHelper.DeleteFile(filePath);
            }

            if (model is Interfaces.Data.DigitalSignatureImage digitalSignatureImage)
            {
                FileHelper.DeleteFile(Path.Combine(_digitalSignatureFileFolder, digitalSignatureImage.Id + digitalSignatureImage.FileExtension));
            }
        }

        /// <summary>
        /// FileExtension must include the dot, as Get fills it from FileInfo.Extension; for
        /// example, Id "sign01" with ".png" gives "sign01.png".
        /// </summary>
        private void SaveImage(Interfaces.Data.ImageModel imageModel, string folder)
        {
            string filePath = Path.Combine(folder, imageModel.Id + imageModel.FileExtension);
            byte[] bytes = imageModel.ImageBytes;
            FileHelper.SaveFile(filePath, bytes);
        }

        /// <summary>
        /// The name is cut at its last dot, so "a.b.png" gives "a.b".
        /// </summary>
        private string GetKeyFromImageName(string name)
        {
            int index = name.LastIndexOf('.');
            return name.Substring(0, index);
        }

        /// <summary>
        /// This runs only when the current language string is exactly "English", and it overwrites
        /// only the first FontFamily entry of the main body styles with a fixed font name.
        /// </summary>
        private void UpdateMainBodyFontFamilyByCulture(ReportTemplateInfo reportTemplateInfo)
        {
            if (TranslateHelper.CurrentLanguage == "English")
            {
                StyleItem fontFamilyItem =
                    reportTemplateInfo.MainBodyStyles.FirstOrDefault(s => s.Key == StyleTyle.FontFamily);
                if (fontFamilyItem != null)
                    fontFamilyItem.Value = "Microsoft YaHei";
            }
        }

        /// <summary>
        /// A missing file, a read error or malformed JSON is logged and yields null, which is how
        /// callers tell that a template is absent. ReportSectionJsonConverter is passed in to
        /// deserialize the template's sections.
        /// </summary>
        private ReportTemplateInfo DeserializeReportTemplateInfo(string jsonFilePath)
        {
            try
            {
                var jsonContent = File.ReadAllText(jsonFilePath);
                return JsonConvert.DeserializeObject<ReportTemplateInfo>(jsonContent,
                    new ReportSectionJsonConverter());
            }
            catch (Exception ex)
            {
                IUS.Common.Log.Logger.WriteLineError($"Deserialize report template error:{ex}");
                return null;
            }
        }
    }
}
