/*
 * Stores term categories as JSON files under the account's TermTemplate folder, with one folder
 * per template name and one file per language inside it. Get takes a combined "template|language"
 * key, GetAll lists template names only, and Delete removes a whole template folder with all its
 * languages. OnInitialize must run first, because it sets and creates the storage folder.
 */
using System.Collections.Generic;
using System.IO;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Local
{
    internal class TermTemplateStorage : StorageBase
    {
        protected override void OnInitialize()
        {
            _storageFolder = Path.Combine(PlatformManager.AccountIdFolder, "TermTemplate");
            CreateFolderIfNotExist(_storageFolder);
        }

        public override void Store<TModel>(TModel model)
        {
            if (model is TemplateStorageInfo storeModel)
            {
                // For example, TemplateName "Cardiac" with Language "en" is written to
                // TermTemplate/Cardiac/en.json.
                var templateFolder = Path.Combine(_storageFolder, storeModel.TemplateName);
                if (!Directory.Exists(templateFolder)) Directory.CreateDirectory(templateFolder);

                var filepath = Path.Combine(templateFolder, $"{storeModel.Language}{JsonExtension}");
                var content = JsonHelper.SerializerToJsonString(storeModel.TermCategories, true);
                FileHelper.SaveFile(filepath, System.Text.Encoding.UTF8.GetBytes(content));
            }
        }
        
        public override TModel Get<TModel>(string key)
        {
            // The key must contain '|': "Cardiac|en" reads Cardiac/en.json, while a key without
            // the separator makes keys[1] throw IndexOutOfRangeException.
            var keys = key.Split('|');
            var filePath = Path.Combine(_storageFolder, keys[0], $"{keys[1]}{JsonExtension}");
            if (File.Exists(filePath))
            {
                var terms = JsonHelper.DeserializerJsonResult<List<TermCategory>>(File.ReadAllText(filePath));
                if (terms != null)
                {
                    // The whole combined key, not its split parts, is passed to the result.
                    return new TemplateStorageInfo(terms, key) as TModel;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Each subfolder becomes one entry named after the folder with null categories. The as
        /// cast yields null when TModel is not TemplateStorageInfo.
        /// </summary>
        public override IEnumerable<TModel> GetAll<TModel>()
        {
            var templateInfo = new List<TemplateStorageInfo>();
            var folders = Directory.GetDirectories(_storageFolder);
            foreach (var folder in folders)
            {
                var directoryInfo = new DirectoryInfo(folder);
                templateInfo.Add(new TemplateStorageInfo(null, directoryInfo.Name));
            }
            return templateInfo as IEnumerable< TModel>;
        }

        public override void Delete<TModel>(string id)
        {
            if (typeof(TModel) == typeof(TemplateStorageInfo))
            {
                string folder = Path.Combine(_storageFolder, id);
                // The recursive delete removes every language file of the template along with its
                // folder.
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        private string _storageFolder;
        private const string JsonExtension = ".json";
    }
}
